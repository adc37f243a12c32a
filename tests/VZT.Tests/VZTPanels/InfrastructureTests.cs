using System.Collections.Generic;
using System.Windows.Forms;
using BriviNo.Controls;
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
            using (Form form = new Form())
            {
                GroupInfrastructure group = new GroupInfrastructure { VisibleDampingSHP = false };
                form.Controls.Add(group);
                form.Show();
                Control damping = group.Controls.Find("chkDampingSHP", true)[0];
                RadioButtonEx ls = (RadioButtonEx)group.Controls.Find("rbtnLS", true)[0];
                RadioButtonEx evm = (RadioButtonEx)group.Controls.Find("rbtnEVM", true)[0];
                List<(object, bool, EInfrastructure)> indicated = new List<(object, bool, EInfrastructure)>();
                group.InfrastructureIndication += (_s, _e) => indicated.Add((_s, ((RadioButtonEx)_s).Checked, _e));

                Assert.False(damping.Visible);
                group.VisibleDampingSHP = true;
                Assert.True(damping.Visible);

                ls.PerformClick();
                Assert.Equal(new[] { ((object)ls, true, EInfrastructure.LS) }, indicated);

                indicated.Clear();
                evm.PerformClick();
                Assert.Contains(((object)ls, false, EInfrastructure.LS), indicated);
                Assert.Contains(((object)evm, true, EInfrastructure.EVM), indicated);
                Assert.Equal(2, indicated.Count);
            }
        }
    }
}
