using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using ATM_Native;
using BriviNo.MAP;
using BriviNo.MAP.MAP_Module;
using Xunit;

namespace VZT.Tests.CyviMex
{
    /// <summary>
    /// The module context CyviMex's SV3G and scripts read: language, rights and the host's names.
    /// </summary>
    internal class TestModuleContext : IModuleContext
    {
        public Languages.ELangID LangID { get; set; } = Languages.ELangID.EN;
        public uint Rights { get; set; }
        public InterfaceMAP InterfaceMAP { get; } = new InterfaceMAP { GetName = _id => _id == 7 ? "Novak" : null, LogStr = _s => { } };
        public string Name => "VZT.Tests";
        public ushort PC_ID => 1;
        public string VersionStr => "1";
        public string Version => "1.0.1";
        public VersionMAP VersionMAP { get; } = new VersionMAP();
        public string Copyright => "";
        public bool DesignMode => false;
        public FormBase MainForm => null;
        public Icon TalmenexIcon => null;
        public Bitmap TalmenexBitmap => null;
        public void LogException(string _Msg, Exception _E) { }
        public void SafeCloseMainForm() { }
        public void SetThreadLanguage() { }

        /// <summary>
        /// A file of the checkout, found by walking up from the test's output folder.
        /// </summary>
        public static string RepoFile(string _RelPath)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, _RelPath)))
                    return Path.Combine(dir.FullName, _RelPath);
            throw new FileNotFoundException(_RelPath);
        }

        /// <summary>
        /// Runs the WinForms message loop until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> _Cond, int _TimeoutMS = 5000)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!_Cond() && sw.ElapsedMilliseconds < _TimeoutMS)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return _Cond();
        }
    }

    /// <summary>
    /// Our master on the simulated cable "T1" with one session to a unit that answers with what it
    /// received, so inputs read back what outputs wrote; Form has a handle for SafeInvoke.
    /// </summary>
    internal class EchoBus : IDisposable
    {
        private class EchoUnit : BusUnit
        {
            public EchoUnit() : base(0x42) { }

            protected override byte[] Answer(byte[] _received) => _received;
        }

        private readonly EchoUnit Unit = new EchoUnit();
        public readonly Comm_BMSP Comm = new Comm_BMSP(new[] { "ATM for VZT " }, null) { MasterRunTime = 1 };
        public readonly Session_BMSP Session;
        public readonly Form Form = new Form();

        public EchoBus()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "T1");
            lock (Bus.Units)
                Bus.Units.Add(Unit);
            Session = Comm.AddSession(EPacketType.REQ, 30, Unit.Node, 32, true);
            IntPtr h = Form.Handle;
        }

        public void Start() => Assert.True(Comm.InitMaster(30, 1, 2, 0, 38400));

        /// <summary>
        /// Waits for two exchanges, so the unit has answered the data as it is now.
        /// </summary>
        public void Exchange()
        {
            for (int i = 0; i < 2; i++)
            {
                Session.Served = false;
                Assert.True(SpinWait.SpinUntil(() => Session.Served, 5000));
            }
        }

        public void Dispose()
        {
            Comm.Dispose();
            lock (Bus.Units)
                Bus.Units.Remove(Unit);
            Form.Dispose();
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
        }
    }
}
