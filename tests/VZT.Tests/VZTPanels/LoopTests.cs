using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATM_Lib.BMSP;
using CyviMex.Scripting;
using VZT_Lib.Controls;
using VZT_Lib.VZT;
using Xunit;

namespace VZT.Tests.VZTPanels
{
    public class LoopTests
    {
        private class ScriptParent : IScriptParent
        {
            public bool IsScriptRunning => false;
            public Collection.RVariableList RVariableList { get; } = new Collection.RVariableList();
            public Collection.LVariableList LVariableList { get; } = new Collection.LVariableList();
        }

        // The unit ranges of the VZTUI form.
        private static readonly LoopUnitRangeDesc[] UnitRanges = new LoopUnitRangeDesc[] {
            new LoopUnitRangeDesc("4-20 mA","mA",4,2,22,20,220,new decimal[] { 2.0m, 4.0m, 8.0m, 12.0m, 16.0m, 20.0m, 22.0m }),
            new LoopUnitRangeDesc("0-6 bar","bar",0,0,6,40,200,new decimal[] { 0.0m, 3.0m, 3.5m, 4.0m, 4.5m, 5.0m, 6.0m }),
        };

        /// <summary>
        /// Pumps the window messages, so the ramp's timer ticks, until the condition holds.
        /// </summary>
        private static bool WaitFor(Func<bool> _Condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!_Condition() && sw.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return _Condition();
        }

        [Fact]
        public void OnOffValueRampAndPresetsReachTheLoopByteInTheChosenRange()
        {
            using (Comm_BMSP comm = new Comm_BMSP(null))
            using (Form form = new Form())
            {
                CommVZT.ValuesBMSP values = new CommVZT(comm).CreateValuesBMSP();
                BMSP_RampOutput ramp = new BMSP_RampOutput { HaveValid = true };
                form.Controls.Add(ramp);
                form.Show();
                ScriptParent parent = new ScriptParent();
                ramp.Init(parent, "BO_Prud1", "AO_Prud1", "GUI_RampaPrud1B", "GUI_RampaPrud1I", "GUI_JednotkyPrud1");
                ramp.SetValuesAndRanges(values.U08O_Loop1, values.BO_Loop1, UnitRanges);
                ILVariable Var(string _Name) => parent.LVariableList.Single(x => x.Name == _Name);
                Control value = ramp.Controls.Find("numupdownValue", true)[0];

                Var("BO_Prud1").SetValue(1);
                Assert.True(values.BO_Loop1.Value);
                Assert.True(value.Enabled);

                // Choosing 0-6 bar puts its default, 0 bar, on the loop at once.
                Var("GUI_JednotkyPrud1").SetValue(1);
                Assert.Equal(40, values.U08O_Loop1.Value);

                // Without the ramp the value goes straight on: raw 120 is 3 bar.
                Var("AO_Prud1").SetValue(120);
                Assert.Equal(3.0m, ((NumericUpDown)value).Value);
                Assert.True(WaitFor(() => values.U08O_Loop1.Value == 120));

                // At 5 bar/s the loop passes through values between 3 and 6 bar.
                Var("GUI_RampaPrud1B").SetValue(1);
                Var("GUI_RampaPrud1I").SetValue(50);
                Var("AO_Prud1").SetValue(200);
                Assert.True(WaitFor(() => values.U08O_Loop1.Value != 120));
                Assert.InRange(values.U08O_Loop1.Value, 121, 199);
                Assert.True(WaitFor(() => values.U08O_Loop1.Value == 200));

                // The 5 bar preset sets the value; the loop ramps to raw 173.
                ramp.Controls.Find("flowPresets", true)[0].Controls.Cast<Button>().Single(x => x.Text == 5.0m.ToString()).PerformClick();
                Assert.Equal(5.0m, ((NumericUpDown)value).Value);
                Assert.True(WaitFor(() => values.U08O_Loop1.Value == 173));

                // Off disables the value and holds the ramp.
                Var("BO_Prud1").SetValue(0);
                Assert.False(values.BO_Loop1.Value);
                Assert.True(WaitFor(() => !value.Enabled));
            }
        }
    }
}
