/*
 * A read-only script variable that returns its delegate's result, evaluated again on each read.
 */
using System;

namespace CyviMex.Scripting
{
  public class RVariableFncInt : IRVariable
  {
    private readonly Func<int> ActionGetValue;

    public string Name { get; }

    public RVariableFncInt(string _Name, Func<int> _ActionGetValue)
    {
      Name = _Name;
      this.ActionGetValue = _ActionGetValue ?? throw new ArgumentNullException(nameof (_ActionGetValue));
    }

    public int GetValue()
    {
      return this.ActionGetValue();
    }
  }
}
