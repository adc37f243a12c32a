/*
 * Hosts the main window that talks to a ventilation unit over a BMSP link and runs test scripts
 * against it. The constructor builds the link (Comm_BMSP, a broadcast session and CommVZT),
 * subscribes to its events and to the script collection's events, and binds the controls to named
 * variables. OnShown chooses a device and starts the master. When CommVZT reports the unit type,
 * CommVZT_TypeVZTChanged creates ValuesBMSP, attaches it to the panels and loads the scripts. Each
 * packet then refreshes the status labels and pushes values through ValuesBMSP. Script and link
 * events can come from other threads, so their UI work goes through SafeInvoke.
 */
using ATM_Lib.BMSP;
using BriviNo;
using BriviNo.Extensions;
using BriviNo.MAP;
using CyviMex;
using CyviMex.Extensions;
using CyviMex.Scripting;
using CyviMex.Values;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using VZT_Lib.Controls;
using VZT_Lib.VZT;
using MAP_Module = BriviNo.MAP.MAP_Module;
using static CyviMex.Scripting.Collection;

namespace VZTUI {
    [DesignerCategory("Form")]
    public partial class Form_VZTUI : MAP_Module.FormBase, IScriptParent {
        /// <summary>
        /// True only while a script is selected and running; with nothing selected it is false.
        /// </summary>
        public bool IsScriptRunning {
            get {
                Script script = SelectedScript;
                return script != null && script.IsRunning;
            }
        }

        /// <summary>
        /// Set only by the script combo's selection change and null until then, so every toolbar
        /// handler uses ?. and does nothing without a selection.
        /// </summary>
        protected Script SelectedScript = null;

        /// <summary>
        /// Both variable lists are handed to Scripts.Init each time the unit type is reported.
        /// </summary>
        public RVariableList RVariableList { get; } = new RVariableList();
        public LVariableList LVariableList { get; } = new LVariableList();
        /// <summary>
        /// Its events drive the toolbar's enabled state; it is filled by the Init call in
        /// CommVZT_TypeVZTChanged.
        /// </summary>
        protected Collection Scripts = new Collection();

        protected readonly Session_BMSP SessionGlobal_255;
        private readonly CommVZT CommVZT;
        /// <summary>
        /// Stays null until the unit type is first reported, so Comm_ProcessPacket skips value
        /// processing for packets that arrive before then.
        /// </summary>
        private CommVZT.ValuesBMSP ValuesBMSP = null;

        private readonly ATM_Lib.BMSP.Comm_BMSP Comm_BMSP;

        /// <summary>
        /// Shared by both ramp outputs and used only when the unit is VZT4.
        /// </summary>
        private readonly LoopUnitRangeDesc[] UnitRanges = new LoopUnitRangeDesc[] {
            new LoopUnitRangeDesc("4-20 mA","mA",4,2,22,20,220,new decimal[] { 2.0m, 4.0m, 8.0m, 12.0m, 16.0m, 20.0m, 22.0m }),
            new LoopUnitRangeDesc("0-6 bar","bar",0,0,6,40,200,new decimal[] { 0.0m, 3.0m, 3.5m, 4.0m, 4.5m, 5.0m, 6.0m }),
            new LoopUnitRangeDesc("0-10 bar","bar",0,0,10,40,200,new decimal[] { 0.0m, 3.0m, 5.0m, 8.0m, 10.0m }),
        };

