/*
 * A WinForms group that edits a drive's speed setpoint, direction, IRC value, wheel diameter and
 * gear ratio, and keeps them in step with the device values in ValuesBMSP. OnAttachValues must run
 * after ValuesBMSP and ScriptParent are set. It wires device change events to the controls,
 * registers each setting as a script variable, builds the speed ramp and direction helpers, and
 * then sets defaults. Edits to controls reach the device through ValueChanged handlers, and device
 * changes are written back into the controls. The IRC value passes through the X/Y gear ratio in
 * both directions, and auto-wheel mode overwrites diameter, IRC and ratio with the values given to
 * SetAutoWheel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BriviNo.Extensions;
using BriviNo.Util;
using CyviMex.Values;
using BriviNo.Controls;
using CyviMex.Controls;
using CyviMex.Scripting;
using VZT_Lib.Controls;
using BriviNo.MAP;
using BriviNo.MAP.MAP_Module;
using System.Linq;

namespace VZT_Lib.VZT
{
    [ToolboxItem(true)]
    public partial class GroupSpeed : Group__BaseVZT
    {
        /// <summary>
        /// Wheel settings stored by SetAutoWheel and applied by Process_AutoWheel while auto mode
        /// is on. PrPomX and PrPomY go into the gear-ratio X and Y controls, so they default to 1,
        /// the ratio controls' minimum.
        /// </summary>
        private uint AutoWheelIRC;
        private uint AutoWheelDiam;
        private uint AutoWheelPrPomX = 1;
        private uint AutoWheelPrPomY = 1;
        /// <summary>
        /// Process_AutoWheel applies the stored wheel settings only when this is true; otherwise
        /// auto mode just locks the manual fields.
        /// </summary>
        private bool AutoWheel_Valid;

        /// <summary>
        /// Created in OnAttachValues; SpeedChanged pauses it while chkBO_Speed is unchecked.
        /// </summary>
        private RampValue RampSpeed;
        private BMSP_RadioCheck RadioCheck_Direction;

        /// <summary>
        /// The checkbox's visibility doubles as the switch for the whole auto-wheel feature; while
        /// it is false, Process_AutoWheel ignores whether the checkbox is checked.
        /// </summary>
        public bool AutoWheel
        {
            get => this.chkAutoWheel.Visible;

            set => this.chkAutoWheel.Visible = value;
        }

        public bool GearRatio
        {
            get => this.tableLayoutGearRatio.Visible;

            set => this.tableLayoutGearRatio.Visible = value;
        }

        public GroupSpeed()
        {
            this.InitializeComponent();
            // Inside the designer only the layout is built; resource texts and button wiring are
            // skipped.
            if (DesignMode)
                return;

            this.labelSpeedRequired.Text = BriviNo.Properties.Resources.TextValueRequired + " [km/h]";
            this.chkSpeedRamp.Text = BriviNo.Properties.Resources.TextRamp + " [(km/h)/s]";

            foreach (Button btn in new Button[] {
                this.btnSpeed_01,
                this.btnSpeed_02,
                this.btnSpeed_03,
                this.btnSpeed_04,
                this.btnSpeed_05,
                this.btnSpeed_06,
                this.btnSpeed_07,
                this.btnSpeed_08,
                this.btnSpeed_09,
                this.btnSpeed_10,
                this.btnSpeed_11,
                this.btnSpeed_12 })
            {
                // Each preset button shows its Tag value (0 to 180 in the designer), and
                // btnSpeed_Click sends the same Tag into numupdownSpeed.
                btn.Text = btn.Tag.ToString();
                this.tooltip.SetToolTip(btn, string.Format(VZT_Lib.Properties.Resources.ToolTipSpeedBtn, btn.Text));
                btn.Click += this.btnSpeed_Click;
            }
        }

        /// <summary>
        /// Stores the settings and reapplies them at once, so a call while auto mode is checked
        /// updates the fields immediately.
        /// </summary>
        public void SetAutoWheel(bool _AutoWheel_Valid, uint _AutoWheelIRC, uint _AutoWheelDiam, uint _AutoWheelPrPomX = 1, uint _AutoWheelPrPomY = 1)
        {
            this.AutoWheelDiam = _AutoWheelDiam;
            this.AutoWheelIRC = _AutoWheelIRC;
            this.AutoWheelPrPomX = _AutoWheelPrPomX;
            this.AutoWheelPrPomY = _AutoWheelPrPomY;
            this.AutoWheel_Valid = _AutoWheel_Valid;
            this.Process_AutoWheel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes this as sender, so SpeedChanged skips the enable/disable step and only refreshes
        /// BO_Speed on VZT3.
        /// </summary>
        public void ScriptEnd()
        {
            this.SpeedChanged(this, EventArgs.Empty);
        }

        protected override void OnAttachValues()
        {
            if (this.ValuesBMSP == null || this.ScriptParent == null)
                throw new InvalidOperationException("GroupSpeed not Initialized");

            // VZT4 binds the speed and IRC-load checkboxes and the IRC input labels directly to
            // the values. Other devices instead drive BO_Speed from SpeedChanged and hide the
            // IRC-load and input controls.
            if (this.CommVZT.IsVZT4)
            {
                this.chkBO_Speed.SetValue(this.ValuesBMSP.BO_Speed);
                this.chkBO_IRCLoad.SetValue(this.ValuesBMSP.BO_flgIRCLoad);
                this.txtBI_IRC_AB.SetValue(this.ValuesBMSP.BI_indIRC_VoltAB);
                this.txtBI_IRC_AB.ValueColorInactive = FormBase.color_Error;
                this.txtBI_IRC_CD.SetValue(this.ValuesBMSP.BI_indIRC_VoltCD);
                this.txtBI_IRC_CD.ValueColorInactive = FormBase.color_Error;
            }
            else
            {
                this.ValuesBMSP.U08O_Speed.ValueChanged += this.SpeedChanged;
                this.ValuesBMSP.BO_Speed.ValueChanged += this.SpeedChanged;
                this.chkBO_IRCLoad.Hide();
                this.txtBI_IRC_AB.Hide();
                this.txtBI_IRC_CD.Hide();
            }

            this.ValuesBMSP.U16O_Diameter.ValueChanged += this.U16O_Diameter_ValueChanged;
            this.ValuesBMSP.U08O_IRC.ValueChanged += this.U08O_IRC_ValueChanged;

            if (this.CommVZT.IsVZT4)
            {
                this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_Rychlost", this.ValuesBMSP.BO_Speed, 1, chkBO_Speed, txtBI_IRC_AB, txtBI_IRC_CD));
            }
            else
            {
                // Without a direct binding, the script reads and writes the checkbox on the UI
                // thread, and the checkbox's CheckedChanged then runs SpeedChanged.
                this.ScriptParent.LVariableList.Add(new LVariableFnc("BO_Rychlost"
                    , (int _val) => { this.SafeInvoke(() => { this.chkBO_Speed.Checked = _val != 0; }, true, true); }
                    , () => { int retval = 0; this.SafeInvoke(() => { retval = this.chkBO_Speed.Checked ? 1 : 0; }, true, true); return retval; }
                    , 1, this.chkBO_Speed));
            }
            this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_Smer", this.ValuesBMSP.BO_flgDirection, null, rbtnDir_B, rbtnDir_A));

            // Scripts write the target through numupdownSpeed but read U08O_Speed, the device
            // value, rather than the control.
            this.ScriptParent.LVariableList.Add(new LVariableFnc("AO_Rychlost"
                , (int _val) => { this.numupdownSpeed.SafeInvoke(() => this.numupdownSpeed.Value = _val); }
                , () => this.ValuesBMSP.U08O_Speed.Value
                , 0
                , this.numupdownSpeed
                , this.btnSpeed_01, this.btnSpeed_02, this.btnSpeed_03, this.btnSpeed_04, this.btnSpeed_05, this.btnSpeed_06, this.btnSpeed_07, this.btnSpeed_08, this.btnSpeed_09, this.btnSpeed_10, this.btnSpeed_11, this.btnSpeed_12
                , this.labelSpeedRequired));

            this.ScriptParent.LVariableList.Add(new LVariable<byte>("AO_IRC", this.ValuesBMSP.U08O_IRC, null, this.numupdownIRC, this.labelIRC));
            this.ScriptParent.LVariableList.Add(new LVariable<ushort>("AO_Priemer", this.ValuesBMSP.U16O_Diameter, null, this.numupdownDiameter, this.labelDiam));

            this.ScriptParent.LVariableList.Add(new LVariable_CheckBox("GUI_RampaRychlostB", this.chkSpeedRamp, 0));
            this.ScriptParent.LVariableList.Add(new LVariable_NumUpDown("GUI_RampaRychlostI", this.numupdownSpeedRamp, 50, (decimal)0.1));
            this.ScriptParent.LVariableList.Add(new LVariable_CheckBox("GUI_AutoPriemer", this.chkAutoWheel, 1));

            this.ScriptParent.RVariableList.Add(new RVariable<bool>("BI_IRC_AB", this.ValuesBMSP.BI_indIRC_VoltAB));
            this.ScriptParent.RVariableList.Add(new RVariable<bool>("BI_IRC_CD", this.ValuesBMSP.BI_indIRC_VoltCD));
            this.ScriptParent.LVariableList.Add(new LVariable<bool>("BO_ZatazIRC", this.ValuesBMSP.BO_flgIRCLoad, 1, this.chkBO_IRCLoad));

            // The designer leaves components null, and RampValue and BMSP_RadioCheck both take
            // this container.
            if (this.components == null)
            {
                this.components = new System.ComponentModel.Container();
            }
            this.RampSpeed = new RampValue(this.components, this.labelSpeedActual, this.numupdownSpeed, this.numupdownSpeedRamp, this.chkSpeedRamp, this.ValuesBMSP.U08O_Speed, _val => (int)_val);
            this.RadioCheck_Direction = new BMSP_RadioCheck(this.components, ValuesBMSP.BO_flgDirection, this.rbtnDir_A, this.rbtnDir_B, null);

            // Defaults come after RampSpeed exists, because checking chkBO_Speed runs
            // SpeedChanged, which sets RampSpeed.Paused. Setting diameter and IRC also fires their
            // ValueChanged handlers, which push the values to the device.
            this.rbtnDir_A.Checked = true;
            this.chkBO_IRCLoad.Checked = true;
            this.chkSpeedRamp.Checked = true;
            this.chkAutoWheel.Checked = true;
            this.chkBO_Speed.Checked = true;

            this.numupdownDiameter.Value = 1000;
            this.numupdownIRC.Value = 100;
            this.numupdownSpeed.Value = 0;

            // Covers the case where the checkbox was already checked and no CheckedChanged fired.
            this.SpeedChanged(this, EventArgs.Empty);
        }

        private void U16O_Diameter_ValueChanged(object sender, EventArgs e)
        {
            // Copies the device diameter into the display; that in turn fires
            // NumUpDownDiameter_ValueChanged, which writes the same value back.
            this.numupdownDiameter.SafeInvoke(() =>
            {
                this.numupdownDiameter.Value = this.ValuesBMSP.U16O_Diameter.Value;
            }, true, true);
        }


        private void NumUpDownDiameter_ValueChanged(object sender, EventArgs e)
        {
            this.ValuesBMSP.U16O_Diameter.Value = Convert.ToUInt16(this.numupdownDiameter.Value);
        }

        /// <summary>
        /// This is the inverse of NumUpDownIRC_ValueChanged: display = device * Y / X. Example:
        /// device 50 with X=1 and Y=2 shows 100. X is at least 1, so the division never sees zero.
        /// A rounded device value can read back just past the display's range (display 150 with
        /// X=1 and Y=4 sends 38, which reads back 152), so the display is held within its range.
        /// </summary>
        private void U08O_IRC_ValueChanged(object sender, EventArgs e)
        {
            // Setting numupdownIRC fires NumUpDownIRC_ValueChanged, which converts the shown value
            // back through the ratio and writes U08O_IRC.
            this.numupdownIRC.SafeInvokeTimeout(() =>
            {
                decimal val = this.ValuesBMSP.U08O_IRC.Value;
                val = val * this.numericUpDownGearRatioY.Value / this.numericUpDownGearRatioX.Value;
                this.numupdownIRC.Value = Math.Min(Math.Max(val, this.numupdownIRC.Minimum), this.numupdownIRC.Maximum);
            },1000);
        }
        /// <summary>
        /// Runs on edits to the IRC display and to either gear-ratio control, and converts display
        /// to device as display * X / Y. The device value is held within the display's own range.
        /// Example: display 100, X=1, Y=2 sends 50.
        /// </summary>
        private void NumUpDownIRC_ValueChanged(object sender, EventArgs e)
        {
            decimal val = this.numupdownIRC.Value * this.numericUpDownGearRatioX.Value / this.numericUpDownGearRatioY.Value;
            bool IsConstrained = false;
            if (val < this.numupdownIRC.Minimum)
            {
                val = this.numupdownIRC.Minimum;
                IsConstrained = true;
            }
            if (this.numupdownIRC.Maximum < val)
            {
                val = this.numupdownIRC.Maximum;
                IsConstrained = true;
            }
            // When the device value was clamped, the display is moved to match it instead of
            // writing the device. Example: display 30, X=1, Y=2 gives 15, clamped to 20; the
            // display becomes 40, which re-enters and sends 20. If even the clamped value cannot
            // be shown (X=10, Y=1, display 20 gives 200 → 150 → 15), ratio and display are reset
            // to 1/1 and 100.
            if (IsConstrained)
            {
                decimal checkval = val * this.numericUpDownGearRatioY.Value / this.numericUpDownGearRatioX.Value;
                if (checkval < this.numupdownIRC.Minimum || this.numupdownIRC.Maximum < checkval)
                {
                    this.numericUpDownGearRatioY.Value = 1;
                    this.numericUpDownGearRatioX.Value = 1;
                    this.numupdownIRC.Value = 100;
                    return;
                }
                this.numupdownIRC.Value = checkval;
                return;
            }
            // The clamp keeps val within 20..150, so the byte conversion stays in range;
            // Convert.ToByte rounds halves to even.
            this.ValuesBMSP.U08O_IRC.Value = Convert.ToByte(val);
        }

        private void btnSpeed_Click(object sender, EventArgs e)
        {
            this.numupdownSpeed.Value = ((Control)sender).Tag.ToDecimal();
        }

        private void SpeedChanged(object sender, EventArgs e)
        {
            // Only a user toggle of chkBO_Speed outside a running script enables or disables the
            // rest of the table. Process_AutoWheel then runs again, because enabling every control
            // would also unlock the diameter, IRC and ratio fields that auto mode keeps disabled.
            if (!this.ScriptParent.IsScriptRunning && sender == this.chkBO_Speed)
            {
                using (new SuspendDrawingUpdate(this.tableLayoutSpeed))
                {
                    this.tableLayoutSpeed.Controls.Cast<Control>().Where(x => x != this.chkBO_Speed).ForEach(x => x.Enabled = this.chkBO_Speed.Checked);
                    this.RampSpeed.Paused = !this.chkBO_Speed.Checked;
                    this.Process_AutoWheel(this, EventArgs.Empty);
                }
            }

            if (this.CommVZT.IsVZT3)
            {
                // BO_Speed is on only while the checkbox is checked and the speed is above zero:
                // checked with speed 0 gives false.
                this.SafeInvokeTimeout(() => { this.ValuesBMSP.BO_Speed.Value = (this.chkBO_Speed.Checked && this.ValuesBMSP.U08O_Speed.Value > 0); }, 1000);
            }
        }

        private void Process_AutoWheel(object sender, EventArgs e)
        {
            this.SafeInvoke(() =>
            {
                // Manual fields stay editable unless the auto-wheel checkbox is both visible and
                // checked.
                bool enabled = (!this.AutoWheel || (!this.chkAutoWheel.Checked));
                this.numupdownDiameter.Enabled = enabled;
                this.numupdownIRC.Enabled = enabled;
                this.tableLayoutGearRatio.Enabled = enabled;

                if (this.AutoWheel && this.chkAutoWheel.Checked && this.AutoWheel_Valid)
                {
                    // The diameter range is widened before any assignment so stored diameters
                    // outside 600..1300 are accepted.
                    this.numupdownDiameter.Minimum = 0;
                    this.numupdownDiameter.Maximum = 100000;

                    // The ratio is set before the IRC display, so NumUpDownIRC_ValueChanged
                    // converts the new IRC with the new ratio.
                    this.numericUpDownGearRatioX.Value = this.AutoWheelPrPomX;
                    this.numericUpDownGearRatioY.Value = this.AutoWheelPrPomY;

                    this.numupdownDiameter.Value = this.AutoWheelDiam;
                    this.numupdownIRC.Value = this.AutoWheelIRC;
                }
                else
                {
                    // Restoring the narrow range makes NumericUpDown clamp any wider auto-mode
                    // diameter, and the resulting ValueChanged sends the clamped value to the
                    // device.
                    this.numupdownDiameter.Minimum = 600;
                    this.numupdownDiameter.Maximum = 1300;
                }
            }, true, true);
        }
    }
}
