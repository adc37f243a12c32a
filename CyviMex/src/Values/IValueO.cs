/*
 * The writable form of IValueI, where validity and the integer value are both settable.
 */
namespace CyviMex.Values
{
  public interface IValueO : IValueChanged
  {
    bool Valid { get; set; }

    int ValueInt { get; set; }
  }
}
