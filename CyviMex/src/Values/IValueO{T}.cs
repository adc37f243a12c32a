/*
 * Adds a settable typed struct Value to IValueO.
 */
namespace CyviMex.Values
{
  public interface IValueO<T> : IValueO, IValueChanged where T : struct
  {
    T Value { get; set; }
  }
}
