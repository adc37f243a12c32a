/*
 * Drives the VZTUI module end to end through MAP_Dll, using the shared Host fixture. The window is
 * read and changed only through Host.On and Host.Do, which invoke on the window's thread. Tests
 * share the fixture's open run through Host.Open, or close it or ask for a fresh one when they
 * need their own start: a missing SV3G.xml, an extra script or the first cable. The checks cover
 * identity and start-up, cable choice and a lost link, panels per unit type, outputs reaching
 * Bus.VZT, script toolbar states and errors, F1 help and exit. Files moved or written for a test
 * are restored in finally blocks, so later runs load the normal setup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ATM_Native;
using BriviNo.MAP.MAP_Module;
using CyviMex.Controls;
using CyviMex.Scripting;
using VZTUI;
using Xunit;

namespace VZT.Tests.VZTUI
{
    /// <summary>
    /// Form_VZTUI driven through MAP_Dll as the host joins them. The tests that leave the unit
    /// running share one module run; the others open their own.
    /// </summary>
    public class FormVZTUITests : IClassFixture<Host>
    {
        private readonly Host Host;

        public FormVZTUITests(Host _Host)
        {
            Host = _Host;
        }

        // The module looks for SV3G.xml and its scripts beside CyviMex.dll.
        private static readonly string CyviMexFolder = Path.GetDirectoryName(typeof(Collection).Assembly.Location);

        /// <summary>
        /// Reads a toolbar item's text on the window's thread, through Host.On.
        /// </summary>
        private string Text(string _Item) => Host.On(() => Host.Item(_Item).Text);

        private void Click(string _Item) => Host.Do(() => Host.Item(_Item).PerformClick());

        /// <summary>
        /// Which script controls are enabled: the list, Run, Stop, Pause, Pause with defaults,
        /// Step back, Step forward, Run step and Enable GUI.
        /// </summary>
        private string ScriptButtons() => Host.On(() => string.Concat(new[] { "comboTS_Scripts", "btnTS_ScriptRun", "btnTS_ScriptStop", "btnTS_ScriptPause", "btnTS_ScriptPauseDefault", "btnTS_ScriptStepBack", "btnTS_ScriptStepFwd", "btnTS_ScriptRunStep", "btnTS_ScriptEnableGUI" }.Select(_n => Host.Item(_n).Enabled ? 1 : 0)));

        /// <summary>
        /// There is one digit per control, in ScriptButtons' order. Stopped enables the list, Run,
        /// Step back, Step forward and Run step. Running enables Stop, Pause, Pause with defaults
        /// and Enable GUI. Paused enables Run, Stop, both steps, Run step and Enable GUI.
        /// </summary>
        private const string Stopped = "110001110", Running = "001110001", Paused = "011001111";

        [Fact]
        public void Start_OpensTheWindowForTheUser_UntilStopModule()
        {
            // Identity and CanModuleRun are checked with no run open.
            Host.Close();
            Assert.Equal((6u, "VZTUI", "0"), (MAP_Dll.InterfaceVersion(), MAP_Dll.ModuleName(), MAP_Dll.ModuleVersionStr()));
            // The host calls no RunModule on a PC for which CanModuleRun says 0.
            Assert.Equal((0u, 1u), (MAP_Dll.CanModuleRun(0), MAP_Dll.CanModuleRun(5)));

            // Open starts a type 4 run and waits until the state label shows the unit running.
            Host.Open();
            Assert.Equal("VZTUI - Tester", Host.On(() => Host.Form.Text));
            Assert.Equal("1.0.0.0", Text("textTS_Version"));
            // Close calls StopModule, waits for RunModule to return and gives back the module's
            // log, whose last words this checks.
            Assert.EndsWith(" RunModule VZTUI end", Host.Close());
        }

        [Fact]
        public void Start_WithoutSV3G_ReportsTheErrorAndOpensNoWindow()
        {
            Host.Close();
            string path = Path.Combine(CyviMexFolder, "SV3G.xml");
            // The file is moved back in finally, so later tests find it even when an assert fails.
            File.Move(path, path + ".away");
            try
            {
                Host.Start("4");
                (string Caption, string Buttons, Form Owner)? box = null;
                // The assignment inside the condition keeps the box that MessageBoxes.Press
                // reports, for the caption check after the wait.
                Host.WaitFor(() => (box = MessageBoxes.Press("OK")) != null);
                Assert.Equal("Error loading SV3G.xml", box.Value.Caption);
                Assert.Contains("Error loading SV3G.xml: ", Host.TakeLog());
                // RunModule returns by itself.
                Host.Close(() => { });
            }
            finally
            {
                File.Move(path + ".away", path);
            }
        }

        [Fact]
        public void CableAndLink_FirstCableRunsTheUnit_ChooseATMSwitches_ALostLinkDisablesAndStops()
        {
            // A fresh run, so the link starts on the first cable, AT000001, whatever an earlier
            // test chose.
            Host.Open(_Fresh: true);
            Assert.Equal("ATM: AT000001", Text("labelTS_ATM"));
            // The status text comes from SV3G.xml.
            Assert.Equal("5: Running", Text("labelTS_StateVZT"));
            Assert.Equal(FormBase.color_Active, Host.On(() => Host.Item("labelTS_CommBMSP").BackColor));

            ToolStripMenuItem choose = (ToolStripMenuItem)Host.Item("menuitemTS_ChooseATM");
            Host.Do(() => choose.ShowDropDown());
            // The items are read after the drop-down opens; the second one then switches the link
            // to AT000002.
            Assert.Equal("AT000001|AT000002", Host.On(() => string.Join("|", choose.DropDownItems.Cast<ToolStripItem>().Select(_i => _i.Text))));
            Host.Do(() => { choose.DropDownItems[1].PerformClick(); choose.HideDropDown(); });
            Host.WaitFor(() => Text("labelTS_ATM") == "ATM: AT000002");

            Click("btnTS_ScriptRun");
            Host.WaitFor(() => Host.On(() => Host.Form.IsScriptRunning));
            // With the unit not answering, the link shows the error color, the running script
            // stops, the four panels are disabled and the state text is empty.
            Bus.VZT.Answering = false;
            try
            {
                Host.WaitFor(() => Host.On(() => Host.Item("labelTS_CommBMSP").BackColor == FormBase.color_Error && !Host.Form.IsScriptRunning));
                Assert.Equal(new[] { false, false, false, false }, Host.On(() => new[] { "toolbar", "GroupSpeed", "GroupInfrastructure", "groupLoops" }.Select(_c => Host.Form.Controls.Find(_c, true)[0].Enabled).ToArray()));
                Assert.Equal("", Text("labelTS_StateVZT"));
            }
            finally
            {
                // Restored in finally, so a failed assert does not leave a silent unit for later
                // tests.
                Bus.VZT.Answering = true;
            }
            // Once answers return, the link must recover on its own and enable the toolbar again.
            Host.WaitFor(() => Host.On(() => Host.Item("labelTS_CommBMSP").BackColor == FormBase.color_Active && Host.Form.Controls["toolbar"].Enabled));
        }

        [Theory]
        [InlineData("3", "VZT3", false)]
        [InlineData("4", "VZT4", true)]
        public void Type_BindsThePanels_LoadsTheScripts_SetsTheSafeState(string _Type, string _Description, bool _Loops)
        {
            // A fresh run for each type, so the panels are bound for that type from the start.
            Host.Open(_Type, true);
            Assert.Equal(_Description, Text("labelTS_CommBMSP"));
            Assert.Equal(_Loops, Host.On(() => Host.Find<GroupBox>("groupLoops").Visible));
            // The loop variables exist only with the loop panel: AO_Prud1 is listed for type 4 and
            // absent for type 3.
            Assert.Equal(_Loops, Host.On(() => Host.Form.LVariableList.Any(_v => _v.Name == "AO_Prud1")));
            Assert.Equal("# D1", Host.On(() => ((ToolStripComboBox)Host.Item("comboTS_Scripts")).Text));
            // Binding chose direction A; the safe state, set last, chose B again.
            Assert.Equal(0, Host.Var("BO_Smer"));
            Assert.True(Host.On(() => Host.Find<RadioButton>("rbtnDir_B").Checked));
        }

        [Fact]
        public void Panels_DriveTheUnitsOutputs()
        {
            Host.Open();
            // With the speed output and the IRC load on, the unit reports voltage on both IRC
            // channels once it gets a speed above 0.
            Host.Do(() =>
            {
                Host.Find<CheckBox>("chkSpeedRamp").Checked = false;
                Host.Find<CheckBox>("chkBO_Speed").Checked = true;
                Host.Find<CheckBox>("chkBO_IRCLoad").Checked = true;
                Host.Find<Button>("btnSpeed_03").PerformClick();
            });
            Host.WaitFor(() => Host.On(() => Host.Find<BMSP_LabelBinIn>("txtBI_IRC_AB").BackColor == Color.Lime && Host.Find<BMSP_LabelBinIn>("txtBI_IRC_CD").BackColor == Color.Lime));
            Assert.Equal(10, Host.Var("AO_Rychlost"));

            // The chosen infrastructure reaches the unit and shows in the toolbar.
            Host.Do(() => Host.Find<RadioButton>("rbtnLS").PerformClick());
            Host.WaitFor(() => Bus.VZT.LS && !Bus.VZT.EVM);
            // Available is checked rather than Visible, since Available does not depend on the
            // toolbar itself being displayed.
            Assert.Equal((true, false, true), Host.On(() => (Host.Item("labelTS_LS").Available, Host.Item("labelTS_EVM").Available, Host.Item("separator_LS_EVM").Available)));
            Host.Do(() => Host.Find<RadioButton>("rbtnEVM").PerformClick());
            Host.WaitFor(() => !Bus.VZT.LS && Bus.VZT.EVM);
            Assert.Equal((false, true, "EVM"), Host.On(() => (Host.Item("labelTS_LS").Available, Host.Item("labelTS_EVM").Available, Host.Item("labelTS_EVM").Text)));

            // Loop 1 on at 12 mA: raw 120 in the 4-20 mA range; loop 2 stays as it was.
            Host.Do(() =>
            {
                Host.Find<CheckBox>("chkOn", "RampOutput1").Checked = true;
                Host.Find<NumericUpDown>("numupdownValue", "RampOutput1").Value = 12;
            });
            Host.WaitFor(() => Host.Var("AO_Prud1") == 120);
            // Loop 2 keeps its values: it stays off, with AO_Prud2 at 40.
            Assert.Equal((1, 0, 40), (Host.Var("BO_Prud1"), Host.Var("BO_Prud2"), Host.Var("AO_Prud2")));
        }

        [Fact]
        public void Scripts_RunPauseStepAndStopFromTheToolbar()
        {
            Host.Open();
            // Choosing the first script enables the Stopped set of controls.
            Host.Do(() => ((ToolStripComboBox)Host.Item("comboTS_Scripts")).SelectedIndex = 0);
            Assert.Equal(Stopped, ScriptButtons());

            Click("btnTS_ScriptRun");
            // One wait covers three conditions: the button states, the progress text of step 1 and
            // the speed that step sets.
            Host.WaitFor(() => ScriptButtons() == Running && Text("labelTS_ScriptProgress") == "1/3: Direction A, 40 km/h" && Host.Var("AO_Rychlost") == 40);
            Assert.NotEqual("", Text("labelTS_ScriptTimeLeft"));
            // The script locks the panel's controls; Enable GUI frees them.
            NumericUpDown speed = Host.On(() => Host.Find<NumericUpDown>("numupdownSpeed"));
            // The control is fetched once, but its Enabled is still read through Host.On, on the
            // window's thread.
            Assert.False(Host.On(() => speed.Enabled));
            Click("btnTS_ScriptEnableGUI");
            Assert.True(Host.On(() => speed.Enabled));
            // A second click locks the controls again.
            Click("btnTS_ScriptEnableGUI");
            Assert.False(Host.On(() => speed.Enabled));

            // Pause with defaults puts the speed back to its default, 0, once the step's wait
            // has ended.
            Click("btnTS_ScriptPauseDefault");
            Host.WaitFor(() => ScriptButtons() == Paused && Host.Var("AO_Rychlost") == 0);
            Click("btnTS_ScriptStop");
            // Stop clears both the progress text and the time-left text.
            Host.WaitFor(() => ScriptButtons() == Stopped && Text("labelTS_ScriptProgress") == "" && Text("labelTS_ScriptTimeLeft") == "");

            // Run step runs the first step and pauses at the second.
            Click("btnTS_ScriptRunStep");
            Host.WaitFor(() => Text("labelTS_ScriptProgress") == "2/3: Direction B, 20 km/h" && ScriptButtons() == Paused);
            // The first step's speed stays set while the script is paused at the second step.
            Assert.Equal(40, Host.Var("AO_Rychlost"));
            Click("btnTS_ScriptStepFwd");
            Host.WaitFor(() => Text("labelTS_ScriptProgress") == "3/3: Stop");
            Click("btnTS_ScriptStepBack");
            Host.WaitFor(() => Text("labelTS_ScriptProgress") == "2/3: Direction B, 20 km/h");
            // Pause (from running) and Run (resuming) switch the buttons.
            Click("btnTS_ScriptRun");
            // Resuming runs step 2, which sets the speed to 20.
            Host.WaitFor(() => ScriptButtons() == Running && Host.Var("AO_Rychlost") == 20);
            Click("btnTS_ScriptPause");
            Host.WaitFor(() => ScriptButtons() == Paused);

            Click("btnTS_ScriptStop");
            Host.WaitFor(() => ScriptButtons() == Stopped && Text("labelTS_ScriptProgress") == "" && Text("labelTS_ScriptTimeLeft") == "");
        }

        [Fact]
        public void Scripts_AnErrorIsShown_AndCancelEndsTheScript()
        {
            // The extra script only has to exist while the run opens. It is deleted in finally
            // before it is chosen at index 1, so the list is read when the run opens. Its content
            // makes the run fail with a script execution error.
            string path = Path.Combine(CyviMexFolder, "scripts", "VZTUI", "Error.VZTUIscript");
            File.WriteAllText(path, "k \"Too fast\" 100\n= AO_Rychlost 999\n");
            try
            {
                Host.Open(_Fresh: true);
            }
            finally
            {
                File.Delete(path);
            }
            Host.Do(() => ((ToolStripComboBox)Host.Item("comboTS_Scripts")).SelectedIndex = 1);
            Click("btnTS_ScriptRun");
            (string Caption, string Buttons, Form Owner)? box = null;
            Host.WaitFor(() => (box = MessageBoxes.Press("Cancel")) != null);
            // The box offers Retry and Cancel and is owned by the module's form; pressing Cancel
            // then ends the script.
            Assert.Equal(("Script execution error", "Retry|Cancel", (Form)Host.Form), box.Value);
            Host.WaitFor(() => ScriptButtons() == Stopped);
        }

        [Fact]
        public void Help_F1AsksTheHostForTheModulesDocument()
        {
            Host.Open();
            // Locked because RunAcrobat adds to this list from the module's side.
            lock (Host.Documents)
                Host.Documents.Clear();
            // The window itself takes the keys: Mono's HelpRequested does not pass from a control
            // to its parent, as Windows does.
            Host.Do(() => Host.Form.Focus());
            // The key goes to the form's X window through the X server, as a user's key press
            // would.
            X11.Key(Host.On(() => Host.Form.Handle), X11.XK_F1);
            Host.WaitFor(() => Host.Documents.Count > 0);
            Assert.Equal(new[] { "VZTUI" }, Host.Documents);
        }

        [Fact]
        public void Exit_SendsTheShutDownValueUntilServed_ThenClosesTheLink()
        {
            Host.Open();
            // Started inside the stop action, so only the exit and the closing of the cables are
            // timed.
            Stopwatch sw = new Stopwatch();
            Host.Close(() =>
            {
                sw.Start();
                Click("menuitemTS_Exit");
                // Done when the cable list can be read and no cable is open any more.
                Host.WaitFor(() => { ATM_Lib.ATM._InfoList cables = new ATM_Lib.ATM._InfoList(); return cables.Get() && !cables.Any(_c => _c.IsOpened); });
                sw.Stop();
            });
            // Served at once: the wait for it, up to a second, ends early.
            Assert.InRange(sw.ElapsedMilliseconds, 0, 900);
        }

        /// <summary>
        /// A key pressed on a window as the X server hands it on: Mono's WinForms reads its keys
        /// from X.
        /// </summary>
        private static class X11
        {
            /// <summary>
            /// The X keysym of F1; it is turned into a keycode when the key is sent.
            /// </summary>
            public const int XK_F1 = 0xFFBE;

            /// <summary>
            /// Sequential layout makes the fields line up with the C XKeyEvent. In a 64-bit process
            /// each IntPtr spans a C long or pointer, so the struct takes 96 bytes and the 12 pad
            /// pointers make up the other 96.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private struct XKeyEvent
            {
                public int type;
                public IntPtr serial;
                public int send_event;
                public IntPtr display, window, root, subwindow, time;
                public int x, y, x_root, y_root;
                public uint state, keycode;
                public int same_screen;
                // The rest of the 192-byte XEvent.
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
                public IntPtr[] pad;
            }

            [DllImport("libX11")]
            private static extern IntPtr XOpenDisplay(IntPtr _Name);

            [DllImport("libX11")]
            private static extern byte XKeysymToKeycode(IntPtr _Display, IntPtr _Keysym);

            [DllImport("libX11")]
            private static extern int XSendEvent(IntPtr _Display, IntPtr _Window, bool _Propagate, IntPtr _Mask, ref XKeyEvent _Event);

            [DllImport("libX11")]
            private static extern int XCloseDisplay(IntPtr _Display);

            public static void Key(IntPtr _Window, int _Keysym)
            {
                // Opens its own connection to the default display and closes it again after both
                // events.
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                // The keycode is looked up on this display, and pad is allocated so that
                // marshaling finds all 12 entries.
                XKeyEvent e = new XKeyEvent { display = display, window = _Window, keycode = XKeysymToKeycode(display, (IntPtr)_Keysym), same_screen = 1, pad = new IntPtr[12] };
                // KeyPress, then KeyRelease; the mask holds both.
                foreach (int type in new[] { 2, 3 })
                {
                    e.type = type;
                    // Propagation is on, so if the window selects neither key mask, the X server
                    // passes the event on to its ancestors.
                    XSendEvent(display, _Window, true, (IntPtr)3, ref e);
                }
                XCloseDisplay(display);
            }
        }
    }
}
