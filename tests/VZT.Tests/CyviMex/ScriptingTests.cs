/*
 * Runs the script collection of CyviMex.Scripting against real WinForms controls. Each test writes
 * script files into its own temporary folder and loads them through Init with one read-only
 * variable and three writable ones. It then starts, steps, pauses or stops a script. Every event
 * the collection raises is turned into a string and queued. The tests check that queue, the
 * controls, and Fnc, the field the "fnc" variable reads and writes, polling
 * TestModuleContext.PumpUntil for results that arrive while the script runs. Dispose closes the
 * form and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BriviNo.Controls;
using CyviMex.Scripting;
using Xunit;

namespace VZT.Tests.CyviMex
{
    public class ScriptingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a fresh test object for each test, so each test gets a folder of its own,
        /// and Dispose removes it with its contents.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "VZTscripts_" + Guid.NewGuid().ToString("N"));
        private readonly Form Owner = new Form();
        private readonly CheckBox Chk = new CheckBox();
        private readonly NumericUpDownExt Num = new NumericUpDownExt { Maximum = 1000 };
        private readonly Collection Scripts = new Collection();
        /// <summary>
        /// The handlers write these while the test thread reads them during a run, hence the
        /// concurrent queue and the volatile fields.
        /// </summary>
        private readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        private volatile int Fnc;
        private volatile bool Ended;

        public ScriptingTests()
        {
            Directory.CreateDirectory(Dir);
            Owner.Controls.Add(Chk);
            Owner.Controls.Add(Num);
            // SafeInvoke skips controls without a handle.
            IntPtr h = Chk.Handle;
            h = Num.Handle;
            Scripts.ScriptUpdateProgress += (_s, _p) => Events.Enqueue("progress " + _p);
            // Records whether each control is enabled when a step starts, which is how the tests
            // see a script lock its controls.
            Scripts.ScriptStepStart += (_s, _i) => Events.Enqueue($"start {_i} chk {Chk.Enabled} num {Num.Enabled}");
            Scripts.ScriptStepEnd += (_s, _i) => Events.Enqueue("end " + _i);
            Scripts.ScriptPause += (_s, _p) => Events.Enqueue("pause " + _p);
            Scripts.ScriptUpdateTime += (_s, _t) => Events.Enqueue("time " + _t);
            Scripts.ScriptEnd += (_s, _e) => Ended = true;
        }

        public void Dispose()
        {
            Owner.Dispose();
            Directory.Delete(Dir, true);
        }

        private string Write(string _Name, string _Text, string _Hash = null)
        {
            byte[] body = Encoding.ASCII.GetBytes(_Text);
            if (_Hash == "")
                using (var sha1 = SHA1.Create())
                    _Hash = BitConverter.ToString(sha1.ComputeHash(body)).Replace("-", "");
            string path = Path.Combine(Dir, _Name + ".VZTUIscript");
            File.WriteAllBytes(path, (_Hash == null ? new byte[0] : Encoding.ASCII.GetBytes("Hash=" + _Hash + "\r\n")).Concat(body).ToArray());
            return path;
        }

        private void Init()
        {
            // Registers "ten" as a read-only value of 10 and chk, num and fnc as writable. The
            // default of 5 given to fnc is what Pause(true) and Stop(true) restore in the stepping
            // test.
            Scripts.Init(Dir, "*.VZTUIscript", Owner, new TestModuleContext(),
                new IRVariable[] { new RVariableFncInt("ten", () => 10) },
                new ILVariable[] {
                    new LVariable_CheckBox("chk", Chk, 0),
                    new LVariable_NumUpDown("num", Num, null),
                    new LVariableFnc("fnc", _v => Fnc = _v, () => Fnc, 5),
                });
        }

        /// <summary>
        /// Asserts the exact count of an event, not at least that many, so WaitFor("pause True", 2)
        /// needs the second pause. A failure reads like "2 x pause True".
        /// </summary>
        private void WaitFor(string _Event, int _Count = 1)
            => Assert.True(TestModuleContext.PumpUntil(() => Events.Count(_e => _e == _Event) == _Count), _Count + " x " + _Event);

        [Fact]
        public void InitLoadsFolderAndRunsScript()
        {
            // b only ends, while z carries the hash of its own body.
            Write("b", "x\n");
            Write("a", "= fnc 0\nk \"Count\" 100\n:loop\na fnc fnc + 1\na _bool0 fnc < 3\ni _bool0\ng loop\n"
                + "e chk 1\nw 20\nk \"Done\" 200\na num fnc + ten\nx\n= num 99\n");
            Write("z", "w 0\n", "");
            Init();

            // z, the file written with a hash, is listed with a "# " prefix ahead of a and b, so
            // Scripts[1] is a.
            Assert.Equal(new[] { "# z", "a", "b" }, Scripts.Select(_s => _s.ToString()));
            Assert.True(Scripts[1].Start());
            Assert.True(TestModuleContext.PumpUntil(() => Ended));

            // The loop adds 1 to fnc while fnc < 3 holds, so fnc ends at 3 and num gets 3 + 10 =
            // 13. x ends the script, so the final "= num 99" never runs.
            Assert.Equal(13, (int)Num.Value);
            // Step 1 starts with both controls locked. "e chk 1" enables chk, so step 2 starts
            // with it enabled while num stays locked. The last, empty progress comes when the run
            // ends.
            Assert.Equal(new[] { "progress 0/2: ", "progress 1/2: Count", "start 1 chk False num False",
                "progress 2/2: Done", "end 1", "start 2 chk True num False", "end 2", "progress " },
                Events.Where(_e => !_e.StartsWith("time")));
            // Time events depend on timing, so the others are filtered out above and only the
            // first is checked, against a pattern.
            Assert.Matches(@"^time 00\D3$", Events.First(_e => _e.StartsWith("time")));
            // The end of the run unlocks both controls again.
            Assert.True(Num.Enabled && Chk.Enabled);
        }

        [Theory]
        [InlineData("= fnc 1\n\nq 5\n", null, "line 3: invalid instruction type 'q'")]
        [InlineData("= fnc 1\nk \"A\" 10\n:l\nk \"B\" 10\ng l\n", null, "line 5: goto out of step")]
        [InlineData("k \"A\" ten\n", null, "line 1: wrong step syntax. can't parse constant")]
        [InlineData("w 0\n= nope 1\n", "", "line 3: cannot parse LValue nope")]
        [InlineData("w 0\n", "00", "line 1: invalid hash")]
        [InlineData("k \"A\" 0\ng nowhere\n", null, "line 2: undefined label nowhere")]
        public void FaultyLineIsReportedWithItsNumber(string _Text, string _Hash, string _Message)
        {
            // Init comes first, so the script is parsed against the registered variables such as
            // fnc and ten.
            Init();
            string path = Write("bad", _Text, _Hash);

            var ex = Assert.Throws<Collection.Script.ExceptionLoadFailed>(() => new Collection.Script(path, Scripts));

            Assert.StartsWith(_Message, ex.Message);
        }

        [Fact]
        public void PauseRunStepStepFwdStepBackAndStop()
        {
            // Step A adds 1 and step B adds 10, while step C loops adding 100 every 50 ms; fnc
            // starts at 0.
            Write("s", "= fnc 0\nk \"A\" 0\na fnc fnc + 1\nk \"B\" 0\na fnc fnc + 10\nk \"C\" 0\n:l\na fnc fnc + 100\nw 50\ng l\n");
            Init();
            Collection.Script s = Scripts.Single();

            // RunStep starts an idle script and pauses on the first step marker.
            s.RunStep();
            WaitFor("progress 1/3: A");
            WaitFor("pause True");
            Assert.Equal(0, Fnc);
            // RunStep while paused runs one whole step.
            s.RunStep();
            WaitFor("pause True", 2);
            Assert.Equal(1, Fnc);
            // Forward skips step B, back returns from the marker of C to the previous step.
            s.StepFwd();
            WaitFor("progress 3/3: C");
            s.StepBack();
            WaitFor("progress 2/3: B", 2);
            // Pause with defaults sets every variable to its default.
            s.Pause(true);
            Assert.True(TestModuleContext.PumpUntil(() => Fnc == 5));
            s.Start();
            // Resumed after the defaults, the run repeats B, taking fnc from 5 to 15, and then
            // loops C: 115, 215 and so on. A remainder of 15 shows that B ran once and A did not
            // run again.
            Assert.True(TestModuleContext.PumpUntil(() => Fnc >= 215));
            Assert.Equal(15, Fnc % 100);
            s.Pause(false);
            // The first wait lets the pause take hold; fnc must then stay still through the second
            // wait.
            TestModuleContext.PumpUntil(() => false, 300);
            int paused = Fnc;
            TestModuleContext.PumpUntil(() => false, 400);
            Assert.Equal(paused, Fnc);
            // Stop with defaults ends the run without a step end for the cancelled step.
            s.Stop(true);
            Assert.True(TestModuleContext.PumpUntil(() => Ended));
            // Stop(true) also restores the default of 5 to fnc.
            Assert.Equal(5, Fnc);
            Assert.DoesNotContain("end 3", Events);
        }

        [Fact]
        public void RequestsLeftByOneRunDoNotActOnTheNext()
        {
            // A waits 400 ms, long enough to stop the run inside step 1; B sets fnc to 1 in a
            // loop.
            Write("s", "k \"A\" 0\nw 400\nk \"B\" 0\n:l\n= fnc 1\nw 20\ng l\n");
            Init();
            Collection.Script s = Scripts.Single();

            // Run-step stopped before its next marker: a later Start runs past that marker.
            s.RunStep();
            Assert.True(TestModuleContext.PumpUntil(() => Events.Any(_e => _e.StartsWith("start 1"))));
            s.Stop();
            // Ended is cleared by hand so that the next wait on it waits for the new run.
            Ended = false;
            s.Start();
            Assert.True(TestModuleContext.PumpUntil(() => Fnc == 1));
            // Forward past the last step ends the run; the next run's pause only pauses.
            s.StepFwd();
            s.Pause(false);
            Assert.True(TestModuleContext.PumpUntil(() => Ended));
            Ended = false;
            s.Start();
            WaitFor("progress 2/2: B", 2);
            s.Pause(false);
            // The earlier forward request must not carry over, so this Pause(false) has to pause
            // the run and not end it within 600 ms.
            Assert.False(TestModuleContext.PumpUntil(() => Ended, 600));
            s.Stop();
        }

        [Fact]
        public void LVariableKindsReadAndWriteTheirControls()
        {
            var cmb = new ComboBox();
            cmb.Items.AddRange(new object[] { "a", "b", "c" });
            Owner.Controls.Add(cmb);
            IntPtr h = cmb.Handle;
            var vCmb = new LVariable_ComboBox("cmb", cmb, null);
            // With a scale of 0.1, a script value of 25 shows as 2.5 on the control and reads back
            // as 25.
            var vNum = new LVariable_NumUpDown("num", Num, null, 0.1m);
            // Default 1, with Num as a second control that is locked along with the checkbox.
            var vChk = new LVariable_CheckBox("chk", Chk, 1, Num);

            // SetValue clamps an index to the items: 7 selects the last one, 2, and -3 selects the
            // first one, 0.
            vCmb.SetValue(7);
            Assert.Equal(2, vCmb.GetValue());
            vCmb.SetValue(-3);
            Assert.Equal(0, cmb.SelectedIndex);
            vNum.SetValue(25);
            Assert.Equal(2.5m, Num.Value);
            Assert.Equal(25, vNum.GetValue());
            // A script start applies the default and locks the controls; its end restores both.
            vChk.ScriptStart();
            Assert.Equal(1, vChk.GetValue());
            Assert.False(Chk.Enabled || Num.Enabled);
            vChk.ScriptEnd();
            Assert.False(Chk.Checked);
            Assert.True(Chk.Enabled && Num.Enabled);
            // A variable without a control fails on write, with its name in the message.
            var ex = Assert.Throws<InvalidOperationException>(() => new LVariable<byte>("AO_IRC", null, null, null).SetValue(1));
            Assert.Contains("AO_IRC", ex.Message);
        }
    }
}
