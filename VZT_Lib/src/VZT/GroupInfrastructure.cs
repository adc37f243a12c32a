using System;
using System.ComponentModel;
using BriviNo.Controls;
using BriviNo.Extensions;
using CyviMex.Scripting;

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

        /// <summary>
        /// Each radio button writes its output; a value set by a script checks or clears its button
        /// on the UI thread, and the button cleared by that writes the other output.
        /// </summary>
        protected override void OnAttachValues()
        {
            this.rbtnLS.CheckedChanged += (_s, _e) => this.ValuesBMSP.BO_LS.Value = this.rbtnLS.Checked;
            this.rbtnEVM.CheckedChanged += (_s, _e) => this.ValuesBMSP.BO_EVM.Value = this.rbtnEVM.Checked;
            this.ValuesBMSP.BO_LS.ValueChanged += (_s, _e) => this.rbtnLS.SafeBeginInvoke(() => this.rbtnLS.Checked = this.ValuesBMSP.BO_LS.Value);
            this.ValuesBMSP.BO_EVM.ValueChanged += (_s, _e) => this.rbtnEVM.SafeBeginInvoke(() => this.rbtnEVM.Checked = this.ValuesBMSP.BO_EVM.Value);
            this.chkDampingSHP.SetValue(this.ValuesBMSP.BO_DampingSHP);

            // Test scripts read and write these values by the names given here.
            this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_LS", this.ValuesBMSP.BO_LS, null, this.rbtnLS));
            this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_EVM", this.ValuesBMSP.BO_EVM, null, this.rbtnEVM));
            this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_TlmenieSHP", this.ValuesBMSP.BO_DampingSHP, null, this.chkDampingSHP));
        }

        private void Infrastructure_CheckedChanged(object sender, EventArgs e)
        {
            this.InfrastructureIndication?.Invoke(sender, sender == this.rbtnLS ? EInfrastructure.LS : EInfrastructure.EVM);
        }
    }
}
