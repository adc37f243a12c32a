/*
 * Adds a typed struct Value to the readable integer value.
 */
namespace CyviMex.Values
{
  public interface IValueI<T> : IValueI, IValueChanged where T : struct
  {
    T Value { get; }
  }
}
