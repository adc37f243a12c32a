/*
 * Maps a script integer to a numeric up-down control through the scale factor Koef, so a decimal
 * control value travels as a scaled whole number. Reads and writes both run on the control's UI
 * thread.
 */
using BriviNo.Controls;
using BriviNo.Extensions;
using System;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable_NumUpDown : LVariable_Base
  {
    private readonly NumericUpDownExt Ctrl;
    private readonly Decimal Koef;

    public LVariable_NumUpDown(
      string _Name,
      NumericUpDownExt _MainCtrlGUI,
      int? _DefaultValue,
      Decimal _Koef = 1,
      params Control[] _CtrlGUI)
      : base(_Name, _DefaultValue, _MainCtrlGUI, _CtrlGUI)
    {
      this.Ctrl = _MainCtrlGUI ?? throw new ArgumentNullException(nameof (_MainCtrlGUI));
      // Koef defaults to 1, so the script integer equals the control value, rounded when read.
      this.Koef = _Koef;
    }

    public override int GetValue()
    {
      int retval = 0;
      // The control value is divided by Koef and rounded: with Koef 0.1, 2.5 reads as 25.
      this.Ctrl.SafeInvoke(() => retval = (int) Math.Round(this.Ctrl.Value / this.Koef), true, true);
      return retval;
    }

    public override void SetValue(int _val)
    {
      // The reverse: 25 with Koef 0.1 writes 2.5.
      this.Ctrl.SafeInvoke(() => this.Ctrl.Value = this.Koef * _val, true, true);
    }
  }
}
