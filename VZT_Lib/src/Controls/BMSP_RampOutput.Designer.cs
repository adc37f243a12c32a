namespace VZT_Lib.Controls
{
    partial class BMSP_RampOutput
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BMSP_RampOutput));
            this.tableLayoutLoop = new System.Windows.Forms.TableLayoutPanel();
            this.chkOn = new VZT_Lib.Controls.BMSP_CheckBoxBinOut();
            this.labelUnits = new System.Windows.Forms.Label();
            this.comboUnits = new System.Windows.Forms.ComboBox();
            this.labelValue = new System.Windows.Forms.Label();
            this.numupdownValue = new BriviNo.Controls.NumericUpDownExt();
            this.labelActual = new System.Windows.Forms.Label();
            this.chkRamp = new System.Windows.Forms.CheckBox();
            this.numupdownRamp = new BriviNo.Controls.NumericUpDownExt();
            this.flowPresets = new System.Windows.Forms.FlowLayoutPanel();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutLoop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownRamp)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutLoop
            // 
            resources.ApplyResources(this.tableLayoutLoop, "tableLayoutLoop");
            this.tableLayoutLoop.Controls.Add(this.chkOn, 0, 0);
            this.tableLayoutLoop.Controls.Add(this.labelUnits, 1, 0);
            this.tableLayoutLoop.Controls.Add(this.comboUnits, 2, 0);
            this.tableLayoutLoop.Controls.Add(this.labelValue, 0, 1);
            this.tableLayoutLoop.Controls.Add(this.numupdownValue, 1, 1);
            this.tableLayoutLoop.Controls.Add(this.labelActual, 2, 1);
            this.tableLayoutLoop.Controls.Add(this.chkRamp, 0, 2);
            this.tableLayoutLoop.Controls.Add(this.numupdownRamp, 1, 2);
            this.tableLayoutLoop.Controls.Add(this.flowPresets, 0, 3);
            this.tableLayoutLoop.SetColumnSpan(this.flowPresets, 3);
            this.tableLayoutLoop.Name = "tableLayoutLoop";
            // 
            // chkOn
            // 
            resources.ApplyResources(this.chkOn, "chkOn");
            this.chkOn.Name = "chkOn";
            this.chkOn.CheckedChanged += new System.EventHandler(this.OnChanged);
            // 
            // labelUnits
            // 
            resources.ApplyResources(this.labelUnits, "labelUnits");
            this.labelUnits.Name = "labelUnits";
            // 
            // comboUnits
            // 
            this.comboUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboUnits.Name = "comboUnits";
            this.comboUnits.SelectedIndexChanged += new System.EventHandler(this.ComboUnits_SelectedIndexChanged);
            // 
            // labelValue
            // 
            resources.ApplyResources(this.labelValue, "labelValue");
            this.labelValue.Name = "labelValue";
            // 
            // numupdownValue
            // 
            this.numupdownValue.DecimalPlaces = 1;
            this.numupdownValue.Name = "numupdownValue";
            // 
            // labelActual
            // 
            resources.ApplyResources(this.labelActual, "labelActual");
            this.labelActual.Name = "labelActual";
            // 
            // chkRamp
            // 
            resources.ApplyResources(this.chkRamp, "chkRamp");
            this.chkRamp.Name = "chkRamp";
            // 
            // numupdownRamp
            // 
            this.numupdownRamp.DecimalPlaces = 1;
            this.numupdownRamp.Name = "numupdownRamp";
            // 
            // flowPresets
            // 
            resources.ApplyResources(this.flowPresets, "flowPresets");
            this.flowPresets.Name = "flowPresets";
            // 
            // BMSP_RampOutput
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutLoop);
            this.Name = "BMSP_RampOutput";
            this.tableLayoutLoop.ResumeLayout(false);
            this.tableLayoutLoop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownRamp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutLoop;
        private BMSP_CheckBoxBinOut chkOn;
        private System.Windows.Forms.Label labelUnits;
        private System.Windows.Forms.ComboBox comboUnits;
        private System.Windows.Forms.Label labelValue;
        private BriviNo.Controls.NumericUpDownExt numupdownValue;
        private System.Windows.Forms.Label labelActual;
        private System.Windows.Forms.CheckBox chkRamp;
        private BriviNo.Controls.NumericUpDownExt numupdownRamp;
        private System.Windows.Forms.FlowLayoutPanel flowPresets;
        private System.Windows.Forms.ToolTip tooltip;
    }
}
