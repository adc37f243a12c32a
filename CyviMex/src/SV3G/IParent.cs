/*
 * Exposes a read-only reference to a parent of type T.
 */
namespace CyviMex.SV3G
{
  public interface IParent<T>
  {
    T Parent { get; }
  }
}
