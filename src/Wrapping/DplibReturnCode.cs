namespace Selvinex.Wrapping
{

/// <summary>
/// Error values start at 0x0080 and zero means success. The width is short to match the native
/// field.
/// </summary>
public enum DplibReturnCode: short
{
  Ok              = 0x0000,
  AccessError     = 0x0080,
  ApplicationLimit = 0x0081,
  CentralError    = 0x0082,
  CloseError      = 0x0083,
  LengthError     = 0x0084,
  MemoryBoardError = 0x0085,
  MemoryHostError = 0x0086,
  ModeError       = 0x0087,
  NoDatabaseError = 0x0088,
  OpenError       = 0x0089,
  ReceiveError    = 0x008A,
  ReferenceError  = 0x008B,
  ReferenceDiffers = 0x008C,
  SendError       = 0x008D,
  SlaveStateError = 0x008E,
  StationNumberError = 0x008F,
  UserDataError   = 0x0090,
  WrongBoard      = 0x0091,
  MasterStateError = 0x0092,
  GlobalControlError = 0x0093,
  BoardError      = 0x0094,
  WatchDogExpired = 0x0095,
  OpenLicenseError = 0x0096,
  LoadDriverError = 0x0097,
  OpenDriverError = 0x0098,
  AlarmParameter  = 0x0099,
  NotNormalSlave  = 0x009A,
}

}
