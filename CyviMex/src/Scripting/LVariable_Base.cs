/*
 * Base for writable script variables tied to WinForms controls. It holds a name, an optional
 * default value and the controls to lock. ScriptStart applies the default and disables those
 * controls, and ScriptEnd enables them again. Subclasses supply GetValue and SetValue.
 */
using BriviNo.Extensions;
using System;
using System.Linq;
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public abstract class LVariable_Base : ILVariable, IRVariable
  {
    private readonly int? DefaultValue;
    private readonly Control[] CtrlGUI;

    public string Name { get; }

    protected LVariable_Base(string _Name, int? _DefaultValue, Control _MainCtrlGUI, params Control[] _CtrlGUI)
    {
      Name = _Name;
      DefaultValue = _DefaultValue;
      CtrlGUI = _CtrlGUI;
      // The main control is appended last, so index 0 is the first extra control when any were
      // passed.
      if (_MainCtrlGUI != null)
        CtrlGUI = CtrlGUI.Concat(new Control[1]{ _MainCtrlGUI }).ToArray();
    }

    public virtual void SetDefaultValue()
    {
      // With no default, the current value is kept.
      if (!this.DefaultValue.HasValue)
        return;
      this.SetValue(this.DefaultValue.Value);
    }

    public virtual void ScriptStart()
    {
      this.SetDefaultValue();
      this.EnableGUI(false);
    }

    public virtual void ScriptEnd()
    {
      this.EnableGUI(true);
    }

    public virtual void EnableGUI(bool _enable)
    {
      if (!this.CtrlGUI.Any<Control>())
        return;
      // The whole loop runs through the first control's SafeInvoke; with no controls, nothing is
      // done.
      this.CtrlGUI[0].SafeInvoke(() =>
      {
        foreach (Control control in this.CtrlGUI)
          control.Enabled = _enable;
      }, true, true);
    }

    public abstract int GetValue();

    public abstract void SetValue(int _val);
  }
}
