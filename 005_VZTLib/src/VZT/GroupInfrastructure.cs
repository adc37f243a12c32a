using System;
using System.ComponentModel;
using BriviNo.Controls;

namespace VZT_Lib.VZT
{
    /// <summary>
    /// Infrastructure of the test unit: the LS and EVM choices and the SHP damping control.
    /// </summary>
    [ToolboxItem(true)]
    public partial class GroupInfrastructure : Group__BaseVZT
    {
        public enum EInfrastructure
        {
            LS,
            EVM,
        }

        /// <summary>
        /// Raised with the LS or EVM radio button as sender whenever it is checked or cleared.
        /// </summary>
        public event EventHandler<EInfrastructure> InfrastructureIndication;

        public bool VisibleDampingSHP
        {
            get => this.chkDampingSHP.Visible;

            set => this.chkDampingSHP.Visible = value;
        }

        public GroupInfrastructure()
        {
            this.InitializeComponent();
            this.tooltip.SetToolTip(this.chkDampingSHP, VZT_Lib.Properties.Resources.ToolTipSHP__Base);
        }

        /// <summary>
        /// Indicates both choices again, so whoever shows them matches the panel after a script.
        /// </summary>
        public void ScriptEnd()
        {
            this.Infrastructure_CheckedChanged(this.rbtnLS, EventArgs.Empty);
            this.Infrastructure_CheckedChanged(this.rbtnEVM, EventArgs.Empty);
        }

        private void Infrastructure_CheckedChanged(object sender, EventArgs e)
        {
            this.InfrastructureIndication?.Invoke(sender, sender == this.rbtnLS ? EInfrastructure.LS : EInfrastructure.EVM);
        }
    }
}
