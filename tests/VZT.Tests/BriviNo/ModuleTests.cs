/*
 * Checks ModuleContext against the test assembly's own module attributes, the exception text
 * logged through InterfaceMAP, the thread language switch, the Logger's file naming and cleanup,
 * and MAP_ModuleExe's handling of bad command lines. All tests share one context from TestModule,
 * built once by a static initialiser. Logged text collects in a StringBuilder and is taken out
 * with TakeLog, which also clears it. MAP_ModuleExe output is caught at file descriptor 1 through
 * libc calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BriviNo.MAP.MAP_Module;
using Xunit;
using static BriviNo.MAP.Languages;

namespace VZT.Tests.BriviNo
{
    /// <summary>
    /// The test assembly as a module (attributes in Properties/AssemblyInfo.cs), initialised as the
    /// host would. ModuleContext keeps one context per assembly, so all tests share this one.
    /// </summary>
    internal static class TestModule
    {
        /// <summary>
        /// Appends and reads both lock it, so LogStr can be called on any thread while a test reads
        /// the log.
        /// </summary>
        public static readonly StringBuilder Log = new StringBuilder();
        public static readonly ModuleContext Context = Init();

        static ModuleContext Init()
        {
            var context = new ModuleContext(typeof(TestModule).Assembly);
            // PC_ID 7 and rights 3 are what the first test expects back; GetName answers "user"
            // for every ID.
            context.InitModule(new InterfaceMAP { GetName = _id => "user", LogStr = _s => { lock (Log) Log.Append(_s); } }, 7, 3);
            return context;
        }

        public static string TakeLog()
        {
            // Reading and clearing under one lock means no text appended in between is lost.
            lock (Log) { var s = Log.ToString(); Log.Clear(); return s; }
        }
    }

    public class ModuleTests
    {
        [Fact]
        public void ModuleContext_ReadsAttributes_LogsThroughInterfaceMAP_SwitchesThreadLanguage()
        {
            var context = TestModule.Context;
            Assert.Same(context, ModuleContext.GetIModuleContext());
            Assert.Equal(("VZT.Tests", "Copyright VZT.Tests", "7", "2.5.7#"), (context.Name, context.Copyright, context.VersionStr, context.Version));
            Assert.Equal((2u, 5u, 7u, 1u), (context.VersionMAP.Major, context.VersionMAP.Minor, context.VersionMAP.Revision, context.VersionMAP.Modified));
            Assert.Equal(((ushort)7, 3u, ELangID.EN), (context.PC_ID, context.Rights, context.LangID));
            Assert.NotNull(context.TalmenexIcon);
            Assert.NotNull(context.TalmenexBitmap);

            // Empties the log so only this exception's text is checked.
            TestModule.TakeLog();
            context.LogException(null, new InvalidOperationException("outer", new ArgumentException("inner")));
            var log = TestModule.TakeLog();
            // The entry starts on a new line with the module name, then the outer exception; the
            // inner one follows as an InnerException line.
            Assert.StartsWith(Environment.NewLine + "VZT.Tests: Exception.\n # System.InvalidOperationException: outer", log);
            Assert.Contains("InnerException System.ArgumentException: inner", log);

            // The culture and the shared context's language are restored in finally, because the
            // thread and the context outlive this test.
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                context.Languages.ID = ELangID.DE;
                context.SetThreadLanguage();
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                // A language the module does not support falls back to its default.
                context.Languages.ID = ELangID.RU;
                context.SetThreadLanguage();
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                context.Languages.ID = ELangID.EN;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void Logger_WritesTimestampedLines_AndCleansUpOldFiles()
        {
            var context = TestModule.Context;
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "MAP_VZT.Tests");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // 202 older files beside the new one: the 200 newest names stay, and of the rest only
            // those older than 90 days go.
            Func<int, string> old = _i => Path.Combine(dir, $"MAP_VZT.Tests_ID0007_19000101_{_i:D6}.log");
            // Trace: the names sort by their six-digit counter and the new file carries today's
            // date, so the 200 newest names are the new file plus old(3) to old(201). Of old(0) to
            // old(2), only old(1) is just 10 days old; the other two are 100 days old and get
            // deleted.
            for (int i = 0; i < 202; i++)
            {
                File.WriteAllText(old(i), "");
                File.SetLastWriteTime(old(i), DateTime.Now.AddDays(i == 1 ? -10 : -100));
            }

            using (var logger = new Logger(context))
            {
                // The true flag puts the millisecond timestamp before "first", while the false
                // call writes "a,b" bare; the empty first line shows the file starts with a line
                // break.
                logger.StartLine(true, "first");
                logger.StartLineJoin(false, "a", "b");
                logger.Close();
            }

            var file = Directory.GetFiles(dir).Single(_f => !_f.Contains("_19000101_"));
            Assert.Matches(@"^MAP_VZT\.Tests_ID0007_\d{8}_\d{6}\.log$", Path.GetFileName(file));
            var lines = File.ReadAllLines(file);
            Assert.Equal("", lines[0]);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3},first$", lines[1]);
            Assert.Equal("a,b", lines[2]);

            // Deletion can finish after the logger closes, so this polls for up to 100 × 20 ms = 2
            // s until old(0) is gone.
            for (int i = 0; i < 100 && File.Exists(old(0)); i++)
                Thread.Sleep(20);
            Assert.False(File.Exists(old(0)));
            Assert.False(File.Exists(old(2)));
            Assert.True(File.Exists(old(1)));
            Assert.True(File.Exists(old(3)));
            Directory.Delete(dir, true);
        }

        [DllImport("libc")] static extern int dup(int _Fd);
        [DllImport("libc")] static extern int dup2(int _Fd, int _Fd2);
        [DllImport("libc")] static extern int close(int _Fd);

        /// <summary>
        /// MAP_ModuleExe switches the console to UTF-16, which makes Mono build a new Console.Out,
        /// so its output is taken from file descriptor 1 itself.
        /// </summary>
        static string CaptureStdout(Action _Action)
        {
            var path = Path.GetTempFileName();
            var encoding = Console.OutputEncoding;
            // Keeps a copy of stdout so that fd 1 can be restored after being pointed at the temp
            // file.
            int saved = dup(1);
            using (var file = new FileStream(path, FileMode.Create))
            {
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                try { _Action(); Console.Out.Flush(); }
                finally { dup2(saved, 1); close(saved); Console.OutputEncoding = encoding; }
            }
            // The output is decoded as UTF-16 little-endian, and its byte-order mark is stripped.
            var text = Encoding.Unicode.GetString(File.ReadAllBytes(path)).TrimStart('\uFEFF');
            File.Delete(path);
            return text;
        }

        [Theory]
        [InlineData("", "7")]
        [InlineData("1|2|3", "\narguments missing. only 3")]
        [InlineData("abc|3|7|1|user", "\nno parse time")]
        public void MAP_ModuleExe_WritesVersionOrRefusesMalformedArguments(string _Args, string _Output)
        {
            // Rights, PC_ID, language and user are checked only behind the launch-time token, which
            // no test makes.
            var exe = new MAP_ModuleExe();
            bool result = true;
            // An empty case gives no arguments at all, rather than the single empty argument Split
            // would produce.
            var output = CaptureStdout(() => result = exe.Main(_Args.Length == 0 ? new string[0] : _Args.Split('|'), TestModule.Context, null));
            Assert.False(result);
            Assert.StartsWith(_Output, output.Replace(Environment.NewLine, "\n"));
            // The refused runs leave PC_ID and Rights at 255 and 0.
            Assert.Equal(((ushort)255, 0u), (exe.PC_ID, exe.Rights));
        }
    }
}
