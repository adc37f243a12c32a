/*
 * Holds a boolean for scripts only, with no control. Any nonzero write stores true, reads give 1
 * or 0, and each script start resets it to 0.
 */
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable_BoolVar : LVariable_Base
  {
    private bool Value;

    public LVariable_BoolVar(string _Name)
      : base(_Name, new int?(0), null)
    {
      this.Value = false;
    }

    public override int GetValue()
    {
      return this.Value ? 1 : 0;
    }

    public override void SetValue(int _val)
    {
      this.Value = _val != 0;
    }
  }
}
