/*
 * A read-only script variable that calls its delegate on each read and maps true to 1 and false to
 * 0.
 */
using System;

namespace CyviMex.Scripting
{
  public class RVariableFncBool : IRVariable
  {
    private readonly Func<bool> ActionGetValue;

    public string Name { get; }

    public RVariableFncBool(string _Name, Func<bool> _ActionGetValue)
    {
      Name = _Name;
      this.ActionGetValue = _ActionGetValue ?? throw new ArgumentNullException(nameof (_ActionGetValue));
    }

    public int GetValue()
    {
      return this.ActionGetValue() ? 1 : 0;
    }
  }
}
