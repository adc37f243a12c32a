using System;
using System.ComponentModel;
using System.Windows.Forms;
using BriviNo.Extensions;
using CyviMex.Scripting;
using CyviMex.Values;

namespace VZT_Lib.Controls
{
    /// <summary>
    /// A current loop: its on/off output, its value with ramp and preset buttons, and the unit
    /// range the value is shown in. The loop byte gets the ramped value mapped by that range.
    /// </summary>
    [ToolboxItem(true)]
    public partial class BMSP_RampOutput : UserControl
    {
        private IScriptParent ScriptParent;
        private string NameBO, NameAO, NameRampB, NameRampI, NameUnits;
        private BMSP_ValueO_Byte ValueLoop;
        private RampValue RampLoop;

        private bool __PROPERTY_HaveValid;
        /// <summary>
        /// The loop has an on/off output. Without it the value is always on.
        /// </summary>
        [DefaultValue(false)]
        public bool HaveValid
        {
            get => __PROPERTY_HaveValid;
            set
            {
                __PROPERTY_HaveValid = value;
                this.chkOn.Visible = value;
            }
        }

        public decimal RampIncrement
        {
            get => this.numupdownRamp.Increment;
            set => this.numupdownRamp.Increment = value;
        }

        public decimal RampMaximum
        {
            get => this.numupdownRamp.Maximum;
            set => this.numupdownRamp.Maximum = value;
        }

        public decimal RampMinimum
        {
            get => this.numupdownRamp.Minimum;
            set => this.numupdownRamp.Minimum = value;
        }

        public decimal ValueIncrement
        {
            get => this.numupdownValue.Increment;
            set => this.numupdownValue.Increment = value;
        }

        private LoopUnitRangeDesc Range => (LoopUnitRangeDesc)this.comboUnits.SelectedItem;

        public BMSP_RampOutput()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Keeps the script parent and the names of the five script variables, which are
        /// registered once SetValuesAndRanges gives the values.
        /// </summary>
        public void Init(IScriptParent _ScriptParent, string _NameBO, string _NameAO, string _NameRampB, string _NameRampI, string _NameUnits)
        {
            this.ScriptParent = _ScriptParent;
            this.NameBO = _NameBO;
            this.NameAO = _NameAO;
            this.NameRampB = _NameRampB;
            this.NameRampI = _NameRampI;
            this.NameUnits = _NameUnits;
        }

        /// <summary>
        /// Binds the loop byte and its on/off output, fills the unit list and chooses its first
        /// range.
        /// </summary>
        public void SetValuesAndRanges(BMSP_ValueO_Byte _ValueLoop, BMSP_ValueO_Bool _ValueOn, LoopUnitRangeDesc[] _Ranges)
        {
            if (this.ScriptParent == null)
                throw new InvalidOperationException("BMSP_RampOutput not Initialized");

            this.ValueLoop = _ValueLoop;
            // The ramp writes the loop byte from the shown value through the chosen range.
            this.RampLoop = new RampValue(this.components, this.labelActual, this.numupdownValue, this.numupdownRamp, this.chkRamp, _ValueLoop, _val => this.Range.ToRaw(_val))
            {
                LabelFormat = "0.0",
            };
            this.comboUnits.Items.AddRange(_Ranges);
            this.comboUnits.SelectedIndex = 0;

            if (this.HaveValid)
            {
                this.chkOn.SetValue(_ValueOn);
                this.ScriptParent.LVariableList.Add(new LVariable<bool>(this.NameBO, _ValueOn, null, this.chkOn));
            }
            // Scripts give the value as the raw loop byte; it is shown in the chosen range.
            this.ScriptParent.LVariableList.Add(new LVariableFnc(this.NameAO
                , (int _val) => { this.numupdownValue.SafeInvoke(() => this.numupdownValue.Value = this.Range.FromRaw(_val)); }
                , () => this.ValueLoop.ValueInt
                , null
                , this.numupdownValue, this.flowPresets, this.labelValue));
            this.ScriptParent.LVariableList.Add(new LVariable_CheckBox(this.NameRampB, this.chkRamp, 0));
            this.ScriptParent.LVariableList.Add(new LVariable_NumUpDown(this.NameRampI, this.numupdownRamp, null, (decimal)0.1));
            this.ScriptParent.LVariableList.Add(new LVariable_ComboBox(this.NameUnits, this.comboUnits, null, true, this.labelUnits));

            this.OnChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Scripts enable every control when they end; those of a switched-off loop are disabled
        /// again.
        /// </summary>
        public void ScriptEnd()
        {
            this.OnChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// While the loop is off, its other controls are disabled and the ramp holds; a running
        /// script keeps them as they are.
        /// </summary>
        private void OnChanged(object sender, EventArgs e)
        {
            if (this.RampLoop == null || this.ScriptParent.IsScriptRunning)
                return;
            bool on = !this.HaveValid || this.chkOn.Checked;
            foreach (Control ctrl in this.tableLayoutLoop.Controls)
            {
                if (ctrl != this.chkOn)
                    ctrl.Enabled = on;
            }
            this.RampLoop.Paused = !on;
        }

        /// <summary>
        /// A new range sets its units, limits and preset buttons, and puts the value at the
        /// range's default at once.
        /// </summary>
        private void ComboUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoopUnitRangeDesc range = this.Range;
            this.labelValue.Text = BriviNo.Properties.Resources.TextValueRequired + " [" + range.Unit + "]";
            this.chkRamp.Text = BriviNo.Properties.Resources.TextRamp + " [" + range.Unit + "/s]";
            this.RampLoop.SetDesiredRange(range.Minimum, range.Maximum);
            this.RampLoop.SetValueNoRamp(range.ValueDefault);

            while (this.flowPresets.Controls.Count > 0)
                this.flowPresets.Controls[0].Dispose();
            foreach (decimal preset in range.Presets)
            {
                Button btn = new Button() { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Tag = preset, Text = preset.ToString() };
                this.tooltip.SetToolTip(btn, string.Format(VZT_Lib.Properties.Resources.ToolTipCurrentBtn, btn.Text + " " + range.Unit));
                btn.Click += this.BtnPreset_Click;
                this.flowPresets.Controls.Add(btn);
            }
        }

        private void BtnPreset_Click(object sender, EventArgs e)
        {
            this.numupdownValue.Value = (decimal)((Control)sender).Tag;
        }
    }
}
