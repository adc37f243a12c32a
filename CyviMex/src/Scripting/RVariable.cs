/*
 * A read-only script variable that reads ValueInt from a wrapped IValueI<T>; a null value throws
 * InvalidOperationException naming the variable at read time.
 */
using System;

namespace CyviMex.Scripting
{
  public class RVariable<T> : IRVariable where T : struct
  {
    private readonly Values.IValueI<T> Value;

    public string Name { get; }

    public RVariable(string _Name, Values.IValueI<T> _Value)
    {
      Name = _Name;
      Value = _Value;
    }

    public int GetValue()
    {
      return (this.Value ?? throw new InvalidOperationException(string.Format(global::CyviMex.Properties.Resources.Scripts_VariableUnavailable, this.Name))).ValueInt;
    }
  }
}
