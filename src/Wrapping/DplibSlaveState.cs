namespace Selvinex.Wrapping
{

/// <summary>
/// DXM stands for data exchange mode. The odd values mark states where diagnostics are valid.
/// </summary>
public enum DplibSlaveState: byte
{
  Offline   = 0x00, // Slave is offline
  NotActive = 0x01,  // Slave not active for peripheral access
  Ready     = 0x02, // Slave in data exchange mode (DXM)
  ReadyDiag = 0x03, // DXM and diagnostics valid
  NotReady  = 0x04, // DXM Request Diagnostics
  NotReadyDiag = 0x05, // DXM and diagnostics valid
}

}
