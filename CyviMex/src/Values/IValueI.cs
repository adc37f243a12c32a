/*
 * A readable value with a validity flag and an integer view.
 */
namespace CyviMex.Values
{
  public interface IValueI : IValueChanged
  {
    bool Valid { get; }

    int ValueInt { get; }
  }
}
