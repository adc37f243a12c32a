/*
 * A script variable mapped to a CheckBox: a nonzero value checks it, and reads give 1 or 0.
 * ScriptStart saves the check state before the base applies the default and disables controls.
 * ScriptEnd enables them again and then restores the saved state, which undoes what the script
 * changed.
 */
using BriviNo.Extensions;
using System;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable_CheckBox : LVariable_Base
  {
    private readonly CheckBox Ctrl;
    private bool OldChecked;

    public LVariable_CheckBox(
      string _Name,
      CheckBox _MainCtrlGUI,
      int? _DefaultValue,
      params Control[] _CtrlGUI)
      : base(_Name, _DefaultValue, _MainCtrlGUI, _CtrlGUI)
    {
      this.Ctrl = _MainCtrlGUI ?? throw new ArgumentNullException(nameof (_MainCtrlGUI));
    }

    public override int GetValue()
    {
      int retval = 0;
      // The lambda writes into the captured local, which is returned after SafeInvoke.
      this.Ctrl.SafeInvoke(() => retval = this.Ctrl.Checked ? 1 : 0, true, true);
      return retval;
    }

    public override void SetValue(int _val)
    {
      // Any nonzero value checks the box; for example, -3 checks it and 0 clears it.
      this.Ctrl.SafeInvoke(() => this.Ctrl.Checked = _val != 0, true, true);
    }

    public override void ScriptStart()
    {
      // This must run before base.ScriptStart, or the saved state would be the default rather than
      // the user's.
      this.Ctrl.SafeInvoke(() => this.OldChecked = this.Ctrl.Checked, true, true);
      base.ScriptStart();
    }

    public override void ScriptEnd()
    {
      base.ScriptEnd();
      // Restores the state saved at ScriptStart, so the script leaves no lasting change to the
      // box.
      this.Ctrl.SafeInvoke(() => this.Ctrl.Checked = this.OldChecked, true, true);
    }
  }
}
