/*
 * Drives RampValue with real controls and checks that the pressure output steps toward the desired
 * value, holds while paused, jumps when the check box is cleared, and clamps a value set without a
 * ramp. Progress is awaited by pumping the message loop with PumpUntil.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using BriviNo.Controls;
using CyviMex.Values;
using Xunit;

namespace VZT.Tests.CyviMex
{
    public class RampValueTests
    {
        [Fact]
        public void ActualValueRampsPausesAndFollowsWithoutRamp()
        {
            using (var comm = new Comm_BMSP(new[] { "ATM for VZT " }, null))
            using (var container = new Container())
            {
                var pressure = new BMSP_ValueO____P(12, comm.AddSession(EPacketType.REQ, 30, 0x42, 32, true));
                var label = new Label();
                var desired = new NumericUpDownExt { Maximum = 6, DecimalPlaces = 1 };
                var rate = new NumericUpDownExt { Value = 5 };
                var chk = new CheckBox { Checked = true };
                var ramp = new RampValue(container, label, desired, rate, chk, pressure, pressure.ValueToValueInt) { LabelFormat = "0.0" };
                var written = new List<decimal>();
                // Records every written value so the ramp's steps can be compared.
                pressure.ValueChanged += (_s, _e) => written.Add(pressure.Value);

                // 5 per second at a tick of 100 ms: 0.5 a tick.
                desired.Value = 2;
                Assert.True(TestModuleContext.PumpUntil(() => pressure.Value == 2));
                Assert.Equal(new[] { 0.5m, 1.0m, 1.5m, 2.0m }, written);
                Assert.Equal("2.0", label.Text);

                ramp.Paused = true;
                desired.Value = 4;
                // Pumps for 300 ms with a condition that never holds, which gives the output time
                // to move if the pause did not hold it.
                TestModuleContext.PumpUntil(() => false, 300);
                Assert.Equal(2, pressure.Value);
                ramp.Paused = false;
                Assert.True(TestModuleContext.PumpUntil(() => pressure.Value == 4));

                written.Clear();
                chk.Checked = false;
                desired.Value = 1;
                Assert.True(TestModuleContext.PumpUntil(() => pressure.Value == 1));
                // With the box cleared, the output takes the desired value in a single write.
                Assert.Equal(new[] { 1.0m }, written);
                // Set at once, clamped to the desired range.
                ramp.SetValueNoRamp(10);
                // 10 is above desired's Maximum of 6, so both the output and the desired box end
                // at 6.
                Assert.Equal(6, pressure.Value);
                Assert.Equal(6, desired.Value);
            }
        }
    }
}
