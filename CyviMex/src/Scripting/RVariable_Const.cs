/*
 * A fixed int script variable; the one-argument constructor names value 5 "const 5".
 */
namespace CyviMex.Scripting
{
  public class RVariable_Const : IRVariable
  {
    private readonly int Value;

    public string Name { get; }

    public RVariable_Const(int _Value)
      : this($"const {_Value}", _Value)
    {
    }

    public RVariable_Const(string _Name, int _Value)
    {
      Name = _Name;
      Value = _Value;
    }

    public int GetValue()
    {
      return this.Value;
    }
  }
}
