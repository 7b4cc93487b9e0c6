namespace Selvinex.Wrapping
{

/// <summary>
/// Zero is success and errors are negative, so "result &lt; 0" detects failure.
/// </summary>
public enum LmdfuReturnCode: int
{
  Ok            = 0, // Success
  WrongHandle   = -1, // Wrong Handle
  MemoryAllocationError = -2, // Memory Allocation Error
  DeviceNotFound        = -3, // LM-FDU Device or in DFU Mode not found
  UnspecifiedError      = -4, // Unspecified Error (DFU)
  UnsupportedDevice     = -5, // Device Firmware does not support Stellaris extensions
  InvalidFormat   = -6, // Invalid Format (eg target not found in firmware or attempt to parse a mal-formed firmware file)
  InvalidParameter      = -7, // Invalid Parameter
  InvalidSize     = -8, // Invalid Size
  DeviceDisconnected    = -9, // Device Disconnected
  TransactionTimeout    = -10,  // Transaction Timeout
  EndpointStalled       = -11,  // Endpoint Stalled
  DownloadFailed        = -12,  // Device failed to receive all the download data
  VerifyNotPossible     = -13,  // Verify could not be performed
  VerifyFailed          = -14,  // Verify failed
}

}
