/*
 * Checks the GroupSpeed panel against a Link to the simulated unit. Attach binds the panel, and
 * Find locates its child controls by name. The tests click and set those controls as a user would,
 * then wait through Link.WaitFor for the outputs the panel writes and the input colours it shows.
 * One test covers a type 4 unit, one a type 3 unit, and a theory covers how the IRC box goes
 * through the gear ratio.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviNo.MAP.MAP_Module;
using CyviMex.Controls;
using VZT_Lib.VZT;
using Xunit;

namespace VZT.Tests.VZT
{
    public class GroupSpeedTests
    {
        /// <summary>
        /// The speed panel bound as Form_VZTUI binds it once the type is known, with the wheel
        /// entered by hand and the gear ratio shown.
        /// </summary>
        private static GroupSpeed Attach(Link _Link, out CommVZT.ValuesBMSP _Values)
        {
            // The panel is bound only after identification, once the unit type is known.
            Link.WaitFor(() => _Link.CommVZT.IsIdentified);
            GroupSpeed panel = new GroupSpeed { AutoWheel = false, GearRatio = true };
            _Link.Form.Controls.Add(panel);
            panel.Init(_Link.CommVZT, _Link, null);
            _Values = _Link.CommVZT.CreateValuesBMSP();
            panel.AttachValues(_Values);
            _Link.CommVZT.CreateScriptValues(_Link);
            // Values start from their safe state before the link gets them.
            _Values.SetSafeState();
            _Link.Values = _Values;
            return panel;
        }

        private static T Find<T>(Control _Panel, string _Name) where T : Control
        {
            // Searches all nested controls; Single fails the test when a name is missing or found
            // twice.
            return (T)_Panel.Controls.Find(_Name, true).Single();
        }

        [Fact]
        public void SpeedPanel_Vzt4_DrivesTheOutputs_AndShowsTheUnitsIrcInputs()
        {
            using (Link link = new Link(4))
            {
                GroupSpeed panel = Attach(link, out CommVZT.ValuesBMSP values);
                CheckBox speedOn = Find<CheckBox>(panel, "chkBO_Speed");
                Assert.False(speedOn.Checked);
                speedOn.Checked = true;
                Assert.True(values.BO_Speed.Value);

                // A preset button ramps the speed at 10 (km/h)/s: 1 km/h each 100 ms tick.
                List<byte> speeds = new List<byte>();
                // Records each speed written, to check that the ramp passes through every value.
                values.U08O_Speed.ValueChanged += (s, e) => speeds.Add(values.U08O_Speed.Value);
                Find<NumericUpDown>(panel, "numupdownSpeedRamp").Value = 10;
                Find<Button>(panel, "btnSpeed_03").PerformClick();
                Link.WaitFor(() => values.U08O_Speed.Value == 10);
                Assert.Equal(Enumerable.Range(1, 10).Select(x => (byte)x), speeds);

                // Without the ramp the speed box takes effect on the next tick.
                Find<CheckBox>(panel, "chkSpeedRamp").Checked = false;
                Find<NumericUpDown>(panel, "numupdownSpeed").Value = 120;
                Link.WaitFor(() => values.U08O_Speed.Value == 120);
                // Without the ramp, 120 is written in one step, which adds a single entry.
                Assert.Equal(11, speeds.Count);

                Find<RadioButton>(panel, "rbtnDir_A").Checked = true;
                Assert.True(values.BO_flgDirection.Value);
                Find<RadioButton>(panel, "rbtnDir_B").Checked = true;
                Assert.False(values.BO_flgDirection.Value);

                Find<NumericUpDown>(panel, "numupdownDiameter").Value = 800;
                Assert.Equal(800, values.U16O_Diameter.Value);

                // The unit reports IRC voltage while the IRC load and the speed output run.
                BMSP_LabelBinIn ab = Find<BMSP_LabelBinIn>(panel, "txtBI_IRC_AB");
                BMSP_LabelBinIn cd = Find<BMSP_LabelBinIn>(panel, "txtBI_IRC_CD");
                // Before the IRC load is on, both IRC inputs show the error colour.
                Link.WaitFor(() => ab.BackColor == FormBase.color_Error && cd.BackColor == FormBase.color_Error);
                Find<CheckBox>(panel, "chkBO_IRCLoad").Checked = true;
                Link.WaitFor(() => ab.BackColor == Color.Lime && cd.BackColor == Color.Lime);
                Assert.True(values.BI_indIRC_VoltAB.Active && values.BI_indIRC_VoltCD.Active);
                speedOn.Checked = false;
                // Turning the speed output off takes the IRC voltage away again.
                Link.WaitFor(() => ab.BackColor == FormBase.color_Error && cd.BackColor == FormBase.color_Error);
            }
        }

        [Fact]
        public void SpeedPanel_Vzt3_SpeedOutputIsOnWhileCheckedAndAboveZero()
        {
            using (Link link = new Link(3))
            {
                GroupSpeed panel = Attach(link, out CommVZT.ValuesBMSP values);
                Assert.False(values.BO_Speed.Value);
                Find<CheckBox>(panel, "chkSpeedRamp").Checked = false;
                Find<NumericUpDown>(panel, "numupdownSpeed").Value = 40;
                Link.WaitFor(() => values.U08O_Speed.Value == 40);
                // On a type 3 unit, BO_Speed depends on both the checkbox and the speed.
                Assert.True(values.BO_Speed.Value);

                Find<CheckBox>(panel, "chkBO_Speed").Checked = false;
                Assert.False(values.BO_Speed.Value);
                Find<CheckBox>(panel, "chkBO_Speed").Checked = true;
                Assert.True(values.BO_Speed.Value);

                Find<NumericUpDown>(panel, "numupdownSpeed").Value = 0;
                Link.WaitFor(() => values.U08O_Speed.Value == 0);
                // A speed of 0 turns BO_Speed off even though the box stays checked.
                Assert.False(values.BO_Speed.Value);
            }
        }

        [Theory]
        [InlineData(1, 2, 50, 100, 2)]    // display 100 sends 100 * 1 / 2
        [InlineData(3, 1, 150, 50, 1)]    // 300 is clamped to 150, the display becomes 50
        [InlineData(1, 999, 100, 100, 1)] // no display fits: the ratio falls back to 1/1
        [InlineData(1, 4, 38, 150, 4, 150)] // 150 sends 37.5 rounded to 38, which reads back 152
        public void IrcBox_WritesThroughTheGearRatio_AndClamps(int _X, int _Y, byte _Irc, int _Display, int _YAfter, int _Set = 0)
        {
            using (Link link = new Link(4))
            {
                GroupSpeed panel = Attach(link, out CommVZT.ValuesBMSP values);
                NumericUpDown irc = Find<NumericUpDown>(panel, "numupdownIRC");
                NumericUpDown y = Find<NumericUpDown>(panel, "numericUpDownGearRatioY");
                // The IRC box starts at 100.
                Assert.Equal(100, irc.Value);
                Find<NumericUpDown>(panel, "numericUpDownGearRatioX").Value = _X;
                y.Value = _Y;
                // Rows without _Set keep the display of 100 and change only the ratio.
                if (_Set > 0)
                    irc.Value = _Set;
                // Row 1 traced: 100 * 1 / 2 = 50 is sent, and the ratio of 1/2 is kept.
                Assert.Equal(_Irc, values.U08O_IRC.Value);
                Assert.Equal(_Display, irc.Value);
                Assert.Equal(_YAfter, y.Value);
            }
        }
    }
}