        /// <summary>
        /// InitializeComponent must run first because everything below uses the controls it
        /// creates.
        /// </summary>
        public Form_VZTUI() {
            this.InitializeComponent();

            this.textTS_Version.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.statusbar.Renderer = new MAP_Module.RendererStatusbar();
            this.toolbar.Renderer = new MAP_Module.RendererToolbar();

            // Leaving here keeps Comm_BMSP, CommVZT and SessionGlobal_255 null; Dispose copes
            // through ?. and OnShown checks DesignMode again.
            if (this.DesignMode) {
                return;
            }

            this.Comm_BMSP = new ATM_Lib.BMSP.Comm_BMSP(new string[] { "ATM for VZT " }, MAP_Dll.Context);

            // The session is created on Comm_BMSP before CommVZT is built on the same object.
            this.SessionGlobal_255 = this.Comm_BMSP.AddSessionUDP(EPacketType.Short, CommVZT.NodeID_Master, NodeID.Broadcast, 50, false, 0xC9);
            this.SessionGlobal_255.SetErrorHandling(1, 16, 16, 16);
            this.SessionGlobal_255.setData(new byte[] { 7 });

            this.CommVZT = new CommVZT(this.Comm_BMSP);

            // These handlers are attached before OnShown calls InitMaster.
            this.Comm_BMSP.ProcessPacket += this.Comm_ProcessPacket;
            this.Comm_BMSP.ProcessConnect += this.Comm_ProcessConnect;
            this.Comm_BMSP.ProcessState += this.Comm_ProcessState;

            this.Comm_BMSP.ProcessPacketTimeout = 200;
            this.Comm_BMSP.MasterRunTime = 90;

            this.CommVZT.ActiveChanged += this.OnVZTActiveChanged;
            this.CommVZT.TypeVZTChanged += CommVZT_TypeVZTChanged;

            // Each ramp output gets its own variable names here; its values and ranges are set
            // later in CommVZT_TypeVZTChanged.
            this.RampOutput1.Init(this, "BO_Prud1", "AO_Prud1", "GUI_RampaPrud1B", "GUI_RampaPrud1I", "GUI_JednotkyPrud1");
            this.RampOutput2.Init(this, "BO_Prud2", "AO_Prud2", "GUI_RampaPrud2B", "GUI_RampaPrud2I", "GUI_JednotkyPrud2");

            this.GroupSpeed.Init(this.CommVZT, this, MAP_Dll.Context);
            this.GroupInfrastructure.Init(this.CommVZT, this, MAP_Dll.Context);
            this.GroupInfrastructure.InfrastructureIndication += this.GroupInfrastructure_InfrastructureIndication;
            // Shown only when the context's Rights value is above zero.
            this.GroupInfrastructure.VisibleDampingSHP = MAP_Dll.Context.Rights > 0;

            this.Scripts.ScriptsLoaded += this.Scripts_ScriptsLoaded;
            this.Scripts.ScriptStart += this.Scripts_ScriptStart;
            this.Scripts.ScriptEnd += this.Scripts_ScriptEnd;
            this.Scripts.ScriptPause += this.Scripts_ScriptPaused;
            this.Scripts.ScriptUpdateProgress += this.Scripts_ScriptUpdateProgress;
            this.Scripts.ScriptUpdateTime += this.Scripts_ScriptUpdateTime;
            this.Scripts.ScriptStepStart += this.Scripts_ScriptStepStart;
            this.Scripts.ScriptStepEnd += this.Scripts_ScriptStepEnd;

            // The toolbar starts in the stopped layout: script list and Run on, Stop and both
            // Pause buttons off.
            this.Scripts_EnableGui_Stop();
        }

        /// <summary>
        /// The script list is locked while running, so SelectedScript cannot change under a running
        /// script.
        /// </summary>
        private void Scripts_EnableGui_Run() {
            comboTS_Scripts.Enabled = false;

            btnTS_ScriptRun.Enabled = false;
            btnTS_ScriptStop.Enabled = true;
            btnTS_ScriptPause.Enabled = true;
            btnTS_ScriptPauseDefault.Enabled = true;
            btnTS_ScriptStepBack.Enabled = false;
            btnTS_ScriptStepFwd.Enabled = false;
            btnTS_ScriptRunStep.Enabled = false;

            btnTS_ScriptEnableGUI.Enabled = true;
        }

