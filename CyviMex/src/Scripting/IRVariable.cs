/*
 * A named script variable whose current value is read as an int.
 */
namespace CyviMex.Scripting
{
  public interface IRVariable
  {
    string Name { get; }

    int GetValue();
  }
}
