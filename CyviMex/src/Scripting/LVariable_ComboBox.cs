/*
 * Maps a script variable to a combo box's selected index, reading and writing it on the control's
 * UI thread through SafeInvoke.
 */
using BriviNo.Extensions;
using System;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable_ComboBox : LVariable_Base
  {
    private readonly ComboBox Ctrl;
    private readonly bool AutoAdjust;

    public LVariable_ComboBox(
      string _Name,
      ComboBox _MainCtrlGUI,
      int? _DefaultValue,
      bool _AutoAdjust = true,
      params Control[] _CtrlGUI)
      : base(_Name, _DefaultValue, _MainCtrlGUI, _CtrlGUI)
    {
      this.Ctrl = _MainCtrlGUI ?? throw new ArgumentNullException(nameof (_MainCtrlGUI));
      // AutoAdjust defaults to true; without it, the script's value goes to SelectedIndex
      // unchanged.
      this.AutoAdjust = _AutoAdjust;
    }

    public override int GetValue()
    {
      int retval = 0;
      // Reads -1 when nothing is selected.
      this.Ctrl.SafeInvoke(() => retval = this.Ctrl.SelectedIndex, true, true);
      return retval;
    }

    public override void SetValue(int _val)
    {
      // The clamp runs inside the UI-thread call, so it uses the item count at the moment the
      // selection is made.
      this.Ctrl.SafeInvoke(() =>
      {
        // With AutoAdjust, out-of-range values clamp: 7 on a 3-item list selects index 2,
        // negatives select 0.
        if (this.AutoAdjust)
        {
          if (this.Ctrl.Items.Count <= _val)
            _val = this.Ctrl.Items.Count - 1;
          if (_val < 0)
            _val = 0;
        }
        this.Ctrl.SelectedIndex = _val;
      }, true, true);
    }
  }
}