        /// <summary>
        /// Stepping is allowed only here and in the pause layout, never while running.
        /// </summary>
        private void Scripts_EnableGui_Stop() {
            comboTS_Scripts.Enabled = true;

            btnTS_ScriptRun.Enabled = true;
            btnTS_ScriptStop.Enabled = false;
            btnTS_ScriptPause.Enabled = false;
            btnTS_ScriptPauseDefault.Enabled = false;
            btnTS_ScriptStepBack.Enabled = true;
            btnTS_ScriptStepFwd.Enabled = true;
            btnTS_ScriptRunStep.Enabled = true;

            btnTS_ScriptEnableGUI.Enabled = false;
        }

        /// <summary>
        /// Run resumes from the pause; stepping and Stop stay available while the script list
        /// remains locked.
        /// </summary>
        private void Scripts_EnableGui_Pause() {
            comboTS_Scripts.Enabled = false;

            btnTS_ScriptRun.Enabled = true;
            btnTS_ScriptStop.Enabled = true;
            btnTS_ScriptPause.Enabled = false;
            btnTS_ScriptPauseDefault.Enabled = false;
            btnTS_ScriptStepBack.Enabled = true;
            btnTS_ScriptStepFwd.Enabled = true;
            btnTS_ScriptRunStep.Enabled = true;

            btnTS_ScriptEnableGUI.Enabled = true;
        }

        /// <summary>
        /// Replaces the whole list with the current scripts; CommVZT_TypeVZTChanged chooses the
        /// selection right after Init.
        /// </summary>
        private void Scripts_ScriptsLoaded(object sender, EventArgs e) {
            comboTS_Scripts.Items.Clear();
            comboTS_Scripts.Items.AddRange(this.Scripts.ToArray());
        }

        /// <summary>
        /// The green background image on Run marks a running script until ScriptEnd clears it.
        /// </summary>
        private void Scripts_ScriptStart(object sender, EventArgs e) => this.SafeInvoke(() => {
            btnTS_ScriptRun.BackgroundImage = Properties.Resources.PowerG;
            this.Scripts_EnableGui_Run();
        });

        /// <summary>
        /// Resets the toolbar and lets each control group undo its script state on the UI thread.
        /// </summary>
        private void Scripts_ScriptEnd(object sender, EventArgs e) {
            this.SafeInvoke(() => {
                btnTS_ScriptRun.BackgroundImage = null;
                this.Scripts_EnableGui_Stop();
                labelTS_ScriptProgress.Text = "";
                this.RampOutput1.ScriptEnd();
                this.RampOutput2.ScriptEnd();
                this.GroupSpeed.ScriptEnd();
                this.GroupInfrastructure.ScriptEnd();
            });
            // Console.Beep blocks for its duration, so the thread that raised ScriptEnd waits
            // about 800 ms here.
            Console.Beep(4000, 800);
        }

        /// <summary>
        /// Holds the raising thread for about 400 ms: a 200 ms sleep followed by a 200 ms beep.
        /// </summary>
        private void Scripts_ScriptStepStart(object sender, int e) {
            Thread.Sleep(200);
            Console.Beep(4000, 200);
        }

        private void Scripts_ScriptStepEnd(object sender, int e) {
            Console.Beep(4000, 200);
        }

        /// <summary>
        /// true selects the pause layout and false returns to the run layout.
        /// </summary>
        private void Scripts_ScriptPaused(object sender, bool _paused) {
            this.SafeInvoke(() => {
                if (_paused) {
                    this.Scripts_EnableGui_Pause();
                } else {
                    this.Scripts_EnableGui_Run();
                }
            });
        }

        private void Scripts_ScriptUpdateTime(object sender, string e) => this.SafeInvoke(() => labelTS_ScriptTimeLeft.Text = e);
        private void Scripts_ScriptUpdateProgress(object sender, string e) => this.SafeInvoke(() => labelTS_ScriptProgress.Text = e);

        private void comboTS_Scripts_SelectedIndexChanged(object sender, EventArgs e) {
            this.SelectedScript = (Script)comboTS_Scripts.SelectedItem;
        }

