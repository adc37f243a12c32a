/*
 * A change-notifying value with an enable flag, a commit, processing per power state and
 * SetSafeState.
 */
using static ATM_Lib.ATM;

#nullable enable
namespace CyviMex.Values
{
  public interface IValue_BMSP : IValueChanged
  {
    bool Enabled { get; set; }

    void CommitValue();

    void ProcessBMSP(bool _PowerOn);

    void SetSafeState();
  }
}
