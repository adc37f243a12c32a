/*
 * Result states of an operation that shuts down the master.
 */
namespace CyviMex.TasksBMSP
{
  public enum ShutDownMasterResult
  {
    Processing,
    NoMaster,
    MasterShutDownOK,
    NotSupported,
    Cancelled,
    Timeout,
  }
}