        private void btnTS_ScriptRun_Click(object sender, EventArgs e) {
            this.SelectedScript?.Start();
        }

        private void btnTS_ScriptStop_Click(object sender, EventArgs e) {
            this.SelectedScript?.Stop(true);
        }

        private void btnTS_ScriptRunStep_Click(object sender, EventArgs e) {
            this.SelectedScript?.RunStep();
        }

        /// <summary>
        /// Both pause buttons share this handler; Pause receives true only when the sender is
        /// btnTS_ScriptPauseDefault. The layout switches before Pause is called, ahead of the
        /// ScriptPause event.
        /// </summary>
        private void btnTS_ScriptPause_Click(object sender, EventArgs e) {
            this.Scripts_EnableGui_Pause();
            this.SelectedScript?.Pause(sender == btnTS_ScriptPauseDefault);
        }

        private void btnTS_ScriptStepBack_Click(object sender, EventArgs e) {
            this.SelectedScript?.StepBack();
        }

        private void btnTS_ScriptStepFwd_Click(object sender, EventArgs e) {
            this.SelectedScript?.StepFwd();
        }

        /// <summary>
        /// Acts on the whole collection, not only the selected script, and ignores the button while
        /// nothing is selected.
        /// </summary>
        private void btnTS_ScriptEnableGUI_CheckedChanged(object sender, EventArgs e) {
            if (this.SelectedScript != null) {
                this.Scripts.EnableGUI(btnTS_ScriptEnableGUI.Checked);
            }
        }

        /// <summary>
        /// ValuesBMSP is replaced on the raising thread; the UI steps below then run in order: bind
        /// loops (VZT4 only), attach values, create script values, label the type, load scripts,
        /// select "# D1" and set the safe state.
        /// </summary>
        private void CommVZT_TypeVZTChanged(object sender, EventArgs e) {
            //vytvorit hodnoty BMSP
            this.ValuesBMSP = this.CommVZT.CreateValuesBMSP();
            this.SafeInvoke(() => {
                // The loop group is shown only for VZT4; for any other type it is hidden and the
                // ramp outputs get no new values.
                if (this.CommVZT.IsVZT4) {
                    this.RampOutput1.SetValuesAndRanges(this.ValuesBMSP.U08O_Loop1, this.ValuesBMSP.BO_Loop1, this.UnitRanges);
                    this.RampOutput2.SetValuesAndRanges(this.ValuesBMSP.U08O_Loop2, this.ValuesBMSP.BO_Loop2, this.UnitRanges);
                    groupLoops.Visible = true;
                } else {
                    groupLoops.Visible = false;
                }

                this.GroupSpeed.AttachValues(this.ValuesBMSP);
                this.GroupInfrastructure.AttachValues(this.ValuesBMSP);
                this.CommVZT.CreateScriptValues(this);

                this.labelTS_CommBMSP.Text = this.CommVZT.TypeVZT.GetDescription();

                this.Scripts.Init("scripts/VZTUI", "*.VZTUIscript", this, MAP_Dll.Context, this.RVariableList, this.LVariableList);
                // FindStringExact returns -1 when no item matches, which leaves the combo with no
                // selection; setting the index fires SelectedIndexChanged, which updates
                // SelectedScript.
                this.comboTS_Scripts.SelectedIndex = this.comboTS_Scripts.FindStringExact("# D1");
                this.ValuesBMSP.SetSafeState();
            });

            _= TablesIni.Instance.IsLoaded;
        }

        /// <summary>
        /// Runs once the window is visible: filters on the first available ATM serial, if any,
        /// starts the master, then syncs the controls' enabled state with CommVZT.Active once.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            if (this.DesignMode) {
                return;
            }

