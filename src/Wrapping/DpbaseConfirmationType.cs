namespace Selvinex.Wrapping
{

/// <summary>
/// Kind of confirmation received from the DP base service. Zero means no confirmation.
/// </summary>
public enum DpbaseConfirmationType: ushort
{
  None     = 0,
  DsRead   = 0x0001,
  DsWrite  = 0x0002,
  AlarmAck = 0x0003,
  EnableEvent = 0x0004,
  GetCfg   = 0x0005,
}

}
