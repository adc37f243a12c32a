/*
 * Loads script files from a folder beside the executable, turns each of their lines into one
 * instruction object, and runs a chosen script on a BackgroundWorker. Scripts read and write named
 * variables kept in two dictionaries that the Collection shares with every Script it loads; Init
 * must run first, because it fills those dictionaries before any script is parsed against them.
 * Step markers split a script into timed steps, which drive a countdown, progress text and
 * step-by-step control. The UI steers a run through Start, Stop, Pause, RunStep, StepFwd and
 * StepBack, which set flags under a lock. The worker polls those flags between instructions and
 * reports back through the Collection's events.
 */
using BriviNo.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
    /// <summary>
    /// An ordered list of loaded scripts. It also owns the variable tables, the owner form used for
    /// dialogs, and the events that every script raises.
    /// </summary>
    public class Collection : List<Collection.Script>
    {
        public class RVariableList : List<IRVariable>
        {
            public RVariableList() : base(64) { }
        }

        public class LVariableList : List<ILVariable>
        {
            public LVariableList() : base(64) { }
        }

        /// <summary>
        /// Added once per step when a run works out its expected total time, so it scales the
        /// countdown by the number of steps. It may be negative.
        /// </summary>
        public int StepTimeAdjustMS = 0;
        /// <summary>
        /// Every readable name, built-in or supplied, mapped to its variable. Writable variables
        /// are copied in too, so a script can read anything it can write.
        /// </summary>
        private Dictionary<string, IRVariable> VarI = null;
        /// <summary>
        /// Every writable name mapped to its variable. Assignment, arithmetic results and GUI
        /// enabling may only target these.
        /// </summary>
        private Dictionary<string, ILVariable> VarO = null;
        private Form Owner = null;
        public BriviNo.MAP.MAP_Module.IModuleContext Context { get; private set; } = null;

        /// <summary>
        /// Builds both variable tables and then loads the scripts, so parsing can resolve names.
        /// Any error, including a duplicate name rejected by Dictionary.Add, is shown in a dialog
        /// and stops Init before Load runs.
        /// </summary>
        public void Init(string _ScriptsSubDir, string ScriptsMask, Form _Owner, BriviNo.MAP.MAP_Module.IModuleContext _Context, IEnumerable<IRVariable> _varI, IEnumerable<ILVariable> _varO)
        {
            Owner = _Owner;
            Context = _Context;
            try
            {
                VarI = new Dictionary<string, IRVariable>();
                VarO = new Dictionary<string, ILVariable>();
                // Ten bool and ten int built-in variables come first, so a supplied variable with
                // one of these names makes Add throw.
                new LVariableList
                {
                    new LVariable_BoolVar("_bool0"),
                    new LVariable_BoolVar("_bool1"),
                    new LVariable_BoolVar("_bool2"),
                    new LVariable_BoolVar("_bool3"),
                    new LVariable_BoolVar("_bool4"),
                    new LVariable_BoolVar("_bool5"),
                    new LVariable_BoolVar("_bool6"),
                    new LVariable_BoolVar("_bool7"),
                    new LVariable_BoolVar("_bool8"),
                    new LVariable_BoolVar("_bool9"),
                    new LVariable_IntVar("_int0"),
                    new LVariable_IntVar("_int1"),
                    new LVariable_IntVar("_int2"),
                    new LVariable_IntVar("_int3"),
                    new LVariable_IntVar("_int4"),
                    new LVariable_IntVar("_int5"),
                    new LVariable_IntVar("_int6"),
                    new LVariable_IntVar("_int7"),
                    new LVariable_IntVar("_int8"),
                    new LVariable_IntVar("_int9"),
                }.ForEach(x => VarO.Add(x.Name, x));
                // Supplied writable variables are added before the copy into VarI below, so they
                // become readable as well.
                if (_varO != null)
                    _varO.ForEach(x => VarO.Add(x.Name, x));
                VarO.ForEach(x => VarI.Add(x.Key, x.Value));
                if (_varI != null)
                    _varI.ForEach(x => VarI.Add(x.Name, x));
                Load(_ScriptsSubDir, ScriptsMask);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Owner, string.Format("{0}: {1}", ex.GetType(), ex.Message), CyviMex.Properties.Resources.Scripts_InitError, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Forwards the GUI enable state to every writable variable, including the built-ins.
        /// </summary>
        public void EnableGUI(bool _enable)
        {
            foreach (KeyValuePair<string, ILVariable> v in VarO)
                v.Value.EnableGUI(_enable);
        }

        /// <summary>
        /// Replaces the current list with the scripts found in the subdirectory next to the running
        /// assembly. Files that fail to parse are reported one at a time, and the user may stop
        /// loading the rest.
        /// </summary>
        private void Load(string _ScriptsSubDir, string ScriptsMask)
        {
            try
            {
                string ScriptsDir = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), _ScriptsSubDir);
                this.Clear();
                // Creates the folder when it is absent, so a first run finds an empty folder
                // instead of throwing.
                Directory.CreateDirectory(ScriptsDir);
                foreach (string Path in Directory.EnumerateFiles(ScriptsDir, ScriptsMask, SearchOption.TopDirectoryOnly))
                {
                    string ex = null;
                    try
                    {
                        this.Add(new Script(Path, this));
                    }
                    catch (Script.ExceptionLoadFailed e)
                    {
                        ex = e.Message;
                    }
                    catch (Exception e)
                    {
                        ex = String.Format("{0}: {1}", e.GetType(), e.Message);
                    }
                    // Only a failed file opens this dialog. Answering Yes stops loading the
                    // remaining files, but the files loaded so far are still sorted and announced.
                    if((!string.IsNullOrWhiteSpace(ex) && MessageBox.Show(Owner, string.Format(CyviMex.Properties.Resources.Scripts_AbortLoad, Path, ex), CyviMex.Properties.Resources.Scripts_LoadError, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.Yes)) break;
                }
                // Hashed scripts come first, and names are then compared by ordinal order within
                // each group. For example, hashed "b" comes before unhashed "a".
                this.Sort((_s1, _s2) =>
                {
                    if (_s1.Hashed && !_s2.Hashed) return -1;
                    if (!_s1.Hashed && _s2.Hashed) return 1;
                    return string.Compare(_s1.Name, _s2.Name, StringComparison.Ordinal);
                });
                // Raised only when loading reached this point. An exception caught below skips it.
                ScriptsLoaded?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Owner, string.Format("{0}: {1}", ex.GetType(), ex.Message), CyviMex.Properties.Resources.Scripts_LoadError, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// One parsed script. Each non-empty line becomes an instruction, and each blank line
        /// becomes a no-op, so an instruction's index (IP) tracks its position in the file. The
        /// script runs on its own BackgroundWorker.
        /// </summary>
        public class Script : IDisposable
        {
            private bool disposed = false;
            private readonly Collection ParentCollection = null;

            /// <summary>
            /// Implement IDisposable.
            /// </summary>
            public void Dispose()
            {
                // Suppressing finalization keeps the finalizer from running Dispose(false) again
                // after this.
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Dispose(bool disposing) executes in two distinct scenarios.
            /// If disposing equals true, the method has been called directly
            /// or indirectly by a user's code. Managed and unmanaged resources
            /// can be disposed.
            /// If disposing equals false, the method has been called by the
            /// runtime from inside the finalizer and you should not reference
            /// other objects. Only unmanaged resources can be disposed.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposed)
                {
                    return;
                }

                if (disposing)
                {
                    // The worker is released only on an explicit Dispose, and never from the
                    // finalizer.
                    thread.Dispose();
                }

                disposed = true;
            }

            ~Script()
            {
                Dispose(false);
            }

            [System.Serializable]
            public class ExceptionLoadFailed : Exception
            {
                /// <summary>
                /// The script line on which parsing failed. The Message getter puts it in front of
                /// the text.
                /// </summary>
                private int LineNr;

                public override string Message
                {
                    get
                    {
                        return string.Format("line {0}: {1}", LineNr, base.Message);
                    }
                }

                public ExceptionLoadFailed(int _LineNr, string message) : base(message) { LineNr = _LineNr; }
            }

            /// <summary>
            /// Thrown to unwind out of a run when the script executes a stop instruction or the
            /// worker is cancelled. The run loop catches it and treats it as a normal end.
            /// </summary>
            private class ExceptionScriptStopped : Exception
            {
                public ExceptionScriptStopped() { }
            }

            /// <summary>
            /// Base class for all instructions. Constructors parse and validate their arguments
            /// during loading, and throw ExceptionLoadFailed when they are malformed. Check runs
            /// once after the whole file is parsed. Run carries out the instruction and moves IP.
            /// </summary>
            private abstract class Instruction
            {
                /// <summary>
                /// Each value is the first character of a script line, and CreateInstruction casts
                /// that character straight to this enum.
                /// </summary>
                public enum EType
                {
                    Label = (int)':',
                    Wait = (int)'w',
                    Assign = (int)'=',
                    Arithmetic = (int)'a',
                    Goto = (int)'g',
                    EnableGui = (int)'e',
                    If = (int)'i',
                    Step = (int)'k',
                    StopScript = (int)'x',
                }

                protected readonly Script ParentScript;
                public int LineNr { get; }
                public string Line { get; }

                protected Instruction(Script _ScriptParent, string _Line, int _LineNr)
                {
                    ParentScript = _ScriptParent;
                    Line = _Line;
                    LineNr = _LineNr;
                }

                /// <summary>
                /// Called after every line has been parsed, so it can look at labels defined later
                /// in the file. The base version accepts everything.
                /// </summary>
                public virtual void Check(int _IP) { }

                /// <summary>
                /// The default run does nothing except move on to the next instruction. Labels and
                /// no-ops rely on this.
                /// </summary>
                public virtual void Run(ref int _IP, Action UpdateTime = null)
                {
                    ++_IP;
                }

                public override string ToString()
                {
                    return string.Format("line {0,3}: {1}", LineNr, Line);
                }

                /// <summary>
                /// Numeric literals are tried before names, so a token that parses as a number is
                /// never looked up as a variable. A constant becomes a fresh read-only constant
                /// variable.
                /// </summary>
                protected IRVariable ParseRValue(string _in)
                {
                    int v;
                    if (ParseConstant(_in, out v))
                    {
                        return new RVariable_Const(v);
                    }
                    IRVariable r;
                    if (ParentScript.ParentCollection.VarI.TryGetValue(_in, out r))
                    {
                        return r;
                    }
                    throw new ExceptionLoadFailed(this.LineNr, "cannot parse RValue " + _in);
                }

                /// <summary>
                /// Only writable variables are accepted here, even though VarI also holds them.
                /// </summary>
                protected ILVariable ParseLValue(string _in)
                {
                    ILVariable r;
                    if (ParentScript.ParentCollection.VarO.TryGetValue(_in, out r))
                    {
                        return r;
                    }
                    throw new ExceptionLoadFailed(this.LineNr, "cannot parse LValue " + _in);
                }
            }

            /// <summary>
            /// Marks a jump target. It records the index this label instruction is about to take,
            /// so a goto sets IP to the label itself, and the label's own Run then steps past it.
            /// </summary>
            private class InstructionLabel : Instruction
            {
                public InstructionLabel(string _Label, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    // Label names must be unique within one script. Labels in other scripts are
                    // separate.
                    if (ParentScript.Labels.Keys.Contains(_Label))
                    {
                        throw new ExceptionLoadFailed(_LineNr, "duplicate label " + _Label);
                    }
                    // Instructions.Count is read before the script's constructor adds this
                    // instruction, so it equals the label's own future index.
                    ParentScript.Labels.Add(_Label, ParentScript.Instructions.Count);
                }
            }

            /// <summary>
            /// Waits for a number of milliseconds given as a constant or a variable. The variable
            /// is read once, when the wait starts.
            /// </summary>
            private class InstructionWait : Instruction
            {
                private readonly IRVariable Duration;

                public InstructionWait(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 1)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 1");
                    }
                    Duration = ParseRValue(_argsStr[0]);
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    Stopwatch sw = Stopwatch.StartNew();
                    int Dur = Duration.GetValue();
                    // The wait is sliced into sleeps of at most 250 ms, with UpdateTime called
                    // after each slice. This keeps the countdown moving and lets a cancel end the
                    // wait early. For example, 600 ms runs as 250, 250 and then 100. A duration of
                    // zero or less does not wait at all.
                    while (sw.ElapsedMilliseconds < Dur)
                    {
                        Thread.Sleep(Math.Max(0, Math.Min(250, (int)(Dur - sw.ElapsedMilliseconds))));
                        if(UpdateTime != null)
                            UpdateTime();
                    }
                    ++_IP;
                }
            }

            /// <summary>
            /// Syntax "= dst src". Copies the value of src into the writable variable dst.
            /// </summary>
            private class InstructionAssign : Instruction
            {
                private readonly ILVariable DstVal;
                private readonly IRVariable SrcVal;

                public InstructionAssign(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 2)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 2");
                    }
                    DstVal = ParseLValue(_argsStr[0]);
                    SrcVal = ParseRValue(_argsStr[1]);
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    DstVal.SetValue(SrcVal.GetValue());
                    ++_IP;
                }
            }

            /// <summary>
            /// Syntax "a dst src1 op src2". Stores the result of op, a single character, in dst.
            /// </summary>
            private class InstructionArithmetic : Instruction
            {
                private readonly ILVariable DstVal;
                private readonly IRVariable SrcVal1;
                private readonly IRVariable SrcVal2;
                private readonly EOperator OpType;

                public enum EOperator
                {
                    Plus = (int)'+',
                    Minus = (int)'-',
                    And = (int)'&',
                    Or = (int)'|',
                    Xor = (int)'^',
                    Less = (int)'<',
                    More = (int)'>',
                    Equal = (int)'=',
                }

                public InstructionArithmetic(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 4)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 4");
                    }
                    DstVal = ParseLValue(_argsStr[0]);
                    SrcVal1 = ParseRValue(_argsStr[1]);
                    if (_argsStr[2].Length != 1)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid operator format. expected 1 character");
                    }
                    // The character is cast to the enum and then checked with Enum.IsDefined, so a
                    // character that is not listed is rejected at load time.
                    OpType = (EOperator)_argsStr[2][0];
                    if (!Enum.IsDefined(typeof(EOperator), OpType))
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid operator type " + _argsStr[2][0]);
                    }
                    SrcVal2 = ParseRValue(_argsStr[3]);
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    switch (OpType)
                    {
                        case EOperator.Plus: DstVal.SetValue(SrcVal1.GetValue() + SrcVal2.GetValue()); break;
                        case EOperator.Minus: DstVal.SetValue(SrcVal1.GetValue() - SrcVal2.GetValue()); break;
                        case EOperator.And: DstVal.SetValue(SrcVal1.GetValue() & SrcVal2.GetValue()); break;
                        case EOperator.Or: DstVal.SetValue(SrcVal1.GetValue() | SrcVal2.GetValue()); break;
                        case EOperator.Xor: DstVal.SetValue(SrcVal1.GetValue() ^ SrcVal2.GetValue()); break;
                        // The comparisons store 1 for true and 0 for false, which matches how
                        // InstructionIf and InstructionEnableGui treat any nonzero value as true.
                        case EOperator.Less: DstVal.SetValue(SrcVal1.GetValue() < SrcVal2.GetValue() ? 1 : 0); break;
                        case EOperator.More: DstVal.SetValue(SrcVal1.GetValue() > SrcVal2.GetValue() ? 1 : 0); break;
                        case EOperator.Equal: DstVal.SetValue(SrcVal1.GetValue() == SrcVal2.GetValue() ? 1 : 0); break;
                        default: throw new InvalidOperationException("operator " + OpType + " not implemented");
                    }
                    ++_IP;
                }
            }

            /// <summary>
            /// Jumps to a label. The label is stored by name and resolved in Check, which allows
            /// forward jumps.
            /// </summary>
            private class InstructionGoto : Instruction
            {
                private readonly string Label;

                public InstructionGoto(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 1)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 1");
                    }
                    Label = _argsStr[0];
                }

                public override void Check(int _IP)
                {
                    // A goto must stay inside its own step. Lines before the first step form their
                    // own group, with step index -1.
                    int stepCurr = ParentScript.Steps.GetStepIdxForIP(_IP);
                    int IP;
                    if(ParentScript.Labels.TryGetValue(Label, out IP))
                    {
                        int stepNext = ParentScript.Steps.GetStepIdxForIP(IP);
                        if(stepCurr != stepNext)
                        {
                            throw new ExceptionLoadFailed(this.LineNr, "goto out of step");
                        }
                    }
                    else
                    {
                        throw new ExceptionLoadFailed(this.LineNr, "undefined label " + Label);
                    }
                }

                /// <summary>
                /// Check has already proved that the label exists, so this lookup does not fail at
                /// run time.
                /// </summary>
                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    _IP = ParentScript.Labels[Label];
                }
            }

            /// <summary>
            /// Syntax "e dst value". Enables the GUI of the writable variable dst when value is
            /// nonzero, and disables it otherwise.
            /// </summary>
            private class InstructionEnableGui : Instruction
            {
                private readonly ILVariable DstVal;
                private readonly IRVariable SrcVal;

                public InstructionEnableGui(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 2)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 2");
                    }
                    DstVal = ParseLValue(_argsStr[0]);
                    SrcVal = ParseRValue(_argsStr[1]);
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    DstVal.EnableGUI(SrcVal.GetValue() != 0);
                    ++_IP;
                }
            }

            /// <summary>
            /// Guards exactly one following instruction. A nonzero condition goes on to the next
            /// line, and zero skips one line.
            /// </summary>
            private class InstructionIf : Instruction
            {
                private readonly IRVariable Condition;

                public InstructionIf(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    if (_argsStr.Length != 1)
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 1");
                    }
                    Condition = ParseRValue(_argsStr[0]);
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    if (Condition.GetValue() != 0)
                    {
                        ++_IP;
                    }
                    else
                    {
                        // Skips the guarded instruction. If that instruction is the last one, IP
                        // passes Instructions.Count and the run ends.
                        _IP += 2;
                    }
                }
            }

            /// <summary>
            /// Step marker with syntax k "text" durationMs, for example k "Heat up" 5000. Splitting
            /// gives the arguments ["\"Heat", "up\"", "5000"]. Text is "Heat up", kept with its
            /// inner spaces, and Duration is 5000.
            /// </summary>
            private class InstructionStep : Instruction
            {
                public readonly string Text;
                public readonly int Duration;

                public InstructionStep(string[] _argsStr, string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr)
                {
                    // The line has to end with the duration. A closing quote at the very end means
                    // the duration is missing.
                    if (_argsStr.Length < 2 || _Line.EndsWith("\""))
                    {
                        throw new ExceptionLoadFailed(_LineNr, "invalid instruction arg count. expected 2");
                    }
                    // The first argument must open with a quote and the one before the duration
                    // must close with one. A lone quote makes the index difference -1 and is
                    // rejected, while "" gives empty text.
                    if (!_argsStr[0].StartsWith("\"") || !_argsStr[_argsStr.Length - 2].EndsWith("\"") || (_Line.LastIndexOf('"') - _Line.IndexOf('"') - 1 < 0))
                    {
                        throw new ExceptionLoadFailed(_LineNr, "wrong step syntax. name must be enclosed in \"\"");
                    }
                    Text = _Line.Substring(_Line.IndexOf('"') + 1, _Line.LastIndexOf('"') - _Line.IndexOf('"') - 1);
                    if (!ParseConstant(_argsStr.Last(), out Duration))
                    {
                        throw new ExceptionLoadFailed(_LineNr, "wrong step syntax. can't parse constant");
                    }
                    // Closes the previous step just before this marker. Instructions.Count is this
                    // marker's future index, so Count - 1 is the instruction in front of it. The
                    // new step's end stays -1 until the next marker or the end of the file.
                    ParentScript.Steps.UpdateLastStepEndIP(ParentScript.Instructions.Count - 1);
                    ParentScript.Steps.Add(new StepDefinition(ParentScript.Instructions.Count, -1, this));
                }

                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    // The run loop handles step markers itself to raise step events and do
                    // run-step pausing, so this is never meant to be reached.
                    throw new InvalidOperationException("InstructionStep.Run");
                }
            }

            private class InstructionStopScript : Instruction
            {
                public InstructionStopScript(string _Line, int _LineNr, Script _script) : base(_script, _Line, _LineNr) { }

                /// <summary>
                /// Ends the run through the same path that a cancel uses.
                /// </summary>
                public override void Run(ref int _IP, Action UpdateTime = null)
                {
                    throw new ExceptionScriptStopped();
                }
            }

            /// <summary>
            /// Stands in for a blank line, so each file line keeps exactly one instruction index.
            /// </summary>
            private class InstructionNOP : Instruction
            {
                public InstructionNOP(Script _script, string _Line, int _LineNr) : base(_script, _Line, _LineNr) { }
            }


            /// <summary>
            /// Holds the range of instructions from StartIP to EndIP, inclusive, that belong to one
            /// step. StartIP is the step marker itself.
            /// </summary>
            private class StepDefinition
            {
                public readonly int StartIP;
                public readonly int EndIP;
                public readonly InstructionStep Def;
                public StepDefinition(int _StartIP, int _EndIP, InstructionStep _Def) { StartIP = _StartIP; EndIP = _EndIP; Def = _Def; }
            }

            private class StepsList : List<StepDefinition>
            {
                public StepsList() : base(32) { }

                /// <summary>
                /// StepDefinition fields are readonly, so closing the last step means replacing it
                /// with a copy that has the new end. With no steps yet, nothing happens.
                /// </summary>
                public void UpdateLastStepEndIP(int _IP)
                {
                    if (this.Count > 0)
                    {
                        StepDefinition step = new StepDefinition(this.Last().StartIP, _IP, this.Last().Def);
                        this.Remove(this.Last());
                        this.Add(step);
                    }
                }

                /// <summary>
                /// A linear search that returns the 0-based index of the step containing _IP. It
                /// returns -1 before the first marker, or while the last step's end is still -1
                /// during parsing.
                /// </summary>
                public int GetStepIdxForIP(int _IP)
                {
                    int StepIdx = 0;
                    foreach (StepDefinition Step in this)
                    {
                        if (Step.StartIP <= _IP && _IP <= Step.EndIP)
                        {
                            return StepIdx;
                        }
                        ++StepIdx;
                    }
                    return -1;
                }
            }

            /// <summary>
            /// Label name mapped to the index of its label instruction. It is filled during
            /// parsing.
            /// </summary>
            private readonly Dictionary<string, int> Labels = new Dictionary<string, int>(128);
            private readonly List<Instruction> Instructions = new List<Instruction>(1024);
            private readonly StepsList Steps = new StepsList();

            private readonly BackgroundWorker thread = new BackgroundWorker();
            private readonly object Lock = new object();
            /// <summary>
            /// A placeholder script with no collection and a worker that does nothing.
            /// </summary>
            public static Script Empty = new Script();
            /// <summary>
            /// Shared between the UI thread, which sets requests, and the worker, which reads them
            /// in its loop. Changes that must go together are made under Lock.
            /// </summary>
            private volatile bool _Paused = false;
            private volatile bool bSetDefaultsPause = false;
            private volatile bool bSetDefaultsStop = false;
            private volatile bool bRunStep = false;
            private volatile bool bStepFwd = false;
            private volatile bool bStepBack = false;
            /// <summary>
            /// The setter raises ScriptPause only when the value actually changes. It does so while
            /// holding Lock, on whichever thread sets it: the UI through Pause or Start, or the
            /// worker during run-step.
            /// </summary>
            private bool Paused
            {
                get
                {
                    lock (Lock)
                        return _Paused;
                }
                set
                {
                    lock (Lock)
                    {
                        if (_Paused != value)
                        {
                            _Paused = value;
                            ParentCollection.ScriptPause?.Invoke(this, _Paused);
                        }
                    }
                }
            }
            public string Name { get; }
            public bool Hashed { get; }

            /// <summary>
            /// Parses a decimal, hex (0x), binary (0b) or octal (leading 0) integer. Examples:
            /// "0x1F" gives 31, "0b101" gives 5, "010" gives 8, and "-5" gives -5. "08" fails
            /// because "8" is not octal. A lone "0" stays decimal.
            /// </summary>
            private static bool ParseConstant(string _in, out int _out)
            {
                int radix = 10;

                if (!string.IsNullOrWhiteSpace(_in))
                {
                    _in = _in.Trim();
                    if (_in.Length > 0)
                    {
                        // Only a leading digit or minus counts as a number. A minus sign is parsed
                        // only as decimal, so "-0x10" fails.
                        if (('0' <= _in[0] && _in[0] <= '9') || _in[0] == '-')
                        {
                            if(_in[0] == '0' && _in.Length > 1)
                            {
                                switch (_in[1])
                                {
                                    case 'X':
                                    case 'x':
                                        radix = 16;
                                        _in = _in.Substring(2);
                                        break;
                                    case 'B':
                                    case 'b':
                                        radix = 2;
                                        _in = _in.Substring(2);
                                        break;
                                    default:
                                        radix = 8;
                                        _in = _in.Substring(1);
                                        break;
                                }
                            }
                            try
                            {
                                _out = Convert.ToInt32(_in, radix);
                                return true;
                            }
                            catch { }
                        }
                    }
                }
                _out = 0;
                return false;
            }

            /// <summary>
            /// Maps one raw line to an instruction by its first character. Labels start with ':'.
            /// Every other instruction needs a single-character type token followed by its
            /// arguments, separated by whitespace.
            /// </summary>
            private static Instruction CreateInstruction(string _line, int _lineNr, Script _script)
            {
                if (_line == null)
                {
                    throw new ArgumentNullException();
                }
                _line = _line.Trim();
                if (string.IsNullOrWhiteSpace(_line))
                {
                    return new InstructionNOP(_script, _line, _lineNr);
                }
                if (_line.Length < 1)
                {
                    throw new ExceptionLoadFailed(_lineNr, "no instruction type");
                }
                // A null separator array splits on any whitespace. Removing empty entries means
                // runs of spaces or tabs count as a single gap.
                string[] Args = _line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (_line[0] == ':')
                {
                    if (Args.Length != 1 || Args[0].Length < 2)
                    {
                        throw new ExceptionLoadFailed(_lineNr, "wrong label syntax");
                    }
                    return new InstructionLabel(Args[0].Substring(1), _line, _lineNr, _script);
                }
                // The type must stand alone, so "w100" is rejected while "w 100" is accepted.
                if (Args[0].Length != 1)
                {
                    throw new ExceptionLoadFailed(_lineNr, "wrong instruction type syntax");
                }
                string[] ArgsNoType = Args.Skip(1).ToArray();
                switch ((Instruction.EType)_line[0])
                {
                    case Instruction.EType.Wait:
                        return new InstructionWait(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.Assign:
                        return new InstructionAssign(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.Arithmetic:
                        return new InstructionArithmetic(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.Goto:
                        return new InstructionGoto(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.EnableGui:
                        return new InstructionEnableGui(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.If:
                        return new InstructionIf(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.Step:
                        return new InstructionStep(ArgsNoType, _line, _lineNr, _script);
                    case Instruction.EType.StopScript:
                        return new InstructionStopScript(_line, _lineNr, _script);
                    default:
                        throw new ExceptionLoadFailed(_lineNr, "invalid instruction type '" + _line[0] + "'");
                }
            }

            /// <summary>
            /// Used only for Empty. Its worker handlers do nothing, so starting it does nothing.
            /// </summary>
            private Script()
            {
                ParentCollection = null;
                Instructions.Clear();
                this.Hashed = false;
                this.thread.DoWork += (s, e) => { };
                this.thread.RunWorkerCompleted += (s, e) => { };
                this.thread.WorkerSupportsCancellation = true;
            }

            /// <summary>
            /// Parses the whole file and then runs the Check pass. Any failure is thrown as
            /// ExceptionLoadFailed, which Load reports to the user and which keeps the script out
            /// of the list.
            /// </summary>
            public Script(string _FileName, Collection _scriptCollection)
            {
                ParentCollection = _scriptCollection;
                this.Hashed = false;
                this.thread.DoWork += this.thread_DoWork;
                this.thread.RunWorkerCompleted += this.thread_RunWorkerCompleted;
                this.thread.WorkerSupportsCancellation = true;
                Instructions.Clear();
                int LineNr = 1;
                try
                {
                    Name = Path.GetFileNameWithoutExtension(_FileName);
                    using (StreamReaderHash Reader = new StreamReaderHash(_FileName))
                    {
                        // A file whose hash is present but wrong is rejected. A file with no hash
                        // loads as unhashed.
                        if (Reader.HashPresent && !Reader.HashOK)
                        {
                            throw new ExceptionLoadFailed(1, "invalid hash");
                        }
                        this.Hashed = Reader.HashPresent && Reader.HashOK;
                        LineNr = Reader.HashPresent ? 2 : 1;
                        string NextLine;
                        while ((NextLine = Reader.ReadLine()) != null)
                        {
                            Instructions.Add(CreateInstruction(NextLine, LineNr, this));
                            ++LineNr;
                        }
                        // Closes the last step at the final instruction. Without this, its EndIP
                        // would stay -1 and GetStepIdxForIP would never match it.
                        Steps.UpdateLastStepEndIP(Instructions.Count - 1);

                        int CurrIP = 0;
                        LineNr = 1;
                        while (CurrIP < Instructions.Count)
                        {
                            // The Check pass runs in file order. The first goto with a missing
                            // label or an out-of-step target aborts the load.
                            Instructions[CurrIP].Check(CurrIP);
                            ++CurrIP;
                            ++LineNr;
                        }
                    }
                }
                catch (ExceptionLoadFailed)
                {
                    // Rethrown unchanged, so it keeps the line number set where the error
                    // occurred.
                    throw;
                }
                catch (Exception ex)
                {
                    // Other exceptions are wrapped with the current LineNr and their stack trace,
                    // so the load dialog can show them.
                    throw new ExceptionLoadFailed(LineNr, ex.GetType().Name + ": " + ex.Message + "\nStackTrace:\n" + ex.StackTrace);
                }
            }

            /// <summary>
            /// The worker's run loop. It executes instructions from IP 0 and polls the UI's pause
            /// and step requests between instructions. It raises the progress, time and step
            /// events, and resets variables to their defaults when asked.
            /// </summary>
            private void thread_DoWork(object s, DoWorkEventArgs e)
            {
                // Resets every writable variable. Pause(true) and Stop(true) request this.
                void SetDefaults()
                {
                    foreach (KeyValuePair<string, ILVariable> v in ParentCollection.VarO)
                        v.Value.SetDefaultValue();
                }

                try
                {
                    // Context.SetThreadLanguage is called before the culture is read, so the
                    // separators below come from the culture on this worker thread.
                    ParentCollection.Context.SetThreadLanguage();
                    string DecimalSeparator = Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator;
                    string TimeSeparator = Thread.CurrentThread.CurrentUICulture.DateTimeFormat.TimeSeparator;
                    // The separators are placed as quoted literals inside custom TimeSpan formats,
                    // so the countdown follows the culture's decimal and time separators.
                    string FormatS = "ss'" + DecimalSeparator + "'f";
                    string FormatMS = "mm'" + TimeSeparator + "'" + FormatS;
                    string FormatHMS = "hh'" + TimeSeparator + "'" + FormatMS;
                    string FormatDHMS = "d'" + DecimalSeparator + "'" + FormatHMS;

                    int IP = 0;
                    int StepIdx = -1;
                    int msTotal = 0;
                    Stopwatch swMain = null;
                    Stopwatch swUpdate = null;
                    // Counts the step markers still to pass before a run-step pauses. It is 2 when
                    // the run-step began on a marker and 1 otherwise. Without run-step it only
                    // counts down, and it has no effect then.
                    int bRunStepWasFalse = 0;
                    bool bRunStep_prev = false;
                    string progress = "";
                    Instruction instr = null;

                    // Formats the remaining time with as many fields as it needs. For example,
                    // 75300 ms is 1 min 15.3 s and uses FormatMS, which gives "01:15.3" with ':'
                    // and '.' separators. A negative value is clamped to 0.
                    string GetTimeStr(int msLeft)
                    {
                        if(msLeft < 0)
                        {
                            msLeft = 0;
                        }
                        TimeSpan t = new TimeSpan(0, 0, 0, 0, msLeft);
                        if (t.TotalSeconds < 0)
                            return t.ToString();
                        if (0 < t.Days)
                            return t.ToString(FormatDHMS);
                        if (0 < t.Hours)
                            return t.ToString(FormatHMS);
                        if (0 < t.Minutes)
                            return t.ToString(FormatMS);
                        return t.ToString(FormatS);
                    }

                    // Throttles ScriptUpdateTime to one report per 300 ms or more. It is also the
                    // place where a cancel request is turned into ExceptionScriptStopped,
                    // including from inside a Wait.
                    void UpdateTime()
                    {
                        if (swUpdate.ElapsedMilliseconds > 300)
                        {
                            // The remaining time is the planned total minus swMain's running time.
                            // swMain stops while paused, so the countdown freezes during a pause.
                            ParentCollection.ScriptUpdateTime?.Invoke(this, GetTimeStr((int)(msTotal - swMain.ElapsedMilliseconds)));
                            swUpdate.Restart();
                        }
                        if (this.thread.CancellationPending)
                        {
                            throw new ExceptionScriptStopped();
                        }
                    }

                    foreach (KeyValuePair<string, ILVariable> v in ParentCollection.VarO)
                        v.Value.ScriptStart();
                    ParentCollection.ScriptStart?.Invoke(this, null);
                    // Plans the total time. For example, two steps of 5000 and 3000 ms with
                    // StepTimeAdjustMS 100 give 8200 ms.
                    foreach (StepDefinition step in Steps)
                    {
                        msTotal += step.Def.Duration + ParentCollection.StepTimeAdjustMS;
                    }
                    swMain = Stopwatch.StartNew();
                    swUpdate = Stopwatch.StartNew();
                    ParentCollection.ScriptUpdateTime?.Invoke(this, GetTimeStr(msTotal));
                    // Clears any defaults request left from an earlier run. A Stop(true) made
                    // during this run sets it again.
                    bSetDefaultsStop = false;
                    // Cancellation is also checked here, so a paused loop that has just waited
                    // notices a Stop within about 200 ms.
                    while (IP < Instructions.Count && !this.thread.CancellationPending)
                    {
                        //update progress
                        StepIdx = Steps.GetStepIdxForIP(IP);
                        // The step number is 1-based, and before the first marker it reads "0/n: "
                        // with empty text. The event is raised only when the text changes.
                        string sNewprogress = string.Format("{0}/{1}: {2}", StepIdx + 1, Steps.Count, StepIdx >= 0 && StepIdx < Steps.Count ? Steps[StepIdx].Def.Text : "");
                        if (!progress.Equals(sNewprogress))
                        {
                            ParentCollection.ScriptUpdateProgress?.Invoke(this, sNewprogress);
                            progress = sNewprogress;
                        }
                        //execute instruction
                        try
                        {
                            UpdateTime();
                            lock (Lock)
                            {
                                // Acts only on the rising edge of bRunStep. A run-step request
                                // also lifts a pause.
                                if (bRunStep && bRunStep_prev != bRunStep)
                                {
                                    bRunStepWasFalse = Instructions[IP] is InstructionStep ? 2 : 1;
                                    Paused = false;
                                }
                                bRunStep_prev = bRunStep;
                                if (Paused)
                                {
                                    if (swMain.IsRunning)
                                    {
                                        swMain.Stop();
                                    }
                                    if (bSetDefaultsPause)
                                    {
                                        SetDefaults();
                                    }
                                    // Step back goes to the start of the current step when IP is
                                    // past its marker. When IP is already on the marker, it goes
                                    // to the previous step's start. Before any step, or from the
                                    // first step, it goes to 0.
                                    if (bStepBack)
                                    {
                                        if (StepIdx < 0)
                                        {
                                            IP = 0;
                                        }
                                        else if (IP > Steps[StepIdx].StartIP)
                                        {
                                            IP = Steps[StepIdx].StartIP;
                                        }
                                        else
                                        {
                                            if ( 0 < StepIdx)
                                            {
                                                IP = Steps[StepIdx - 1].StartIP;
                                            }
                                            else
                                            {
                                                IP = 0;
                                            }
                                        }
                                    }
                                    // Step forward is applied after step back and uses the StepIdx
                                    // worked out at the top of this pass. Moving past the last
                                    // step ends the run.
                                    if (bStepFwd)
                                    {
                                        if (StepIdx + 1 >= Steps.Count)
                                        {
                                            break;
                                        }
                                        IP = Steps[++StepIdx].StartIP;
                                    }
                                    // Requests are cleared only in this paused branch, so a
                                    // StepFwd or StepBack made while running waits for the next
                                    // pause. A Wait instruction in progress does not see a pause
                                    // until it finishes.
                                    bSetDefaultsPause = false;
                                    bStepBack = false;
                                    bStepFwd = false;
                                    // While paused, the loop polls every 200 ms and does not
                                    // execute instructions. The lock is free while it waits.
                                    Monitor.Wait(Lock, 200);
                                    continue;
                                }
                            }
                            // Restarts the countdown clock when the loop leaves a pause.
                            if (!swMain.IsRunning)
                            {
                                swMain.Start();
                            }
                            instr = Instructions[IP];
                            if (instr is InstructionStep)
                            {
                                // The end of step 0 is never reported here, and neither is the
                                // marker where run-step began or paused (counter still 2). The
                                // final step's end is reported after the loop.
                                if (StepIdx > 0 && bRunStepWasFalse < 2)
                                {
                                    // The argument is StepIdx, which is the 1-based number of the
                                    // step that this marker ends. ScriptStepStart below uses
                                    // StepIdx + 1 for the step it starts, so both events use
                                    // 1-based numbers.
                                    ParentCollection.ScriptStepEnd?.Invoke(this, StepIdx);
                                }
                                --bRunStepWasFalse;
                                lock (Lock)
                                {
                                    if (bRunStep && bRunStepWasFalse == 0)
                                    {
                                        bRunStep = false;
                                        Paused = true;
                                        // The pause happens on the marker without advancing IP. On
                                        // resume the marker is met again, which raises its
                                        // step-start event; its step end was already reported.
                                        bRunStepWasFalse = 2;
                                        continue;
                                    }
                                }
                                ++IP;
                                if (StepIdx >= 0)
                                {
                                    // Raised after IP moves past the marker, so a pause taken on
                                    // the marker does not report the start twice.
                                    ParentCollection.ScriptStepStart?.Invoke(this, StepIdx + 1);
                                }
                            }
                            else
                            {
                                // Every other instruction moves IP itself, and Goto and If set it
                                // to where they choose.
                                instr.Run(ref IP, UpdateTime);
                            }
                        }
                        catch (ExceptionScriptStopped)
                        {
                            // Reached through a stop instruction or a cancel seen by UpdateTime.
                            // The code after the loop still runs.
                            break;
                        }
                        catch (Exception ex)
                        {
                            string sException = string.Format(CyviMex.Properties.Resources.Scripts_Exception, ex.GetType(), instr?.LineNr ?? 0, ex.Message);
                            // The dialog runs on the owner form's thread while the worker waits
                            // for its answer. Cancel ends the run. Retry goes on with the same IP,
                            // because the shown instructions move IP only after their work
                            // succeeds, so the failed instruction runs again.
                            if (ParentCollection.Owner.SafeInvoke(() => { return MessageBox.Show(ParentCollection.Owner, sException, CyviMex.Properties.Resources.Scripts_ExecutionError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel; }))
                            {
                                break;
                            }
                        }
                    }
                    // Stop(true) asked for defaults. This is applied once the loop has left, after
                    // any cancel.
                    if (bSetDefaultsStop)
                    {
                        SetDefaults();
                    }
                    // Reports the last step's end only for a run that was not cancelled, such as
                    // one that reached the end of the script or a stop instruction.
                    if (StepIdx >= 0 && !this.thread.CancellationPending)
                    {
                        ParentCollection.ScriptStepEnd?.Invoke(this, StepIdx + 1);
                    }
                }
                catch (ExceptionScriptStopped)
                {
                }
                catch (Exception ex)
                {
                    {
                        string ExceptionMsg = string.Format("{0}: {1}", ex.GetType(), ex.Message);
                        // This report is posted without waiting, so the worker can finish and
                        // RunWorkerCompleted can run.
                        ParentCollection.Owner.SafeBeginInvoke(() =>
                        {
                            MessageBox.Show(ParentCollection.Owner, ExceptionMsg, CyviMex.Properties.Resources.Scripts_ExecutionError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        });
                    }
                }
            }

            /// <summary>
            /// BackgroundWorker raises this on the thread that started it, so these notifications
            /// reach the UI after every run, however the run ended. Progress and time are cleared
            /// with empty strings.
            /// </summary>
            private void thread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // Requests the run did not act on end with it, so they cannot act on the next run.
                bRunStep = bStepFwd = bStepBack = bSetDefaultsPause = false;
                foreach (KeyValuePair<string, ILVariable> v in ParentCollection.VarO)
                    v.Value.ScriptEnd();
                ParentCollection.ScriptEnd?.Invoke(this, null);
                ParentCollection.ScriptUpdateProgress?.Invoke(this, string.Empty);
                ParentCollection.ScriptUpdateTime?.Invoke(this, string.Empty);
            }

            public bool IsRunning
            {
                get
                {
                    return this.thread.IsBusy;
                }
            }

            /// <summary>
            /// Clearing Paused first means Start also resumes a script that is running but paused.
            /// It returns false, without starting anything, when the worker is already busy.
            /// </summary>
            public bool Start()
            {
                Paused = false;
                if (thread.IsBusy) return false;
                thread.RunWorkerAsync();
                return true;
            }

            /// <summary>
            /// Requests a cancel and pumps messages until the worker is done. IsBusy clears only
            /// when the completion posted to the UI thread runs, so waiting here without DoEvents
            /// would never end. It returns immediately for a script that is not running.
            /// </summary>
            public bool Stop(bool _SetDefaults = false)
            {
                bSetDefaultsStop = _SetDefaults;
                thread.CancelAsync();
                while (thread.IsBusy)
                    Application.DoEvents();
                return true;
            }

            /// <summary>
            /// Both values are set under one lock, so the worker sees the pause and the defaults
            /// request together at its next check.
            /// </summary>
            public void Pause(bool _SetDefaults)
            {
                lock (Lock)
                {
                    Paused = true;
                    bSetDefaultsPause = _SetDefaults;
                }
            }
        
            /// <summary>
            /// Runs until the next step marker and pauses there. It starts the worker if needed,
            /// and Start clears Paused. Taking Lock again inside Start is fine, because Monitor
            /// locks are reentrant.
            /// </summary>
            public void RunStep()
            {
                lock (Lock)
                {
                    bRunStep = true;
                    if (!thread.IsBusy)
                    {
                        Start();
                    }
                }
            }

            /// <summary>
            /// The worker acts on this only while paused. StepBack below follows the same rule.
            /// </summary>
            public void StepFwd()
            {
                lock (Lock)
                {
                    bStepFwd = true;
                }
            }

            public void StepBack()
            {
                lock (Lock)
                {
                    bStepBack = true;
                }
            }

            /// <summary>
            /// A "# " prefix marks a script whose hash was present and correct.
            /// </summary>
            public override string ToString()
            {
                return (Hashed ? "# " : "") + Name;
            }
        }

        public event EventHandler ScriptsLoaded;
        public event EventHandler ScriptStart;
        /// <summary>
        /// The argument is the 1-based number of the step being entered. ScriptStepEnd below
        /// carries the 1-based number of the step just finished.
        /// </summary>
        public event EventHandler<int> ScriptStepStart;
        public event EventHandler<int> ScriptStepEnd;
        public event EventHandler ScriptEnd;
        public event EventHandler<string> ScriptUpdateProgress;
        /// <summary>
        /// Carries the formatted remaining time, or an empty string once the run has ended.
        /// </summary>
        public event EventHandler<string> ScriptUpdateTime;
        /// <summary>
        /// Carries the new pause state, and is raised only when that state changes.
        /// </summary>
        public event EventHandler<bool> ScriptPause;
    }
}
