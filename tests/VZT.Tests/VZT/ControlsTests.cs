/*
 * Binds each small control of VZT_Lib to a value of one session on a shown form and checks how
 * control and value follow each other. The Comm_BMSP is never started here, so values change only
 * through the test. UIUpdater is driven directly, with counters, to check when its passes run.
 */
using System;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using CyviMex.Values;
using VZT_Lib.Controls;
using VZT_Lib.VZT;
using Xunit;

namespace VZT.Tests.VZT
{
    /// <summary>
    /// The small controls of VZT_Lib, each in a shown window and bound to a value of a session.
    /// </summary>
    public class ControlsTests : IDisposable
    {
        private readonly Comm_BMSP Comm = new Comm_BMSP(null);
        private readonly Session_BMSP Session;
        private readonly Form Form = new Form();

        public ControlsTests()
        {
            Session = Comm.AddSession(EPacketType.REQ, 30, CommVZT.NodeID_VZT, 16, true);
            Form.Show();
        }

        public void Dispose()
        {
            Form.Dispose();
            Comm.Dispose();
        }

        [Fact]
        public void CheckBoxBinOut_WritesItsValue_AndFollowsIt()
        {
            BMSP_ValueO_Bool value = new BMSP_ValueO_Bool(32, Session) { Valid = false };
            BMSP_CheckBoxBinOut box = new BMSP_CheckBoxBinOut();
            Form.Controls.Add(box);
            int changed = 0;
            box.BMSP_Changed += (s, e) => changed++;
            box.SetValue(value);
            // Binding takes over an invalid value and makes it valid.
            Assert.True(value.Valid);

            // BMSP_Changed comes on every change of the value, the box's own too.
            box.Checked = true;
            Assert.True(value.Value);
            Assert.Equal(1, changed);

            value.Value = false;
            Assert.False(box.Checked);
            Assert.Equal(2, changed);

            // Once detached, neither follows the other.
            box.DetachValue();
            value.Value = true;
            Assert.False(box.Checked);
        }

        [Theory]
        [InlineData(false, 3.0, 3.0)]
        [InlineData(true, 3.0, 2.0)]
        public void NumericUpDownCurrent_StoresTwoThirdsOfTheShownValueWithCompensation(bool _Compensation, double _Shown, double _Stored)
        {
            BMSP_ValueO____I value = new BMSP_ValueO____I(48, Session, 0);
            NumericUpDownCurrent box = new NumericUpDownCurrent();
            Form.Controls.Add(box);
            box.SetValue(value);
            // Compensation is switched on after binding, while the value is still 0.
            box.AdjustForCompensation = _Compensation;

            box.Value = (decimal)_Shown;
            // With compensation, two thirds of the shown value is stored: 3 shown stores 3 * 2 / 3
            // = 2. Without it, the value is stored as shown.
            Assert.Equal((decimal)_Stored, value.Value);

            // The other way round: the stored value is shown times three halves.
            value.Value = 4.0m;
            Assert.Equal(_Compensation ? 6.0m : 4.0m, box.Value);

            // Binding again shows the stored value the same way and leaves it as it was.
            box.AttachValue();
            Assert.Equal(4.0m, value.Value);
            Assert.Equal(_Compensation ? 6.0m : 4.0m, box.Value);
        }

        [Fact]
        public void NumericUpDownCurrent_SwitchingCompensationRewritesTheValue_AndArrowsStepTheValue()
        {
            BMSP_ValueO____I value = new BMSP_ValueO____I(48, Session, 0);
            NumericUpDownCurrent box = new NumericUpDownCurrent();
            Form.Controls.Add(box);
            box.SetValue(value);
            box.Value = 3.0m;
            box.AdjustForCompensation = true;
            // Switching compensation on keeps the 3 shown and rewrites the stored value to 2.
            Assert.Equal(2.0m, value.Value);
            Assert.Equal(3.0m, box.Value);

            box.AdjustForCompensation = false;
            // Without compensation an arrow moves both the box and the value by 0.1, from 3.0 to
            // 3.1.
            box.UpButton();
            Assert.Equal(3.1m, value.Value);
            Assert.Equal(3.1m, box.Value);
            value.ModeVZT3 = true;
            box.DownButton();
            // In VZT3 mode the down arrow steps back by 0.1 as well.
            Assert.Equal(3.0m, value.Value);
        }

        [Fact]
        public void RadioCheck_DirectButtonDrivesTheValue_AndUnselectLeavesItAlone()
        {
            BMSP_ValueO_Bool value = new BMSP_ValueO_Bool(32, Session);
            RadioButton direct = new RadioButton(), negate = new RadioButton();
            Form.Controls.AddRange(new Control[] { direct, negate });
            int after = 0;
            BMSP_RadioCheck check = new BMSP_RadioCheck(new System.ComponentModel.Container(), value, direct, negate, () => after++);

            direct.Checked = true;
            Assert.True(value.Value);
            negate.Checked = true;
            Assert.False(value.Value);
            Assert.True(after > 0);

            value.Value = true;
            // A change of the value checks the matching button and unchecks the other one.
            Assert.True(direct.Checked && !negate.Checked);

            after = 0;
            check.UnselectUnhandled();
            Assert.False(direct.Checked || negate.Checked);
            Assert.True(value.Value);
            // UnselectUnhandled clears both buttons without writing the value or calling the
            // callback.
            Assert.Equal(0, after);
        }

        [Fact]
        public void UIUpdater_CoalescesRequests_AndDefersThemWhileSuspended()
        {
            bool canRun = false;
            int passes = 0;
            UIUpdater updater = null;
            updater = new UIUpdater(Form, () => canRun, () =>
            {
                // A request made during a pass gives one more pass, not a nested one.
                if (passes++ == 0)
                    updater.Run();
            });

            // While canRun is false a request runs no pass. Once it is true, one Run gives its own
            // pass plus the one requested inside it, 2 in all.
            updater.Run();
            Assert.Equal(0, passes);
            canRun = true;
            updater.Run();
            Assert.Equal(2, passes);

            // Set to 1 so the handler no longer requests another pass.
            passes = 1;
            updater.RunSuspend(false, () =>
            {
                updater.Run();
                updater.RunForced();
                Assert.Equal(1, passes);
            });
            // Both requests made while suspended run as a single pass when RunSuspend returns.
            Assert.Equal(2, passes);

            updater.RunSuspend(false, null);
            // With nothing pending, RunSuspend(false, null) runs no pass, while RunSuspend(true,
            // null) runs one.
            Assert.Equal(2, passes);
            updater.RunSuspend(true, null);
            Assert.Equal(3, passes);
        }
    }
}
