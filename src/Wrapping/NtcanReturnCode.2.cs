namespace Selvinex.Wrapping
{

/// <summary>
/// Small positive values match Win32 error numbers, for example 87 and 997. The large negatives are
/// driver-specific codes with the top bits set.
/// </summary>
public enum NtcanReturnCode: int
{
  Ok                = 0,
  ControllerBusy    = -536870906,
  ErrorPassive      = -536870905,
  HandleForcedClose = 38,
  HostNotFound      = -536870782,
  IdAlreadyEnabled  = -536870902,
  IdNotEnabled      = -536870901,
  InsufficientResources = 1450,
  InvalidDriver     = -536870894,
  InvalidFirmware   = -536870899,
  InvalidHandle     = 6,
  InvalidHardware   = -536870897,
  InvalidParameter  = 87,
  IoIncomplete      = 996,
  IoPending         = 997,
  MessageLost       = -536870898,
  NetNotFound       = 2,
  NoIdEnabled       = -536870903,
  NotImplemented    = 1,
  NotSupported      = 50,
  OffBus            = -536870907,
  OperationAborted  = 995,
  PendingRead       = -536870895,
  PendingWrite      = -536870896,
  ReceiveTimeout    = -536870911,
  SocketCommandTimeout = -536870783,
  SocketTimeout     = -536870784,
  TransmitError     = -536870908,
  TransmitTimeout   = -536870910,
  WrongDeviceState  = 21,
}

}
