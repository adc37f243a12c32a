/*
 * Holds a plain integer for scripts, with no control. Reads return the last write unchanged, and
 * each script start resets it to 0.
 */
using System.Windows.Forms;

namespace CyviMex.Scripting
{
  public class LVariable_IntVar : LVariable_Base
  {
    private int Value;

    public LVariable_IntVar(string _Name)
      : base(_Name, new int?(0), null)
    {
      this.Value = 0;
    }

    public override int GetValue()
    {
      return this.Value;
    }

    public override void SetValue(int _val)
    {
      this.Value = _val;
    }
  }
}
