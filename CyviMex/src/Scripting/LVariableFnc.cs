/*
 * Backs a script variable with a getter and setter supplied by the caller, so reads and writes run
 * whatever code those delegates hold. No main control is passed, so the given controls are only
 * disabled and enabled again around a script.
 */
using System;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariableFnc : LVariable_Base
  {
    private readonly Action<int> ActionSetValue;
    private readonly Func<int> ActionGetValue;

    public LVariableFnc(
      string _Name,
      Action<int> _ActionSetValue,
      Func<int> _ActionGetValue,
      int? _DefaultValue,
      params Control[] _Ctrl)
      : base(_Name, _DefaultValue, null, _Ctrl)
    {
      // Both delegates are required; GetValue and SetValue call them unchecked.
      this.ActionGetValue = _ActionGetValue ?? throw new ArgumentNullException(nameof (_ActionGetValue));
      this.ActionSetValue = _ActionSetValue ?? throw new ArgumentNullException(nameof (_ActionSetValue));
    }

    public override int GetValue()
    {
      return this.ActionGetValue();
    }

    public override void SetValue(int _val)
    {
      this.ActionSetValue(_val);
    }
  }
}
