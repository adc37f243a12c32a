/*
 * Drives CyviMex BMSP parts against the simulated bus. It covers the start-up handshake on status
 * word 0, a binary-input label fed through an echo bus, the search for ATM cables by environment
 * variables, and the ComboBoxATM cable picker. Each test sets ATM_CABLES, and ATM_CABLE_NAME where
 * needed, before it opens anything. Dispose closes the shared Comm_BMSP, powers the simulated VZT
 * unit on again and clears both variables, so a changed status or setting does not reach the next
 * test.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using ATM_Native;
using CyviMex.Controls;
using CyviMex.Extensions;
using CyviMex.Values;
using Xunit;
using static ATM_Lib.ATM;

namespace VZT.Tests.CyviMex
{
    public class StartUpAndControlsTests : IDisposable
    {
        private readonly Comm_BMSP Comm = new Comm_BMSP(new[] { "ATM for VZT " }, null) { MasterRunTime = 1 };

        public void Dispose()
        {
            Comm.Dispose();
            Bus.VZT.PowerOn();
            Environment.SetEnvironmentVariable("ATM_CABLES", null);
            Environment.SetEnvironmentVariable("ATM_CABLE_NAME", null);
        }

        [Fact]
        public void ProcessStartUpHandshakeOnWord0()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "P1");
            Bus.VZT.PowerOn();
            Session_BMSP session = Comm.AddSession(EPacketType.REQ, 30, VZTUnit.NodeVZT, 4, true);
            var seen = new ConcurrentQueue<string>();
            string last = null;
            // As the VZT link does: the handshake runs until the unit reports 5 (running).
            Comm.ProcessPacket += () =>
            {
                // step stays null when the status needs no callback, so the entry is then just the
                // number.
                string step = null;
                ushort status = session.getDataWord(0);
                if (status != 5)
                    status = session.ProcessStartUp(true, () => step = "startup", () => step = "run", () => step = "error");
                string entry = $"{status} {step}".Trim();
                // Only changes are queued, so a status the handler sees on many packets appears
                // once.
                if (entry != last)
                    seen.Enqueue(last = entry);
            };
            Assert.True(Comm.InitMaster(30, 1, 2, 0, 38400));
            // After InitMaster starts the master, the handshake must reach 5 with no further help
            // from the test.
            Assert.True(SpinWait.SpinUntil(() => seen.Contains("5"), 5000));
            // An error status is cleared back to power-on, and the handshake starts again.
            Bus.VZT.Status = 7;
            Assert.True(SpinWait.SpinUntil(() => seen.Count(_e => _e == "5") == 2, 5000));

            // The error callback fires once on 7, and then the whole start-up sequence runs a
            // second time.
            Assert.Equal(new[] { "101 startup", "1 run", "5", "7 error", "101 startup", "1 run", "5" }, seen);
        }

        [Fact]
        public void LabelBinInShowsAnInputsState()
        {
            using (var bus = new EchoBus())
            {
                var label = new BMSP_LabelBinIn { ValueColorActive = Color.Lime, ValueColorInactive = Color.Gray, ValueColorInvalid = Color.Red };
                bus.Form.Controls.Add(label);
                IntPtr h = label.Handle;
                // Output 0 and input 0 are on the same session, so the echo bus hands the output
                // back as the input the label shows.
                var output = new BMSP_ValueO_Bool(0, bus.Session);
                var inputs = new ContainerValueBMSP();
                label.SetValue(new BMSP_ValueI_Bool(0, bus.Session, false, inputs));
                int changed = 0;
                label.BMSP_Changed += (_s, _e) => changed++;
                bus.Start();
                // Show sets the output, runs one exchange with the echo bus, processes the inputs
                // on the form and returns the colour of the label.
                Color Show(Action _Set)
                {
                    _Set();
                    bus.Exchange();
                    inputs.ProcessValues(bus.Form, true);
                    return label.BackColor;
                }

                Assert.Equal(Color.Gray, Show(() => output.Value = false));
                Assert.Equal(Color.Lime, Show(() => output.Value = true));
                Assert.True(label.Active);
                Assert.Equal(Color.Red, Show(() => output.Valid = false));
                // Each of the three Show calls changed the label once, the first one included.
                Assert.Equal(3, changed);
            }
        }

        /// <summary>
        /// The rows show that a cable is listed only when its name matches and at least one channel
        /// is asked for. Asking for both channels still lists each cable once, and an unset
        /// ATM_CABLES lists none.
        /// </summary>
        [Theory]
        [InlineData("G1,G2", "ATM for VZT ", true, false, "G1:ATM for VZT G2:ATM for VZT")]
        [InlineData("G1", "ATM for VZT ", false, true, "G1:ATM for VZT")]
        [InlineData("G1", "ATM for VZT ", true, true, "G1:ATM for VZT")]
        [InlineData("G1", "ATM for VZT ", false, false, "")]
        [InlineData("G1", "ATMP08 O1 ", true, false, "")]
        [InlineData(null, "ATM for VZT ", true, false, "")]
        public void GetAvailableATMByChannelAndName(string _Cables, string _Name, bool _485, bool _SPI, string _Expected)
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", _Cables);
            Environment.SetEnvironmentVariable("ATM_CABLE_NAME", _Name);

            Assert.Equal(_Expected, string.Join(" ", Comm.GetAvailableATM(_485, _SPI).Select(_i => _i.SN + ":" + _i.Name)));
        }

        [Fact]
        public void ComboBoxATMListsFreeCablesAndSetsTheChosenOne()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "K1,K2,K3");
            using (var form = new Form())
            using (var taken = new Rs485Device("K1"))
            {
                var combo = new ComboBoxATM { Comm_BMSP = Comm };
                form.Controls.Add(combo);
                form.Show();

                // Opened, it lists the free cables; the chosen one goes to the bus.
                combo.DroppedDown = true;
                // K1 is held open by the Rs485Device above, so only K2 and K3 are offered.
                Assert.Equal(new object[] { "K2", "K3" }, combo.Items.Cast<object>());
                combo.DroppedDown = false;
                combo.SetCommitedItem("K3");
                Assert.Equal("K3", Comm.DeviceFilterSN);
                // The cable the bus opens becomes the chosen one.
                Comm.DeviceFilterSN = "K2";
                Assert.True(Comm.InitMaster(30, 1, 2, 0, 38400));
                // The combo takes the opened cable over while messages are pumped, so it is
                // polled.
                Assert.True(TestModuleContext.PumpUntil(() => "K2".Equals(combo.CommitedItem)));
                Assert.Equal("K2", combo.Text);
            }
        }

        [Fact]
        public void ComboBoxATMWithoutConnectionOpensAndRaisesVisibleChanged()
        {
            Environment.SetEnvironmentVariable("ATM_CABLES", "K1");
            using (var form = new Form())
            {
                var combo = new ComboBoxATM();
                int changed = 0;
                combo.VisibleChanged += (_s, _e) => changed++;
                form.Controls.Add(combo);
                form.Show();

                combo.DroppedDown = true;
                Assert.Empty(combo.Items);
                // The count is reset after the form is shown, so only the change made by Visible =
                // false counts.
                changed = 0;
                combo.Visible = false;
                Assert.Equal(1, changed);
            }
        }
    }
}
