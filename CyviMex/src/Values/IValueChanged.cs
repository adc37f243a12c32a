/*
 * A common change event that IValueI, IValueO and IValue_BMSP extend.
 */
using System;

namespace CyviMex.Values
{
  public interface IValueChanged
  {
    event EventHandler ValueChanged;
  }
}
