/*
 * A value exchanged over Com_SPI, with invalidation, optional, active and error flags, and a
 * forced change notification.
 */
using static ATM_Lib.ATM;

#nullable enable
namespace CyviMex.Values
{
  public interface IValue_SPI
  {
    bool ProcessSPI(Com_SPI _comm);

    void InvalidateData();

    bool Optional { get; }

    bool Active { get; set; }

    bool CommError { get; }

    void ForceInvokeValueChanged();
  }
}
