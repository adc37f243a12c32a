namespace VZTUI {
    partial class Form_VZTUI {
        /// <summary>
        /// Vyžaduje se proměnná návrháře.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Kód generovaný pomocí Návrháře Windows Form

        /// <summary>
        /// Metoda vyžadovaná pro podporu Návrháře - neupravujte
        /// obsah této metody v editoru kódu.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_VZTUI));
            this.mainmenu = new System.Windows.Forms.MenuStrip();
            this.menuitemTS_File = new System.Windows.Forms.ToolStripMenuItem();
            this.menuitemTS_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuitemTS_Settings = new System.Windows.Forms.ToolStripMenuItem();
            this.menuitemTS_ChooseATM = new System.Windows.Forms.ToolStripMenuItem();
            this.textTS_Version = new System.Windows.Forms.ToolStripTextBox();
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.comboTS_Scripts = new System.Windows.Forms.ToolStripComboBox();
            this.btnTS_ScriptRunStep = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptStepFwd = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptStepBack = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptPauseDefault = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptPause = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptStop = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptRun = new System.Windows.Forms.ToolStripButton();
            this.btnTS_ScriptEnableGUI = new System.Windows.Forms.ToolStripButton();
            this.separator_Script = new System.Windows.Forms.ToolStripSeparator();
            this.labelTS_ScriptTimeLeft = new System.Windows.Forms.ToolStripLabel();
            this.labelTS_ScriptProgress = new System.Windows.Forms.ToolStripLabel();
            this.separator_LS_EVM = new System.Windows.Forms.ToolStripSeparator();
            this.labelTS_LS = new System.Windows.Forms.ToolStripLabel();
            this.labelTS_EVM = new System.Windows.Forms.ToolStripLabel();
            this.statusbar = new System.Windows.Forms.StatusStrip();
            this.labelTS_Comm = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelTS_CommBMSP = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelTS_StateVZT = new System.Windows.Forms.ToolStripStatusLabel();
            this.separator_ATM = new System.Windows.Forms.ToolStripSeparator();
            this.labelTS_ATM = new System.Windows.Forms.ToolStripStatusLabel();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayout_FormVZTUI = new System.Windows.Forms.FlowLayoutPanel();
            this.GroupSpeed = new VZT_Lib.VZT.GroupSpeed();
            this.GroupInfrastructure = new VZT_Lib.VZT.GroupInfrastructure();
            this.groupLoops = new System.Windows.Forms.GroupBox();
            this.RampOutput2 = new VZT_Lib.Controls.BMSP_RampOutput();
            this.labelSeparatorLoops = new System.Windows.Forms.Label();
            this.RampOutput1 = new VZT_Lib.Controls.BMSP_RampOutput();
            this.mainmenu.SuspendLayout();
            this.toolbar.SuspendLayout();
            this.statusbar.SuspendLayout();
            this.flowLayout_FormVZTUI.SuspendLayout();
            this.groupLoops.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainmenu
            // 
            this.mainmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuitemTS_File,
            this.menuitemTS_Settings,
            this.textTS_Version});
            resources.ApplyResources(this.mainmenu, "mainmenu");
            this.mainmenu.Name = "mainmenu";
            // 
            // menuitemTS_File
            // 
            this.menuitemTS_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuitemTS_Exit});
            this.menuitemTS_File.Name = "menuitemTS_File";
            resources.ApplyResources(this.menuitemTS_File, "menuitemTS_File");
            // 
            // menuitemTS_Exit
            // 
            this.menuitemTS_Exit.Name = "menuitemTS_Exit";
            resources.ApplyResources(this.menuitemTS_Exit, "menuitemTS_Exit");
            this.menuitemTS_Exit.Click += new System.EventHandler(this.menuitemTS_Exit_Click);
            // 
            // menuitemTS_Settings
            // 
            this.menuitemTS_Settings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuitemTS_ChooseATM});
            this.menuitemTS_Settings.Name = "menuitemTS_Settings";
            resources.ApplyResources(this.menuitemTS_Settings, "menuitemTS_Settings");
            // 
            // menuitemTS_ChooseATM
            // 
            this.menuitemTS_ChooseATM.Name = "menuitemTS_ChooseATM";
            resources.ApplyResources(this.menuitemTS_ChooseATM, "menuitemTS_ChooseATM");
            this.menuitemTS_ChooseATM.DropDownOpening += new System.EventHandler(this.menuitemTS_ChooseATM_DropDownOpening);
            // 
            // textTS_Version
            // 
            this.textTS_Version.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.textTS_Version.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.textTS_Version.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.textTS_Version.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textTS_Version.CausesValidation = false;
            resources.ApplyResources(this.textTS_Version, "textTS_Version");
            this.textTS_Version.Margin = new System.Windows.Forms.Padding(1, 0, 6, 0);
            this.textTS_Version.Name = "textTS_Version";
            this.textTS_Version.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.textTS_Version.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.textTS_Version.ReadOnly = true;
            this.textTS_Version.ShortcutsEnabled = false;
            // 
            // toolbar
            // 
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.comboTS_Scripts,
            this.btnTS_ScriptRunStep,
            this.btnTS_ScriptStepFwd,
            this.btnTS_ScriptStepBack,
            this.btnTS_ScriptPauseDefault,
            this.btnTS_ScriptPause,
            this.btnTS_ScriptStop,
            this.btnTS_ScriptRun,
            this.btnTS_ScriptEnableGUI,
            this.separator_Script,
            this.labelTS_ScriptTimeLeft,
            this.labelTS_ScriptProgress,
            this.separator_LS_EVM,
            this.labelTS_LS,
            this.labelTS_EVM});
            resources.ApplyResources(this.toolbar, "toolbar");
            this.toolbar.Name = "toolbar";
            // 
            // comboTS_Scripts
            // 
            this.comboTS_Scripts.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.comboTS_Scripts.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboTS_Scripts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTS_Scripts.Name = "comboTS_Scripts";
            resources.ApplyResources(this.comboTS_Scripts, "comboTS_Scripts");
            this.comboTS_Scripts.SelectedIndexChanged += new System.EventHandler(this.comboTS_Scripts_SelectedIndexChanged);
            // 
            // btnTS_ScriptRunStep
            // 
            this.btnTS_ScriptRunStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptRunStep.Image = global::VZTUI.Properties.Resources.Script_RunStep;
            resources.ApplyResources(this.btnTS_ScriptRunStep, "btnTS_ScriptRunStep");
            this.btnTS_ScriptRunStep.Name = "btnTS_ScriptRunStep";
            this.btnTS_ScriptRunStep.Click += new System.EventHandler(this.btnTS_ScriptRunStep_Click);
            // 
            // btnTS_ScriptStepFwd
            // 
            this.btnTS_ScriptStepFwd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptStepFwd.Image = global::VZTUI.Properties.Resources.Script_StepFwd;
            resources.ApplyResources(this.btnTS_ScriptStepFwd, "btnTS_ScriptStepFwd");
            this.btnTS_ScriptStepFwd.Name = "btnTS_ScriptStepFwd";
            this.btnTS_ScriptStepFwd.Click += new System.EventHandler(this.btnTS_ScriptStepFwd_Click);
            // 
            // btnTS_ScriptStepBack
            // 
            this.btnTS_ScriptStepBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptStepBack.Image = global::VZTUI.Properties.Resources.Script_StepBack;
            resources.ApplyResources(this.btnTS_ScriptStepBack, "btnTS_ScriptStepBack");
            this.btnTS_ScriptStepBack.Name = "btnTS_ScriptStepBack";
            this.btnTS_ScriptStepBack.Click += new System.EventHandler(this.btnTS_ScriptStepBack_Click);
            // 
            // btnTS_ScriptPauseDefault
            // 
            this.btnTS_ScriptPauseDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptPauseDefault.Image = global::VZTUI.Properties.Resources.Script_PauseDefault;
            resources.ApplyResources(this.btnTS_ScriptPauseDefault, "btnTS_ScriptPauseDefault");
            this.btnTS_ScriptPauseDefault.Name = "btnTS_ScriptPauseDefault";
            this.btnTS_ScriptPauseDefault.Click += new System.EventHandler(this.btnTS_ScriptPause_Click);
            // 
            // btnTS_ScriptPause
            // 
            this.btnTS_ScriptPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptPause.Image = global::VZTUI.Properties.Resources.Script_Pause;
            resources.ApplyResources(this.btnTS_ScriptPause, "btnTS_ScriptPause");
            this.btnTS_ScriptPause.Name = "btnTS_ScriptPause";
            this.btnTS_ScriptPause.Click += new System.EventHandler(this.btnTS_ScriptPause_Click);
            // 
            // btnTS_ScriptStop
            // 
            this.btnTS_ScriptStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptStop.Image = global::VZTUI.Properties.Resources.Script_Stop;
            resources.ApplyResources(this.btnTS_ScriptStop, "btnTS_ScriptStop");
            this.btnTS_ScriptStop.Name = "btnTS_ScriptStop";
            this.btnTS_ScriptStop.Click += new System.EventHandler(this.btnTS_ScriptStop_Click);
            // 
            // btnTS_ScriptRun
            // 
            resources.ApplyResources(this.btnTS_ScriptRun, "btnTS_ScriptRun");
            this.btnTS_ScriptRun.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTS_ScriptRun.Image = global::VZTUI.Properties.Resources.Script_Run;
            this.btnTS_ScriptRun.Name = "btnTS_ScriptRun";
            this.btnTS_ScriptRun.Click += new System.EventHandler(this.btnTS_ScriptRun_Click);
            // 
            // btnTS_ScriptEnableGUI
            // 
            this.btnTS_ScriptEnableGUI.CheckOnClick = true;
            this.btnTS_ScriptEnableGUI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.btnTS_ScriptEnableGUI, "btnTS_ScriptEnableGUI");
            this.btnTS_ScriptEnableGUI.Name = "btnTS_ScriptEnableGUI";
            this.btnTS_ScriptEnableGUI.CheckedChanged += new System.EventHandler(this.btnTS_ScriptEnableGUI_CheckedChanged);
            // 
            // separator_Script
            // 
            this.separator_Script.Name = "separator_Script";
            resources.ApplyResources(this.separator_Script, "separator_Script");
            // 
            // labelTS_ScriptTimeLeft
            // 
            resources.ApplyResources(this.labelTS_ScriptTimeLeft, "labelTS_ScriptTimeLeft");
            this.labelTS_ScriptTimeLeft.Name = "labelTS_ScriptTimeLeft";
            // 
            // labelTS_ScriptProgress
            // 
            this.labelTS_ScriptProgress.Name = "labelTS_ScriptProgress";
            resources.ApplyResources(this.labelTS_ScriptProgress, "labelTS_ScriptProgress");
            // 
            // separator_LS_EVM
            // 
            this.separator_LS_EVM.Name = "separator_LS_EVM";
            resources.ApplyResources(this.separator_LS_EVM, "separator_LS_EVM");
            // 
            // labelTS_LS
            // 
            resources.ApplyResources(this.labelTS_LS, "labelTS_LS");
            this.labelTS_LS.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.labelTS_LS.Name = "labelTS_LS";
            this.labelTS_LS.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            // 
            // labelTS_EVM
            // 
            resources.ApplyResources(this.labelTS_EVM, "labelTS_EVM");
            this.labelTS_EVM.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.labelTS_EVM.Name = "labelTS_EVM";
            this.labelTS_EVM.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            // 
            // statusbar
            // 
            this.statusbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelTS_Comm,
            this.labelTS_CommBMSP,
            this.labelTS_StateVZT,
            this.separator_ATM,
            this.labelTS_ATM});
            resources.ApplyResources(this.statusbar, "statusbar");
            this.statusbar.Name = "statusbar";
            this.statusbar.ShowItemToolTips = true;
            this.statusbar.SizingGrip = false;
            // 
            // labelTS_Comm
            // 
            resources.ApplyResources(this.labelTS_Comm, "labelTS_Comm");
            this.labelTS_Comm.AutoToolTip = true;
            this.labelTS_Comm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelTS_Comm.Name = "labelTS_Comm";
            // 
            // labelTS_CommBMSP
            // 
            resources.ApplyResources(this.labelTS_CommBMSP, "labelTS_CommBMSP");
            this.labelTS_CommBMSP.BackColor = System.Drawing.SystemColors.Control;
            this.labelTS_CommBMSP.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.labelTS_CommBMSP.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.labelTS_CommBMSP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelTS_CommBMSP.Margin = new System.Windows.Forms.Padding(0, 3, 1, 2);
            this.labelTS_CommBMSP.Name = "labelTS_CommBMSP";
            // 
            // labelTS_StateVZT
            // 
            resources.ApplyResources(this.labelTS_StateVZT, "labelTS_StateVZT");
            this.labelTS_StateVZT.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelTS_StateVZT.Name = "labelTS_StateVZT";
            this.labelTS_StateVZT.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // separator_ATM
            // 
            this.separator_ATM.Name = "separator_ATM";
            resources.ApplyResources(this.separator_ATM, "separator_ATM");
            // 
            // labelTS_ATM
            // 
            this.labelTS_ATM.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelTS_ATM.Name = "labelTS_ATM";
            this.labelTS_ATM.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            resources.ApplyResources(this.labelTS_ATM, "labelTS_ATM");
            // 
            // tooltip
            // 
            this.tooltip.AutomaticDelay = 100;
            this.tooltip.AutoPopDelay = 5000;
            this.tooltip.InitialDelay = 100;
            this.tooltip.ReshowDelay = 20;
            this.tooltip.ShowAlways = true;
            // 
            // flowLayout_FormVZTUI
            // 
            resources.ApplyResources(this.flowLayout_FormVZTUI, "flowLayout_FormVZTUI");
            this.flowLayout_FormVZTUI.Controls.Add(this.GroupSpeed);
            this.flowLayout_FormVZTUI.Controls.Add(this.GroupInfrastructure);
            this.flowLayout_FormVZTUI.Controls.Add(this.groupLoops);
            this.flowLayout_FormVZTUI.Name = "flowLayout_FormVZTUI";
            // 
            // GroupSpeed
            // 
            resources.ApplyResources(this.GroupSpeed, "GroupSpeed");
            this.GroupSpeed.AutoWheel = false;
            this.GroupSpeed.GearRatio = false;
            this.GroupSpeed.Name = "GroupSpeed";
            this.GroupSpeed.TabStop = false;
            // 
            // GroupInfrastructure
            // 
            resources.ApplyResources(this.GroupInfrastructure, "GroupInfrastructure");
            this.GroupInfrastructure.Name = "GroupInfrastructure";
            // 
            // groupLoops
            // 
            resources.ApplyResources(this.groupLoops, "groupLoops");
            this.groupLoops.Controls.Add(this.RampOutput2);
            this.groupLoops.Controls.Add(this.labelSeparatorLoops);
            this.groupLoops.Controls.Add(this.RampOutput1);
            this.groupLoops.Name = "groupLoops";
            this.groupLoops.TabStop = false;
            // 
            // RampOutput2
            // 
            resources.ApplyResources(this.RampOutput2, "RampOutput2");
            this.RampOutput2.HaveValid = true;
            this.RampOutput2.Name = "RampOutput2";
            this.RampOutput2.RampIncrement = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.RampOutput2.RampMaximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.RampOutput2.RampMinimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.RampOutput2.ValueIncrement = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // labelSeparatorLoops
            // 
            this.labelSeparatorLoops.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelSeparatorLoops, "labelSeparatorLoops");
            this.labelSeparatorLoops.Name = "labelSeparatorLoops";
            // 
            // RampOutput1
            // 
            resources.ApplyResources(this.RampOutput1, "RampOutput1");
            this.RampOutput1.HaveValid = true;
            this.RampOutput1.Name = "RampOutput1";
            this.RampOutput1.RampIncrement = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.RampOutput1.RampMaximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.RampOutput1.RampMinimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.RampOutput1.ValueIncrement = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // Form_VZTUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Composited = false;
            this.Controls.Add(this.flowLayout_FormVZTUI);
            this.Controls.Add(this.statusbar);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.mainmenu);
            this.DoubleBuffered = true;
            this.Name = "Form_VZTUI";
            this.mainmenu.ResumeLayout(false);
            this.mainmenu.PerformLayout();
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.statusbar.ResumeLayout(false);
            this.statusbar.PerformLayout();
            this.flowLayout_FormVZTUI.ResumeLayout(false);
            this.flowLayout_FormVZTUI.PerformLayout();
            this.groupLoops.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip mainmenu;
        private System.Windows.Forms.ToolStripMenuItem menuitemTS_File;
        private System.Windows.Forms.ToolStripMenuItem menuitemTS_Exit;
        public System.Windows.Forms.ToolStripMenuItem menuitemTS_Settings;
        private System.Windows.Forms.ToolStripMenuItem menuitemTS_ChooseATM;
        private System.Windows.Forms.ToolStripTextBox textTS_Version;
        public System.Windows.Forms.ToolStrip toolbar;
        protected System.Windows.Forms.StatusStrip statusbar;
        private System.Windows.Forms.ToolStripStatusLabel labelTS_Comm;
        private System.Windows.Forms.ToolStripStatusLabel labelTS_CommBMSP;
        public System.Windows.Forms.ToolTip tooltip;
        private System.Windows.Forms.ToolStripSeparator separator_ATM;
        protected System.Windows.Forms.ToolStripComboBox comboTS_Scripts;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptRun;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptPause;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptStepBack;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptStepFwd;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptStop;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptEnableGUI;
        private System.Windows.Forms.ToolStripLabel labelTS_ScriptProgress;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptPauseDefault;
        private System.Windows.Forms.ToolStripButton btnTS_ScriptRunStep;
        private System.Windows.Forms.ToolStripSeparator separator_Script;
        private System.Windows.Forms.ToolStripLabel labelTS_ScriptTimeLeft;
        private System.Windows.Forms.ToolStripStatusLabel labelTS_ATM;
        private System.Windows.Forms.ToolStripStatusLabel labelTS_StateVZT;
        protected System.Windows.Forms.ToolStripSeparator separator_LS_EVM;
        protected System.Windows.Forms.ToolStripLabel labelTS_LS;
        protected System.Windows.Forms.ToolStripLabel labelTS_EVM;
        private System.Windows.Forms.FlowLayoutPanel flowLayout_FormVZTUI;
        private VZT_Lib.VZT.GroupSpeed GroupSpeed;
        private VZT_Lib.VZT.GroupInfrastructure GroupInfrastructure;
        private System.Windows.Forms.GroupBox groupLoops;
        private VZT_Lib.Controls.BMSP_RampOutput RampOutput2;
        private System.Windows.Forms.Label labelSeparatorLoops;
        private VZT_Lib.Controls.BMSP_RampOutput RampOutput1;
    }
}
