/*
 * Builds a base Windows Forms form that adds message box helpers bound to the form, per-key
 * shortcuts and a custom tab order. Shortcuts live in a list with at most one entry per key
 * combination, and OnKeyDown runs the matching synchronous action or awaits the asynchronous task.
 * ProcessCmdKey walks TabOrderList on Tab and Shift+Tab, and on Enter for controls in
 * TabOnEnterList, wrapping at both ends and skipping controls that cannot take focus. Derived
 * forms fill these lists through the protected Set methods. When Composited is on, window creation
 * adds a style for composited painting, and F1 help requests raised during key processing are
 * filtered.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

namespace BriviNo.MAP.MAP_Module
{
    public class FormBase : Form
    {
        public static readonly Color
            color_Active = Color.Lime,
            color_Passive = SystemColors.Control,
            color_Warning = Color.Yellow,
            color_Error = Color.Red,
            color_On = Color.Lime,
            color_Off = Color.Red;
        /// <summary>
        /// Reads and writes a property named "Language" through TypeDescriptor rather than a Form
        /// member. Its value is converted by CultureInfoConverterMAP and kept out of designer
        /// serialization.
        /// </summary>
        [TypeConverter(typeof(CultureInfoConverterMAP))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CultureInfo LanguageMAP
        {
            get { return TypeDescriptor.GetProperties(this)["Language"].GetValue(this) as CultureInfo; }
            set { TypeDescriptor.GetProperties(this)["Language"].SetValue(this, value); }
        }
        public bool HelpRequestedDefaultMAP { get; set; } = true;
        /// <summary>
        /// CreateParams is read when the window handle is created, so changing this later affects
        /// only a window created afterwards.
        /// </summary>
        [DefaultValue(true)]
        public bool Composited { get; set; } = true;
        /// <summary>
        /// UpdateKeyShortCut nulls the handler it is not given, so an entry keeps either Action or
        /// Task, not both.
        /// </summary>
        class KeyShortCut
        {
            public Keys KeyData;
            public Func<Task> Task;
            public Action Action;
        }
        readonly List<KeyShortCut> KeyShortCuts = new List<KeyShortCut>();
        readonly List<Control> TabOrderList = new List<Control>();
        readonly List<Control> TabOnEnterList = new List<Control>();
        private bool SuppressOnHelpRequested;
        protected string DefaultMessageBoxCaption = string.Empty;
        public FormBase()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Composited painting draws the form and all its child controls together in one buffered
        /// pass, which reduces flicker. The designer gets the unmodified parameters.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                if (DesignMode)
                    return base.CreateParams;
                var retval = base.CreateParams;
                if (Composited)
                    retval.ExStyle |= 0x02000000;// WS_EX_COMPOSITED
                return retval;
            }
        }

        /// <summary>
        /// A null caption falls back to DefaultMessageBoxCaption; the box is owned by this form.
        /// </summary>
        public DialogResult MessageBox(string _Text, string _Caption = null, MessageBoxButtons _Buttons = MessageBoxButtons.OK, MessageBoxIcon _Icon = MessageBoxIcon.Information, MessageBoxDefaultButton _DefaultButton = MessageBoxDefaultButton.Button1)
        {
            return System.Windows.Forms.MessageBox.Show(this, _Text, _Caption ?? DefaultMessageBoxCaption, _Buttons, _Icon, _DefaultButton);
        }
        /// <summary>
        /// Shows a minimized, borderless, top-most helper form modally. Its Shown handler opens the
        /// box owned by that helper so the box stays above other windows, then closes the helper,
        /// which ends ShowDialog. retval stays Cancel if Shown never fires.
        /// </summary>
        public DialogResult MessageBoxTopMost(string _Text, string _Caption = null, MessageBoxButtons _Buttons = MessageBoxButtons.OK, MessageBoxIcon _Icon = MessageBoxIcon.Information, MessageBoxDefaultButton _DefaultButton = MessageBoxDefaultButton.Button1)
        {
            var retval = DialogResult.Cancel;
            using (var FormHelper = new Form { WindowState = FormWindowState.Minimized, FormBorderStyle = FormBorderStyle.None, TopMost = true, ShowInTaskbar = false })
            {
                FormHelper.Shown += delegate (object sender, EventArgs e)
                {
                    retval = System.Windows.Forms.MessageBox.Show(FormHelper, _Text, _Caption ?? DefaultMessageBoxCaption, _Buttons, _Icon, _DefaultButton);
                    ((Form)sender).Close();
                };
                FormHelper.ShowDialog(this);
            }
            return retval;
        }
        public DialogResult MessageBoxErr(string _Text, string _Caption = null) { return MessageBox(_Text, _Caption, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        /// <summary>
        /// With _DefaultYes false, No (Button2) becomes the default button.
        /// </summary>
        public DialogResult MessageBoxYesNo(string _Text, string _Caption = null, bool _DefaultYes = true) { return MessageBox(_Text, _Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, _DefaultYes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2); }
        /// <summary>
        /// If an entry for the key already exists, it is updated in place, or removed when the
        /// handler is null. Otherwise a new entry is appended.
        /// </summary>
        protected void SetKeyShortCut(Keys _KeyData, Action _Action = null)
        {
            if (UpdateKeyShortCut(_KeyData, _Action, null))
                return;
            KeyShortCuts.Add(new KeyShortCut { KeyData = _KeyData, Action = _Action });
        }
        protected void SetKeyShortCut(Keys _KeyData, Func<Task> _Task = null)
        {
            if (UpdateKeyShortCut(_KeyData, null, _Task))
                return;
            KeyShortCuts.Add(new KeyShortCut { KeyData = _KeyData, Task = _Task });
        }
        protected void ClearKeyShortCuts()
        {
            KeyShortCuts.Clear();
        }
        /// <summary>
        /// Derived forms can override this to switch shortcuts off for some keys; here every key is
        /// active.
        /// </summary>
        protected virtual bool KeyShortCutsActive(Keys _KeyData)
        {
            return true;
        }
        /// <summary>
        /// Shortcuts are checked only while the form is enabled and KeyShortCutsActive allows the
        /// key. Without a match, the event goes on to base.OnKeyDown. Keys are unique in the list,
        /// so at most one entry matches.
        /// </summary>
        protected override async void OnKeyDown(KeyEventArgs e)
        {
            if (KeyShortCutsActive(e.KeyData) && Enabled)
                foreach (var item in KeyShortCuts)
                    if (e.KeyData == item.KeyData)
                    {
                        if (item.Action != null)
                            item.Action();
                        else
                        if (item.Task != null)
                        {
                            // Suppressed before the await, while the key event is still handled.
                            e.SuppressKeyPress = true;
                            await item.Task();
                        }
                        else
                            break;
                        // The key press is suppressed once a handler runs. An entry with
                        // neither handler falls through to base.OnKeyDown.
                        e.SuppressKeyPress = true;
                        return;
                    }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Returns true when an entry for the key existed, whether it was updated or removed, so
        /// the callers skip appending a duplicate.
        /// </summary>
        bool UpdateKeyShortCut(Keys _KeyData, Action _Action, Func<Task> _Task)
        {
            var item = KeyShortCuts.FirstOrDefault(x => x.KeyData == _KeyData);
            if (item != null)
            {
                if ((_Action == null) && (_Task == null))
                    KeyShortCuts.Remove(item);
                else
                {
                    item.Task = _Task;
                    item.Action = _Action;
                }
            }
            return item != null;
        }
        /// <summary>
        /// Declared as constants so they can serve as switch case labels in ProcessCmdKey.
        /// </summary>
        const Keys KeyData_Tab = Keys.Tab, KeyData_ShiftTab = Keys.Tab | Keys.Shift;
        /// <summary>
        /// When true, Tab and Shift+Tab never reach the default focus navigation. If focus is
        /// outside the list, they jump to the list's first focusable control, and with an empty
        /// list they are simply swallowed.
        /// </summary>
        [DefaultValue(false)]
        public bool DisableDefaultTabProcessing { get; set; }
        /// <summary>
        /// Does nothing if no listed control can take focus.
        /// </summary>
        protected void TabToStart()
        {
            var control = TabOrderList.FirstOrDefault(x => x.CanFocus);
            if (control != null)
                control.Focus();
        }
        protected void ClearTabOrder()
        {
            TabOrderList.Clear();
            TabOnEnterList.Clear();
        }
        /// <summary>
        /// Replaces the previous order rather than extending it; SetTabOnEnter works the same way,
        /// and ClearTabOrder empties both lists.
        /// </summary>
        protected void SetTabOrder(params Control[] _TabOrder)
        {
            TabOrderList.Clear();
            TabOrderList.AddRange(_TabOrder);
        }
        protected void SetTabOnEnter(params Control[] _TabOnEnter)
        {
            TabOnEnterList.Clear();
            TabOnEnterList.AddRange(_TabOnEnter);
        }
        /// <summary>
        /// Custom navigation applies only when a listed control itself has focus, since Focused is
        /// false for a container whose child holds focus. Tab and Shift+Tab always move focus,
        /// Enter moves forward only for controls in TabOnEnterList, and every other key falls
        /// through.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message _Msg, Keys _KeyData)
        {
            var TabKey = (_KeyData == KeyData_Tab) || (_KeyData == KeyData_ShiftTab);
            if (TabOrderList.Any())
            {
                var idx = TabOrderList.FindIndex(x => x.Focused);
                if (0 <= idx)
                {
                    var isTabOnEnter = false;
                    var GoForward = true;
                    switch (_KeyData)
                    {
                        case KeyData_Tab:
                            isTabOnEnter = true;
                            break;
                        case Keys.Enter:
                            {
                                var focused = TabOrderList[idx];
                                if (TabOnEnterList.Contains(focused))
                                    isTabOnEnter = true;
                            }
                            break;
                        case KeyData_ShiftTab:
                            GoForward = false;
                            isTabOnEnter = true;
                            break;
                    }
                    if (isTabOnEnter)
                    {
                        // The loop takes at most Count steps, so it ends even when no control can
                        // focus. For example, with three controls and idx 1 going forward, it
                        // visits 2, 0 and then 1, ending on the starting control.
                        var I = TabOrderList.Count;
                        var control = TabOrderList[idx];
                        while (0 <= --I)
                        {
                            if (GoForward)
                            {
                                idx++;
                                if (TabOrderList.Count <= idx)
                                    idx = 0;
                            }
                            else
                            {
                                idx--;
                                if (idx < 0)
                                    idx = TabOrderList.Count - 1;
                            }
                            control = TabOrderList[idx];
                            if (control.CanFocus)
                                break;
                        }
                        control.Focus();
                        return true;
                    }
                }
                else
                if (DisableDefaultTabProcessing && TabKey)
                {
                    TabToStart();
                    return true;
                }
            }
            // Reached with a Tab key only when the list is empty, because the other Tab paths have
            // already returned.
            if (DisableDefaultTabProcessing && TabKey)
                return true;
            try
            {
                // Masking with KeyCode drops the modifiers, so Shift+F1 also sets the flag. The
                // finally block clears it even if base processing throws.
                SuppressOnHelpRequested = ((_KeyData & Keys.KeyCode) == Keys.F1);
                return base.ProcessCmdKey(ref _Msg, _KeyData);
            }
            finally
            {
                SuppressOnHelpRequested = false;
            }
        }

        // F1 would otherwise raise the help request twice
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The flag is set only for the duration of the base ProcessCmdKey call for F1.
            if (SuppressOnHelpRequested)
                return;
            base.OnHelpRequested(hevent);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;
            // Modal is true only for a form shown through ShowDialog.
            if (Modal)
                SizeGripStyle = SizeGripStyle.Hide; // Sizing grip is hidden when the parent form is maximized
        }

        /// <summary>
        /// Activate runs after base.OnShown, so Shown handlers have already run when the form is
        /// brought forward.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            DoubleBuffered = true;
            base.OnShown(e);
            Activate();
        }
        protected override void Dispose(bool disposing)
        {
            // components is the designer container created in InitializeComponent.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Sets the designer defaults: font-based scaling, an 800x450 client area, a title and the
        /// icon from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "FormBase";
            Icon = BriviNo.Properties.Resources.iconTalmenex;
        }
        #endregion
    }
}
