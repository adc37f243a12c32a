using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ATM_Native;
using BriviNo.MAP.MAP_Module;
using VZTUI;
using Xunit;

namespace VZT.Tests.VZTUI
{
    /// <summary>
    /// The host's part as stubs/MAP_Host plays it: InitModule with an InterfaceMAP, SetLanguage,
    /// RunModule on its own thread until StopModule. The ATM stand-in holds two cables and the
    /// VZT unit. A run stays open for the next test that can share it.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly StringBuilder LogText = new StringBuilder();
        public readonly List<string> Documents = new List<string>();
        private readonly string Cables = Environment.GetEnvironmentVariable("ATM_CABLES");
        private readonly string TypeVZT = Environment.GetEnvironmentVariable("ATM_VZT_TYPE");
        private Thread RunThread;
        private string RunType;

        public Host()
        {
            // Mono's WindowsFormsSynchronizationContext posts to the thread that made the process's
            // first control. That is the test thread, as when another test class made one first,
            // rather than a module's thread, which ends with its run.
            _ = WindowsFormsSynchronizationContext.AutoInstall;
        }

        public Form_VZTUI Form => (Form_VZTUI)MAP_Dll.MainForm;

        /// <summary>
        /// What the module logged since the last call.
        /// </summary>
        public string TakeLog()
        {
            lock (LogText)
            {
                string log = LogText.ToString();
                LogText.Clear();
                return log;
            }
        }

        /// <summary>
        /// A run for a unit of the type _Type, until the unit runs; a fresh one when _Fresh or
        /// when the open run is for another type.
        /// </summary>
        public void Open(string _Type = "4", bool _Fresh = false)
        {
            if (RunThread != null && RunType == _Type && !_Fresh)
                return;
            Close();
            Start(_Type);
            WaitFor(() => Form?.IsHandleCreated == true && On(() => Item("labelTS_StateVZT").Text) == (_Type == "4" ? "5: Running" : "VZT3| OK"));
            // So the module's thread gets a context that posts to its own window, as on Windows,
            // for the scripts' BackgroundWorker to end on.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Do(() => SynchronizationContext.SetSynchronizationContext(new WindowContext(Form)));
        }

        private sealed class WindowContext : SynchronizationContext
        {
            private readonly Control Window;

            public WindowContext(Control _Window)
            {
                Window = _Window;
            }

            public override void Post(SendOrPostCallback _Callback, object _State) => Window.BeginInvoke(_Callback, _State);

            public override void Send(SendOrPostCallback _Callback, object _State) => Window.Invoke(_Callback, _State);
        }

        /// <summary>
        /// InitModule, SetLanguage (English) and RunModule on its own thread, as the host calls them.
        /// </summary>
        public void Start(string _Type)
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "AT000001,AT000002");
            Environment.SetEnvironmentVariable("ATM_VZT_TYPE", _Type);
            Bus.VZT.PowerOn();
            InterfaceMAP host = new InterfaceMAP
            {
                GetName = _PC_ID => "Tester",
                LogStr = _Str => { lock (LogText) LogText.Append(_Str); },
                RunAcrobat = _Doc => { lock (Documents) Documents.Add(_Doc); },
            };
            Assert.Equal(0u, MAP_Dll.InitModule(host, 5, 1));
            Assert.Equal(1u, MAP_Dll.SetLanguage(1));
            RunType = _Type;
            RunThread = new Thread(MAP_Dll.RunModule);
            RunThread.Start();
        }

        /// <summary>
        /// Waits for RunModule to return, after _Stop has asked the window to close, and gives
        /// what the module logged.
        /// </summary>
        public string Close(Action _Stop = null)
        {
            if (RunThread == null)
                return null;
            (_Stop ?? (() => Assert.Equal(0u, MAP_Dll.StopModule())))();
            Assert.True(RunThread.Join(5000));
            RunThread = null;
            Assert.Null(MAP_Dll.MainForm);
            string log = TakeLog();
            Assert.DoesNotContain("xception", log);
            return log;
        }

        public T On<T>(Func<T> _Get) => (T)Form.Invoke(_Get);

        public void Do(Action _Act) => Form.Invoke(_Act);

        public ToolStripItem Item(string _Name) => Form.Controls.OfType<ToolStrip>().SelectMany(_s => All(_s.Items)).Single(_i => _i.Name == _Name);

        private static IEnumerable<ToolStripItem> All(ToolStripItemCollection _Items)
            => _Items.Cast<ToolStripItem>().SelectMany(_i => _i is ToolStripDropDownItem d ? All(d.DropDownItems).Prepend(_i) : new[] { _i });

        public T Find<T>(string _Name, string _In = null) where T : Control
            => (T)(_In == null ? Form : Form.Controls.Find(_In, true).Single()).Controls.Find(_Name, true).Single();

        /// <summary>
        /// The value of the script variable _Name.
        /// </summary>
        public int Var(string _Name) => On(() => Form.LVariableList.Single(_v => _v.Name == _Name).GetValue());

        public static void WaitFor(Func<bool> _Condition, [CallerLineNumber] int _Line = 0)
        {
            Stopwatch sw = Stopwatch.StartNew();
            bool met;
            while (!(met = _Condition()) && sw.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            Assert.True(met, "waited in line " + _Line);
        }

        public void Dispose()
        {
            Close();
            WindowsFormsSynchronizationContext.AutoInstall = true;
            Environment.SetEnvironmentVariable("ATM_CABLES", Cables);
            Environment.SetEnvironmentVariable("ATM_VZT_TYPE", TypeVZT);
            Bus.VZT.PowerOn();
        }
    }
}
