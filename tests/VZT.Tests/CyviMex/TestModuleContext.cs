using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BriviNo.MAP;
using BriviNo.MAP.MAP_Module;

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
}