            this.Activate();
            System.Collections.Generic.List<ATM_Lib.ATM._Info> infoATMs = this.Comm_BMSP.GetAvailableATM(true, false);
            // With no ATM found, DeviceFilterSN keeps its current value.
            if (infoATMs.Count > 0) {
                this.Comm_BMSP.DeviceFilterSN = infoATMs[0].SN;
            }
            this.Comm_BMSP.InitMaster(CommVZT.NodeID_Master, 1, 2, 0, 38400);  //inicializace celého komunikačního subsystému Comm_BMSP
            OnVZTActiveChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops any script, then, when the unit is identified, keeps writing the session data for
        /// at most 1 s, checking every 100 ms, until every session reports Served or the state
        /// leaves Identified, and finally closes the link.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            this.SelectedScript?.Stop(false);

            if (this.CommVZT.IsIdentified) {
                // Detaching first stops new packets from updating labels and values during
                // shutdown.
                this.Comm_BMSP.ProcessPacket -= this.Comm_ProcessPacket;
                this.Comm_BMSP.ResetAllServed();
                Stopwatch loopStopWatch = Stopwatch.StartNew();
                while (this.Comm_BMSP.State == EState.Identified
                    && loopStopWatch.ElapsedMilliseconds < 1000) {
                    this.CommVZT.SessionVZT.setDataShort((ushort)(this.CommVZT.IsVZT4 ? 1 : 0), 0);
                    if (this.Comm_BMSP.All(x => x.Served)) {
                        break;
                    } else {
                        Thread.Sleep(100);
                    }
                }
            }

