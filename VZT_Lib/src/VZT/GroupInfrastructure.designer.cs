namespace VZT_Lib.VZT
{
    partial class GroupInfrastructure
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupInfrastructure));
            this.groupInfrastructure = new System.Windows.Forms.GroupBox();
            this.flowInfrastructure = new System.Windows.Forms.FlowLayoutPanel();
            this.rbtnLS = new BriviNo.Controls.RadioButtonEx();
            this.rbtnEVM = new BriviNo.Controls.RadioButtonEx();
            this.chkDampingSHP = new VZT_Lib.Controls.BMSP_CheckBoxBinOut();
            this.groupInfrastructure.SuspendLayout();
            this.flowInfrastructure.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupInfrastructure
            // 
            resources.ApplyResources(this.groupInfrastructure, "groupInfrastructure");
            this.groupInfrastructure.Controls.Add(this.flowInfrastructure);
            this.groupInfrastructure.Name = "groupInfrastructure";
            this.groupInfrastructure.TabStop = false;
            // 
            // flowInfrastructure
            // 
            resources.ApplyResources(this.flowInfrastructure, "flowInfrastructure");
            this.flowInfrastructure.Controls.Add(this.rbtnLS);
            this.flowInfrastructure.Controls.Add(this.rbtnEVM);
            this.flowInfrastructure.Controls.Add(this.chkDampingSHP);
            this.flowInfrastructure.Name = "flowInfrastructure";
            // 
            // rbtnLS
            // 
            resources.ApplyResources(this.rbtnLS, "rbtnLS");
            this.rbtnLS.Name = "rbtnLS";
            this.rbtnLS.CheckedChanged += new System.EventHandler(this.Infrastructure_CheckedChanged);
            // 
            // rbtnEVM
            // 
            resources.ApplyResources(this.rbtnEVM, "rbtnEVM");
            this.rbtnEVM.Name = "rbtnEVM";
            this.rbtnEVM.CheckedChanged += new System.EventHandler(this.Infrastructure_CheckedChanged);
            // 
            // chkDampingSHP
            // 
            resources.ApplyResources(this.chkDampingSHP, "chkDampingSHP");
            this.chkDampingSHP.Name = "chkDampingSHP";
            // 
            // GroupInfrastructure
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupInfrastructure);
            this.Name = "GroupInfrastructure";
            this.groupInfrastructure.ResumeLayout(false);
            this.groupInfrastructure.PerformLayout();
            this.flowInfrastructure.ResumeLayout(false);
            this.flowInfrastructure.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupInfrastructure;
        private System.Windows.Forms.FlowLayoutPanel flowInfrastructure;
        private BriviNo.Controls.RadioButtonEx rbtnLS;
        private BriviNo.Controls.RadioButtonEx rbtnEVM;
        private VZT_Lib.Controls.BMSP_CheckBoxBinOut chkDampingSHP;
    }
}
