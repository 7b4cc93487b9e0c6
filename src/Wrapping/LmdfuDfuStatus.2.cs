namespace Selvinex.Wrapping
{

/// <summary>
/// Status values reported by the device itself, which are distinct from the library return codes in
/// LmdfuReturnCode.
/// </summary>
public enum LmdfuDfuStatus: int
{
  Ok              = 0,  // Status OK
  WrongTarget     = 1,  // Wrong target
  WrongVendor     = 2,  // Wrong vendor
  WriteFailed     = 3,  // Write failed
  EraseFailed     = 4,  // Erase failed
  MemoryCheckFailed = 5,  // Memory check failed
  ProgramFailed   = 6,  // Program failed
  VerifyFailed    = 7,  // Verify failed
  AddressOutOfRange = 8,  // Address out of range
  DownloadNotDone = 9,  // Download not done
  FirmwareCorrupted = 10, // Firmware corrupted
  VedorError      = 11, // Vendor error
  UnexpectedUsbReset = 12, // Unexpected USB reset
  UnexpectedPowerOnReset = 13, // Unexpected power on reset
  UnspecifiedError = 14, // Unspecified error
  DeviceStalled   = 15, // Device stalled
}

}