            this.Comm_BMSP.Close();
        }

        /// <summary>
        /// Comm_BMSP is null in design mode, hence the ?. call.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            this.Comm_BMSP?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Empty here; derived forms can override it to react to a serial chosen in the ATM menu.
        /// </summary>
        protected virtual void OnCableSelected(string _sn) {}
        /// <summary>
        /// On loss of activity the selected script is stopped through the Stop handler and the link
        /// label turns to the error colour; either way the toolbar and control groups are enabled
        /// only while CommVZT.Active is true.
        /// </summary>
        protected virtual void OnVZTActiveChanged(object _Sender, EventArgs _EventArgs) => this.SafeInvoke(() => {
            if (!this.CommVZT.Active) {
                this.btnTS_ScriptStop_Click(null, EventArgs.Empty);
                this.labelTS_CommBMSP.BackColor = color_Error;
                this.labelTS_StateVZT.Text = string.Empty;
            }
            new Control[] { this.toolbar, this.GroupInfrastructure, this.groupLoops, this.GroupSpeed }.ForEach(x => x.Enabled = this.CommVZT.Active);
        });

        /// <summary>
        /// Each menu item's text is an ATM serial number, set when the menu is built.
        /// </summary>
        private void menuitemTS_ChooseATM_SelectCable(object sender, EventArgs e) {
            this.Comm_BMSP.DeviceFilterSN = ((ToolStripMenuItem)sender).Text;
            this.OnCableSelected(((ToolStripMenuItem)sender).Text);
        }

        /// <summary>
        /// Rebuilt each time the menu opens, so it lists the ATMs available at that moment.
        /// </summary>
        private void menuitemTS_ChooseATM_DropDownOpening(object sender, EventArgs e) {
            this.menuitemTS_ChooseATM.DropDownItems.Clear();
            foreach (ATM_Lib.ATM._Info infoATM in this.Comm_BMSP.GetAvailableATM(true, false)) {
                _ = this.menuitemTS_ChooseATM.DropDownItems.Add(infoATM.SN, null, this.menuitemTS_ChooseATM_SelectCable);
            }
        }

        private void menuitemTS_Exit_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Maps LS and EVM to their toolbar labels; any other value hides both.
        /// </summary>
        private void GroupInfrastructure_InfrastructureIndication(object sender, GroupInfrastructure.EInfrastructure e) {
            ToolStripLabel label = e switch {
                GroupInfrastructure.EInfrastructure.LS => this.labelTS_LS,
                GroupInfrastructure.EInfrastructure.EVM => this.labelTS_EVM,
                _ => null,
            };

            if (label != null) {
                // The label copies the text, colours and image of a checked RadioButtonEx; any
                // other sender hides it.
                if (sender is BriviNo.Controls.RadioButtonEx rb && rb.Checked) {
                    label.Visible = true;
                    label.Text = rb.Text;
                    label.TextAlign = rb.TextAlign;
                    label.ForeColor = rb.ForeColor;
                    label.Image = rb.Image;
                    label.ImageAlign = rb.ImageAlign;
                    label.TextImageRelation = rb.TextImageRelation;
                } else {
                    label.Visible = false;
                }
            } else {
                this.labelTS_LS.Visible = false;
                this.labelTS_EVM.Visible = false;
            }

            // The separator shows while at least one of the two labels is visible.
            this.separator_LS_EVM.Visible = this.labelTS_LS.Visible || this.labelTS_EVM.Visible;
        }

        /// <summary>
        /// Called by Comm_BMSP for each processed packet: the result of ProcessBMSP decides the
        /// link colour and status text, and the finally block passes values to ValuesBMSP even when
        /// ProcessBMSP throws.
        /// </summary>
        private void Comm_ProcessPacket() {
            if (this.DesignMode) {
                return;
            }

            try {
                bool VZT_CommOK = this.CommVZT.ProcessBMSP(true);

                this.SafeInvoke(() => {
                    if (VZT_CommOK) {
                        this.labelTS_CommBMSP.BackColor = color_Active;
                        if (this.CommVZT.IsVZT3) {
                            this.labelTS_StateVZT.Text = $"{this.CommVZT.TypeVZT}| OK";
                        } else if (this.CommVZT.IsVZT4) {
                            ShowStatus();
                        } else {
                            throw new InvalidOperationException($"unknown TypeVZT:{this.CommVZT.TypeVZT}");
                        }
                    } else {
                        this.labelTS_CommBMSP.BackColor = color_Error;
                        // On failure the status is still shown when the session has no error and
                        // Status is nonzero; otherwise the text is cleared.
                        if (!this.CommVZT.SessionVZT.Error && this.CommVZT.Status != 0) {
                            ShowStatus();
                        } else {
                            this.labelTS_StateVZT.Text = string.Empty;
                        }
                    }
                    // Shows the number alone when the help text is missing or empty; for example,
                    // Status 5 with text "X" gives "5: X", and with no text gives "5".
                    void ShowStatus() {
                        CyviMex.SV3G.Napoveda.Hodnota hodnota = MAP_Dll.SV3G.Napovedy.GetHodnota("StatusModul", this.CommVZT.Status, MAP_Dll.Rights, null);
                        this.labelTS_StateVZT.Text = $"{this.CommVZT.Status}{((string.IsNullOrEmpty(hodnota?.LngText(MAP_Dll.LangID))) ? "" : ": " + hodnota.LngText(MAP_Dll.LangID))}";
                    }
                });
            } finally {
                this.ValuesBMSP?.ProcessValues(this, true);
            }
        }

        /// <summary>
        /// Only Dead and Reset are handled; they clear the ATM serial and status text and mark the
        /// link as failed.
        /// </summary>
        private void Comm_ProcessState(EState _state) {
            if (_state == EState.Dead || _state == EState.Reset) {
                this.SafeInvoke(() => {
                    this.labelTS_ATM.Text = "ATM: ";
                    this.labelTS_StateVZT.Text = string.Empty;
                    this.labelTS_CommBMSP.BackColor = Form_VZTUI.color_Error;
                });
            }
        }

        /// <summary>
        /// When _nPort is 0 and _sn is not empty, the last character of _sn is dropped. Any other case shows
        /// "-".
        /// </summary>
        private void Comm_ProcessConnect(int _nPort, string _sn) => this.SafeInvoke(() => this.labelTS_ATM.Text = "ATM: " + ((_nPort == 0 && !string.IsNullOrEmpty(_sn)) ? _sn.Substring(0, _sn.Length - 1) : "-"));
    }
}
