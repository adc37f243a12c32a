/*
 * Two fixed byte identifiers, one for the slave and one for the master.
 */
namespace CyviMex
{
  public static class Constants
  {
    public const byte ATM_SlaveID = 33;
    public const byte ATM_MasterID = 31;
  }
}
