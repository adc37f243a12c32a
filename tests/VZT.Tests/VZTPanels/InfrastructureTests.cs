/*
 * Checks GroupInfrastructure against a type 4 Link. LS and EVM clicks must raise
 * InfrastructureIndication and reach Bus.VZT, and a script variable set on another thread must
 * move both the radios and the unit. VisibleDampingSHP must show the damping checkbox, and the
 * checkbox must set the damping output. The group is initialised and given its values before
 * Link.Values is set, so packet processing only reaches a group that is fully bound.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ATM_Native;
using BriviNo.Controls;
using VZT.Tests.VZT;
using VZT_Lib.VZT;
using Xunit;
using static VZT_Lib.VZT.GroupInfrastructure;

namespace VZT.Tests.VZTPanels
{
    public class InfrastructureTests
    {
        [Fact]
        public void ChoosingLSOrEVMIndicatesEachButtonAndTheDampingControlFollowsVisibleDampingSHP()
        {
            using (Link link = new Link(4))
            {
                Link.WaitFor(() => link.CommVZT.IsIdentified);
                GroupInfrastructure group = new GroupInfrastructure { VisibleDampingSHP = false };
                link.Form.Controls.Add(group);
                group.Init(link.CommVZT, link, null);
                CommVZT.ValuesBMSP values = link.CommVZT.CreateValuesBMSP();
                group.AttachValues(values);
                link.Values = values;
                CheckBox damping = (CheckBox)group.Controls.Find("chkDampingSHP", true)[0];
                RadioButtonEx ls = (RadioButtonEx)group.Controls.Find("rbtnLS", true)[0];
                RadioButtonEx evm = (RadioButtonEx)group.Controls.Find("rbtnEVM", true)[0];
                List<(object, bool, EInfrastructure)> indicated = new List<(object, bool, EInfrastructure)>();
                // Records the sender, its Checked state at the moment the event fires, and the
                // infrastructure kind.
                group.InfrastructureIndication += (_s, _e) => indicated.Add((_s, ((RadioButtonEx)_s).Checked, _e));

                Assert.False(damping.Visible);
                group.VisibleDampingSHP = true;
                Assert.True(damping.Visible);

                ls.PerformClick();
                Assert.Equal(new[] { ((object)ls, true, EInfrastructure.LS) }, indicated);
                Link.WaitFor(() => Bus.VZT.LS && !Bus.VZT.EVM);

                indicated.Clear();
                evm.PerformClick();
                // Switching raises one event for LS losing its check and one for EVM gaining it;
                // their order is not asserted, hence Contains plus a count.
                Assert.Contains(((object)ls, false, EInfrastructure.LS), indicated);
                Assert.Contains(((object)evm, true, EInfrastructure.EVM), indicated);
                Assert.Equal(2, indicated.Count);
                Link.WaitFor(() => !Bus.VZT.LS && Bus.VZT.EVM);

                // A script on its own thread chooses LS: the radio follows, and EVM is cleared.
                Task.Run(() => link.LVariableList.Single(x => x.Name == "BO_LS").SetValue(1)).Wait();
                // Link.WaitFor pumps the window's messages, so the update coming from the script's
                // thread can reach the radios.
                Link.WaitFor(() => ls.Checked && !evm.Checked && Bus.VZT.LS && !Bus.VZT.EVM);

                damping.Checked = true;
                Link.WaitFor(() => Bus.VZT.DampingSHP);
            }
        }
    }
}
