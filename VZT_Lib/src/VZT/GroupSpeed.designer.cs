namespace VZT_Lib.VZT
{
    partial class GroupSpeed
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupSpeed));
            this.groupVZT3_Speed = new System.Windows.Forms.GroupBox();
            this.tableLayoutSpeed = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutGearRatio = new System.Windows.Forms.TableLayoutPanel();
            this.numericUpDownGearRatioY = new BriviNo.Controls.NumericUpDownExt();
            this.numericUpDownGearRatioX = new BriviNo.Controls.NumericUpDownExt();
            this.labelSlash = new System.Windows.Forms.Label();
            this.labelIRCGearRatio = new System.Windows.Forms.Label();
            this.txtBI_IRC_CD = new CyviMex.Controls.BMSP_LabelBinIn();
            this.txtBI_IRC_AB = new CyviMex.Controls.BMSP_LabelBinIn();
            this.chkAutoWheel = new System.Windows.Forms.CheckBox();
            this.btnSpeed_01 = new System.Windows.Forms.Button();
            this.chkBO_IRCLoad = new VZT_Lib.Controls.BMSP_CheckBoxBinOut();
            this.btnSpeed_02 = new System.Windows.Forms.Button();
            this.btnSpeed_03 = new System.Windows.Forms.Button();
            this.btnSpeed_04 = new System.Windows.Forms.Button();
            this.btnSpeed_05 = new System.Windows.Forms.Button();
            this.btnSpeed_06 = new System.Windows.Forms.Button();
            this.btnSpeed_07 = new System.Windows.Forms.Button();
            this.btnSpeed_08 = new System.Windows.Forms.Button();
            this.btnSpeed_09 = new System.Windows.Forms.Button();
            this.btnSpeed_10 = new System.Windows.Forms.Button();
            this.btnSpeed_11 = new System.Windows.Forms.Button();
            this.btnSpeed_12 = new System.Windows.Forms.Button();
            this.labelIRC = new System.Windows.Forms.Label();
            this.labelDiam = new System.Windows.Forms.Label();
            this.labelSpeedActual = new System.Windows.Forms.Label();
            this.numupdownIRC = new BriviNo.Controls.NumericUpDownExt();
            this.numupdownDiameter = new BriviNo.Controls.NumericUpDownExt();
            this.numupdownSpeedRamp = new BriviNo.Controls.NumericUpDownExt();
            this.chkSpeedRamp = new System.Windows.Forms.CheckBox();
            this.numupdownSpeed = new BriviNo.Controls.NumericUpDownExt();
            this.chkBO_Speed = new VZT_Lib.Controls.BMSP_CheckBoxBinOut();
            this.labelSpeedRequired = new System.Windows.Forms.Label();
            this.tableLayoutDirection = new System.Windows.Forms.TableLayoutPanel();
            this.rbtnDir_B = new System.Windows.Forms.RadioButton();
            this.rbtnDir_A = new System.Windows.Forms.RadioButton();
            this.groupVZT3_Speed.SuspendLayout();
            this.tableLayoutSpeed.SuspendLayout();
            this.tableLayoutGearRatio.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearRatioY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearRatioX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownIRC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownDiameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownSpeedRamp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownSpeed)).BeginInit();
            this.tableLayoutDirection.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupVZT3_Speed
            // 
            resources.ApplyResources(this.groupVZT3_Speed, "groupVZT3_Speed");
            this.groupVZT3_Speed.Controls.Add(this.tableLayoutSpeed);
            this.groupVZT3_Speed.Name = "groupVZT3_Speed";
            this.groupVZT3_Speed.TabStop = false;
            // 
            // tableLayoutSpeed
            // 
            resources.ApplyResources(this.tableLayoutSpeed, "tableLayoutSpeed");
            this.tableLayoutSpeed.Controls.Add(this.tableLayoutGearRatio, 0, 9);
            this.tableLayoutSpeed.Controls.Add(this.txtBI_IRC_CD, 5, 10);
            this.tableLayoutSpeed.Controls.Add(this.txtBI_IRC_AB, 3, 10);
            this.tableLayoutSpeed.Controls.Add(this.chkAutoWheel, 0, 6);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_01, 1, 2);
            this.tableLayoutSpeed.Controls.Add(this.chkBO_IRCLoad, 0, 10);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_02, 2, 2);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_03, 3, 2);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_04, 4, 2);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_05, 5, 2);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_06, 6, 2);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_07, 1, 3);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_08, 2, 3);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_09, 3, 3);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_10, 4, 3);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_11, 5, 3);
            this.tableLayoutSpeed.Controls.Add(this.btnSpeed_12, 6, 3);
            this.tableLayoutSpeed.Controls.Add(this.labelIRC, 2, 7);
            this.tableLayoutSpeed.Controls.Add(this.labelDiam, 2, 6);
            this.tableLayoutSpeed.Controls.Add(this.labelSpeedActual, 5, 0);
            this.tableLayoutSpeed.Controls.Add(this.numupdownIRC, 5, 7);
            this.tableLayoutSpeed.Controls.Add(this.numupdownDiameter, 5, 6);
            this.tableLayoutSpeed.Controls.Add(this.numupdownSpeedRamp, 5, 5);
            this.tableLayoutSpeed.Controls.Add(this.chkSpeedRamp, 3, 5);
            this.tableLayoutSpeed.Controls.Add(this.numupdownSpeed, 5, 1);
            this.tableLayoutSpeed.Controls.Add(this.chkBO_Speed, 0, 0);
            this.tableLayoutSpeed.Controls.Add(this.labelSpeedRequired, 1, 1);
            this.tableLayoutSpeed.Controls.Add(this.tableLayoutDirection, 3, 4);
            this.tableLayoutSpeed.Name = "tableLayoutSpeed";
            // 
            // tableLayoutGearRatio
            // 
            resources.ApplyResources(this.tableLayoutGearRatio, "tableLayoutGearRatio");
            this.tableLayoutSpeed.SetColumnSpan(this.tableLayoutGearRatio, 8);
            this.tableLayoutGearRatio.Controls.Add(this.numericUpDownGearRatioY, 3, 0);
            this.tableLayoutGearRatio.Controls.Add(this.numericUpDownGearRatioX, 1, 0);
            this.tableLayoutGearRatio.Controls.Add(this.labelSlash, 2, 0);
            this.tableLayoutGearRatio.Controls.Add(this.labelIRCGearRatio, 0, 0);
            this.tableLayoutGearRatio.Name = "tableLayoutGearRatio";
            // 
            // numericUpDownGearRatioY
            // 
            resources.ApplyResources(this.numericUpDownGearRatioY, "numericUpDownGearRatioY");
            this.numericUpDownGearRatioY.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownGearRatioY.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGearRatioY.Name = "numericUpDownGearRatioY";
            this.numericUpDownGearRatioY.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGearRatioY.ValueChanged += new System.EventHandler(this.NumUpDownIRC_ValueChanged);
            // 
            // numericUpDownGearRatioX
            // 
            resources.ApplyResources(this.numericUpDownGearRatioX, "numericUpDownGearRatioX");
            this.numericUpDownGearRatioX.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownGearRatioX.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGearRatioX.Name = "numericUpDownGearRatioX";
            this.numericUpDownGearRatioX.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGearRatioX.ValueChanged += new System.EventHandler(this.NumUpDownIRC_ValueChanged);
            // 
            // labelSlash
            // 
            resources.ApplyResources(this.labelSlash, "labelSlash");
            this.labelSlash.Name = "labelSlash";
            // 
            // labelIRCGearRatio
            // 
            resources.ApplyResources(this.labelIRCGearRatio, "labelIRCGearRatio");
            this.labelIRCGearRatio.Name = "labelIRCGearRatio";
            // 
            // txtBI_IRC_CD
            // 
            resources.ApplyResources(this.txtBI_IRC_CD, "txtBI_IRC_CD");
            this.txtBI_IRC_CD.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutSpeed.SetColumnSpan(this.txtBI_IRC_CD, 2);
            this.txtBI_IRC_CD.Name = "txtBI_IRC_CD";
            this.tooltip.SetToolTip(this.txtBI_IRC_CD, resources.GetString("txtBI_IRC_CD.ToolTip"));
            this.txtBI_IRC_CD.ValueColorActive = System.Drawing.Color.Lime;
            this.txtBI_IRC_CD.ValueColorInactive = System.Drawing.SystemColors.Control;
            this.txtBI_IRC_CD.ValueColorInvalid = System.Drawing.SystemColors.Control;
            // 
            // txtBI_IRC_AB
            // 
            resources.ApplyResources(this.txtBI_IRC_AB, "txtBI_IRC_AB");
            this.txtBI_IRC_AB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutSpeed.SetColumnSpan(this.txtBI_IRC_AB, 2);
            this.txtBI_IRC_AB.Name = "txtBI_IRC_AB";
            this.tooltip.SetToolTip(this.txtBI_IRC_AB, resources.GetString("txtBI_IRC_AB.ToolTip"));
            this.txtBI_IRC_AB.ValueColorActive = System.Drawing.Color.Lime;
            this.txtBI_IRC_AB.ValueColorInactive = System.Drawing.SystemColors.Control;
            this.txtBI_IRC_AB.ValueColorInvalid = System.Drawing.SystemColors.Control;
            // 
            // chkAutoWheel
            // 
            this.tableLayoutSpeed.SetColumnSpan(this.chkAutoWheel, 2);
            resources.ApplyResources(this.chkAutoWheel, "chkAutoWheel");
            this.chkAutoWheel.Name = "chkAutoWheel";
            this.tooltip.SetToolTip(this.chkAutoWheel, resources.GetString("chkAutoWheel.ToolTip"));
            this.chkAutoWheel.CheckedChanged += new System.EventHandler(this.Process_AutoWheel);
            // 
            // btnSpeed_01
            // 
            resources.ApplyResources(this.btnSpeed_01, "btnSpeed_01");
            this.btnSpeed_01.Name = "btnSpeed_01";
            this.btnSpeed_01.Tag = "0";
            this.btnSpeed_01.UseVisualStyleBackColor = true;
            // 
            // chkBO_IRCLoad
            // 
            resources.ApplyResources(this.chkBO_IRCLoad, "chkBO_IRCLoad");
            this.tableLayoutSpeed.SetColumnSpan(this.chkBO_IRCLoad, 3);
            this.chkBO_IRCLoad.Name = "chkBO_IRCLoad";
            this.tooltip.SetToolTip(this.chkBO_IRCLoad, resources.GetString("chkBO_IRCLoad.ToolTip"));
            this.chkBO_IRCLoad.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_02
            // 
            resources.ApplyResources(this.btnSpeed_02, "btnSpeed_02");
            this.btnSpeed_02.Name = "btnSpeed_02";
            this.btnSpeed_02.Tag = "5";
            this.btnSpeed_02.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_03
            // 
            resources.ApplyResources(this.btnSpeed_03, "btnSpeed_03");
            this.btnSpeed_03.Name = "btnSpeed_03";
            this.btnSpeed_03.Tag = "10";
            this.btnSpeed_03.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_04
            // 
            resources.ApplyResources(this.btnSpeed_04, "btnSpeed_04");
            this.btnSpeed_04.Name = "btnSpeed_04";
            this.btnSpeed_04.Tag = "20";
            this.btnSpeed_04.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_05
            // 
            resources.ApplyResources(this.btnSpeed_05, "btnSpeed_05");
            this.btnSpeed_05.Name = "btnSpeed_05";
            this.btnSpeed_05.Tag = "40";
            this.btnSpeed_05.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_06
            // 
            resources.ApplyResources(this.btnSpeed_06, "btnSpeed_06");
            this.btnSpeed_06.Name = "btnSpeed_06";
            this.btnSpeed_06.Tag = "60";
            this.btnSpeed_06.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_07
            // 
            resources.ApplyResources(this.btnSpeed_07, "btnSpeed_07");
            this.btnSpeed_07.Name = "btnSpeed_07";
            this.btnSpeed_07.Tag = "80";
            this.btnSpeed_07.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_08
            // 
            resources.ApplyResources(this.btnSpeed_08, "btnSpeed_08");
            this.btnSpeed_08.Name = "btnSpeed_08";
            this.btnSpeed_08.Tag = "100";
            this.btnSpeed_08.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_09
            // 
            resources.ApplyResources(this.btnSpeed_09, "btnSpeed_09");
            this.btnSpeed_09.Name = "btnSpeed_09";
            this.btnSpeed_09.Tag = "120";
            this.btnSpeed_09.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_10
            // 
            resources.ApplyResources(this.btnSpeed_10, "btnSpeed_10");
            this.btnSpeed_10.Name = "btnSpeed_10";
            this.btnSpeed_10.Tag = "140";
            this.btnSpeed_10.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_11
            // 
            resources.ApplyResources(this.btnSpeed_11, "btnSpeed_11");
            this.btnSpeed_11.Name = "btnSpeed_11";
            this.btnSpeed_11.Tag = "160";
            this.btnSpeed_11.UseVisualStyleBackColor = true;
            // 
            // btnSpeed_12
            // 
            resources.ApplyResources(this.btnSpeed_12, "btnSpeed_12");
            this.btnSpeed_12.Name = "btnSpeed_12";
            this.btnSpeed_12.Tag = "180";
            this.btnSpeed_12.UseVisualStyleBackColor = true;
            // 
            // labelIRC
            // 
            resources.ApplyResources(this.labelIRC, "labelIRC");
            this.tableLayoutSpeed.SetColumnSpan(this.labelIRC, 3);
            this.labelIRC.Name = "labelIRC";
            // 
            // labelDiam
            // 
            resources.ApplyResources(this.labelDiam, "labelDiam");
            this.tableLayoutSpeed.SetColumnSpan(this.labelDiam, 3);
            this.labelDiam.Name = "labelDiam";
            // 
            // labelSpeedActual
            // 
            resources.ApplyResources(this.labelSpeedActual, "labelSpeedActual");
            this.tableLayoutSpeed.SetColumnSpan(this.labelSpeedActual, 2);
            this.labelSpeedActual.Name = "labelSpeedActual";
            this.tooltip.SetToolTip(this.labelSpeedActual, resources.GetString("labelSpeedActual.ToolTip"));
            // 
            // numupdownIRC
            // 
            resources.ApplyResources(this.numupdownIRC, "numupdownIRC");
            this.tableLayoutSpeed.SetColumnSpan(this.numupdownIRC, 2);
            this.numupdownIRC.Maximum = new decimal(new int[] {
            150,
            0,
            0,
            0});
            this.numupdownIRC.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numupdownIRC.Name = "numupdownIRC";
            this.tooltip.SetToolTip(this.numupdownIRC, resources.GetString("numupdownIRC.ToolTip"));
            this.numupdownIRC.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numupdownIRC.ValueChanged += new System.EventHandler(this.NumUpDownIRC_ValueChanged);
            // 
            // numupdownDiameter
            // 
            resources.ApplyResources(this.numupdownDiameter, "numupdownDiameter");
            this.tableLayoutSpeed.SetColumnSpan(this.numupdownDiameter, 2);
            this.numupdownDiameter.Maximum = new decimal(new int[] {
            1300,
            0,
            0,
            0});
            this.numupdownDiameter.Minimum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numupdownDiameter.Name = "numupdownDiameter";
            this.tooltip.SetToolTip(this.numupdownDiameter, resources.GetString("numupdownDiameter.ToolTip"));
            this.numupdownDiameter.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numupdownDiameter.ValueChanged += new System.EventHandler(this.NumUpDownDiameter_ValueChanged);
            // 
            // numupdownSpeedRamp
            // 
            this.tableLayoutSpeed.SetColumnSpan(this.numupdownSpeedRamp, 2);
            this.numupdownSpeedRamp.DecimalPlaces = 1;
            resources.ApplyResources(this.numupdownSpeedRamp, "numupdownSpeedRamp");
            this.numupdownSpeedRamp.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numupdownSpeedRamp.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numupdownSpeedRamp.Name = "numupdownSpeedRamp";
            this.tooltip.SetToolTip(this.numupdownSpeedRamp, resources.GetString("numupdownSpeedRamp.ToolTip"));
            this.numupdownSpeedRamp.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // chkSpeedRamp
            // 
            resources.ApplyResources(this.chkSpeedRamp, "chkSpeedRamp");
            this.tableLayoutSpeed.SetColumnSpan(this.chkSpeedRamp, 2);
            this.chkSpeedRamp.Name = "chkSpeedRamp";
            this.tooltip.SetToolTip(this.chkSpeedRamp, resources.GetString("chkSpeedRamp.ToolTip"));
            this.chkSpeedRamp.UseVisualStyleBackColor = true;
            // 
            // numupdownSpeed
            // 
            this.tableLayoutSpeed.SetColumnSpan(this.numupdownSpeed, 2);
            resources.ApplyResources(this.numupdownSpeed, "numupdownSpeed");
            this.numupdownSpeed.Maximum = new decimal(new int[] {
            220,
            0,
            0,
            0});
            this.numupdownSpeed.Name = "numupdownSpeed";
            this.tooltip.SetToolTip(this.numupdownSpeed, resources.GetString("numupdownSpeed.ToolTip"));
            this.numupdownSpeed.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // chkBO_Speed
            // 
            resources.ApplyResources(this.chkBO_Speed, "chkBO_Speed");
            this.tableLayoutSpeed.SetColumnSpan(this.chkBO_Speed, 5);
            this.chkBO_Speed.Name = "chkBO_Speed";
            this.tooltip.SetToolTip(this.chkBO_Speed, resources.GetString("chkBO_Speed.ToolTip"));
            this.chkBO_Speed.UseVisualStyleBackColor = true;
            this.chkBO_Speed.CheckedChanged += new System.EventHandler(this.SpeedChanged);
            // 
            // labelSpeedRequired
            // 
            resources.ApplyResources(this.labelSpeedRequired, "labelSpeedRequired");
            this.tableLayoutSpeed.SetColumnSpan(this.labelSpeedRequired, 4);
            this.labelSpeedRequired.Name = "labelSpeedRequired";
            // 
            // tableLayoutDirection
            // 
            resources.ApplyResources(this.tableLayoutDirection, "tableLayoutDirection");
            this.tableLayoutSpeed.SetColumnSpan(this.tableLayoutDirection, 4);
            this.tableLayoutDirection.Controls.Add(this.rbtnDir_B, 1, 0);
            this.tableLayoutDirection.Controls.Add(this.rbtnDir_A, 0, 0);
            this.tableLayoutDirection.Name = "tableLayoutDirection";
            // 
            // rbtnDir_B
            // 
            resources.ApplyResources(this.rbtnDir_B, "rbtnDir_B");
            this.rbtnDir_B.Name = "rbtnDir_B";
            this.tooltip.SetToolTip(this.rbtnDir_B, resources.GetString("rbtnDir_B.ToolTip"));
            this.rbtnDir_B.UseVisualStyleBackColor = true;
            // 
            // rbtnDir_A
            // 
            resources.ApplyResources(this.rbtnDir_A, "rbtnDir_A");
            this.rbtnDir_A.Name = "rbtnDir_A";
            this.tooltip.SetToolTip(this.rbtnDir_A, resources.GetString("rbtnDir_A.ToolTip"));
            this.rbtnDir_A.UseVisualStyleBackColor = true;
            // 
            // GroupSpeed
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupVZT3_Speed);
            this.Name = "GroupSpeed";
            this.groupVZT3_Speed.ResumeLayout(false);
            this.groupVZT3_Speed.PerformLayout();
            this.tableLayoutSpeed.ResumeLayout(false);
            this.tableLayoutSpeed.PerformLayout();
            this.tableLayoutGearRatio.ResumeLayout(false);
            this.tableLayoutGearRatio.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearRatioY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearRatioX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownIRC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownDiameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownSpeedRamp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numupdownSpeed)).EndInit();
            this.tableLayoutDirection.ResumeLayout(false);
            this.tableLayoutDirection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupVZT3_Speed;
        private System.Windows.Forms.TableLayoutPanel tableLayoutSpeed;
        private System.Windows.Forms.Button btnSpeed_01;
        private System.Windows.Forms.Button btnSpeed_02;
        private System.Windows.Forms.Button btnSpeed_03;
        private System.Windows.Forms.Button btnSpeed_04;
        private System.Windows.Forms.Button btnSpeed_05;
        private System.Windows.Forms.Button btnSpeed_06;
        private System.Windows.Forms.Button btnSpeed_07;
        private System.Windows.Forms.Button btnSpeed_08;
        private System.Windows.Forms.Button btnSpeed_09;
        private System.Windows.Forms.Button btnSpeed_10;
        private System.Windows.Forms.Button btnSpeed_11;
        private System.Windows.Forms.Button btnSpeed_12;
        private System.Windows.Forms.Label labelIRC;
        private System.Windows.Forms.Label labelDiam;
        private System.Windows.Forms.Label labelSpeedActual;
        private BriviNo.Controls.NumericUpDownExt numupdownIRC;
        private BriviNo.Controls.NumericUpDownExt numupdownDiameter;
        private BriviNo.Controls.NumericUpDownExt numupdownSpeedRamp;
        private System.Windows.Forms.CheckBox chkSpeedRamp;
        private BriviNo.Controls.NumericUpDownExt numupdownSpeed;
        private Controls.BMSP_CheckBoxBinOut chkBO_Speed;
        private System.Windows.Forms.Label labelSpeedRequired;
        private System.Windows.Forms.TableLayoutPanel tableLayoutDirection;
        private System.Windows.Forms.RadioButton rbtnDir_B;
        private System.Windows.Forms.RadioButton rbtnDir_A;
        private CyviMex.Controls.BMSP_LabelBinIn txtBI_IRC_CD;
        private CyviMex.Controls.BMSP_LabelBinIn txtBI_IRC_AB;
        private Controls.BMSP_CheckBoxBinOut chkBO_IRCLoad;
        private System.Windows.Forms.CheckBox chkAutoWheel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutGearRatio;
        private BriviNo.Controls.NumericUpDownExt numericUpDownGearRatioY;
        private BriviNo.Controls.NumericUpDownExt numericUpDownGearRatioX;
        private System.Windows.Forms.Label labelSlash;
        private System.Windows.Forms.Label labelIRCGearRatio;
    }

}
