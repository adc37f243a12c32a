/*
 * Base WinForms user control for VZT groups: it stores the communication object, script parent and
 * module context passed to Init, plus the value set passed to AttachValues, and lets subclasses
 * react through three empty virtual hooks. OnModeChanged is called from the Mode setter, from Init
 * and from OnLoad. A subclass therefore sees the current mode applied both when it is wired up and
 * when it is first shown.
 */
using System.Drawing;
using BriviNo;
using BriviNo.MAP.MAP_Module;
using System.ComponentModel;
using System.Windows.Forms;

using MAP_Module = BriviNo.MAP.MAP_Module;

namespace VZT_Lib.VZT
{
    /// <summary>
    /// Base group control for VZT panels
    /// </summary>
    public class Group__BaseVZT : MAP_Module.UserControlBase
    {
        #region --- Enums ---
        public enum EMode
        {
            VZTUI = 0,
            TZJ = 1,
        }
        #endregion // Enums

        #region --- Variables ---
        /// <summary>
        /// Matches the DefaultValue attribute on Mode, so the designer does not serialize the
        /// property while it keeps this value.
        /// </summary>
        private EMode __PROPERTY_Mode = EMode.VZTUI;
        private IContainer components;
        public ToolTip tooltip;
        #endregion // Variables

        #region --- Parameters ---
        /// <summary>
        /// Mode
        /// </summary>
        [DefaultValue(EMode.VZTUI)]
        public EMode Mode
        {
            get
            {
                return __PROPERTY_Mode;
            }
            set
            {
                // Assigning the current value does nothing, so OnModeChanged fires only on a real
                // change. The setter may run before Init, so the hook must allow CommVZT and the
                // other properties to still be null.
                if (__PROPERTY_Mode != value)
                {
                    __PROPERTY_Mode = value;
                    OnModeChanged();
                }
            }
        }
        #endregion // Parameters

        #region --- Properties ---
        /// <summary>
        /// CommVZT instance
        /// </summary>
        protected CommVZT CommVZT { get; private set; }

        /// <summary>
        /// Values (BMSP)
        /// </summary>
        protected CommVZT.ValuesBMSP ValuesBMSP { get; private set; }

        /// <summary>
        /// Script parent interface
        /// </summary>
        protected CyviMex.Scripting.IScriptParent ScriptParent { get; private set; }

        /// <summary>
        /// Module context interface
        /// </summary>
        protected MAP_Module.IModuleContext ModuleContext { get; private set; }
        #endregion // Properties

        #region --- Initialization (Code) ---
        public Group__BaseVZT()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init(CommVZT _CommVZT, CyviMex.Scripting.IScriptParent _ScriptParent, MAP_Module.IModuleContext _ModuleContext)
        {
            CommVZT = _CommVZT;
            ScriptParent = _ScriptParent;
            ModuleContext = _ModuleContext;
            // OnInit runs after all three properties are stored, and OnModeChanged follows it so
            // the mode is applied to freshly initialized state.
            OnInit();
            OnModeChanged();
        }

        /// <summary>
        /// Attach values
        /// </summary>
        public void AttachValues(CommVZT.ValuesBMSP _ValuesBMSP)
        {
            ValuesBMSP = _ValuesBMSP;
            OnAttachValues();
        }
        #endregion // Initialization (Code)

        #region --- Events ---
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Re-applies the mode once the control loads, whether or not Init or the setter has
            // already done so.
            OnModeChanged();
        }
        #endregion // Events

        #region --- Procedures ---
        protected virtual void OnInit() { }
        protected virtual void OnAttachValues() { }
        protected virtual void OnModeChanged() { }
        #endregion // Procedures

        #region --- Designer ---
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the shared tooltip owned by components, so Dispose releases it; the delays are
        /// in milliseconds.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tooltip = new ToolTip(components);
            SuspendLayout();
            //
            // tooltip
            //
            tooltip.AutomaticDelay = 100;
            tooltip.AutoPopDelay = 5000;
            tooltip.InitialDelay = 100;
            tooltip.ReshowDelay = 20;
            tooltip.ShowAlways = true;
            //
            // Group__BaseVZT
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "Group__Base";
            ResumeLayout(false);
        }
        #endregion // Designer
    }
}
