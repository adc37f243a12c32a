/*
 * Exposes a read-only identifier of a type the implementer chooses.
 */
namespace CyviMex.SV3G
{
  public interface IID<T>
  {
    T ID { get; }
  }
}
