/*
 * Exposes a typed value source to scripts as a read-write integer variable, going through its
 * ValueInt in both directions. A null source is accepted at construction and only fails, with an
 * error naming the variable, on the first read or write.
 */
using System;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable<T> : LVariable_Base where T : struct
  {
    private readonly Values.IValueO<T> Value;

    public LVariable(string _Name, Values.IValueO<T> _Value, int? _DefaultValue, Control _MainCtrlGUI, params Control[] _CtrlGUI)
      : base(_Name, _DefaultValue, _MainCtrlGUI, _CtrlGUI)
    {
      this.Value = _Value;
    }

    public override int GetValue()
    {
      // The integer comes from the source's ValueInt, not from T directly.
      return (this.Value ?? throw new InvalidOperationException(string.Format(global::CyviMex.Properties.Resources.Scripts_VariableUnavailable, this.Name))).ValueInt;
    }

    public override void SetValue(int _val)
    {
      // Checked before writing so a missing source raises a named error instead of a null
      // reference.
      if (this.Value == null)
        throw new InvalidOperationException(string.Format(global::CyviMex.Properties.Resources.Scripts_VariableUnavailable, this.Name));
      this.Value.ValueInt = _val;
    }
  }
}
