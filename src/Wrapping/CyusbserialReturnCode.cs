namespace Selvinex.Wrapping
{
/// <summary>
/// Return codes of the USB-serial library. Zero is success and every other value is an error.
/// </summary>
public enum CyusbserialReturnCode: int
{
  Ok                          = 0,  // Success - no errors
  AccessDenied                = 1,  // No WinUSB driver interfaces
  DriverInitFailed            = 2,  // An the driver couldn't be initialized - see Notes
  DeviceInfoFetchFailed       = 3,  // Failed to fetch data from the device driver registry
  DriverOpenFailed            = 4,  // Couldn't open the device for use - see Notes
  /// <summary>
  /// Several of these comments say "see Notes", which points to native documentation rather than to
  /// anything in this file.
  /// </summary>
  InvalidParameter            = 5,  // A function was called with an invalid parameter - see Notes
  RequestFailed               = 6,  // Windows rejected a command to the driver interface.  Check the driver.
  DownloadFailed              = 7,  // Failed to download the firmware
  FirmwareInvalidSignature    = 8,  // Firmware signature failure
  InvalidFirmware             = 9,  // The firmware is invalid
  DeviceNotFound              = 10, // The device couldn't be found
  IoTimeout                   = 11, // A blocking transfer request timed out (Bulk, Interrupt only) - see Notes.
  PipeHalted                  = 12, // A Bulk or Interrupt endpoint was halted.  The pipe must be reset to continue.
  /// <summary>
  /// This code only arises for continuous-transfer endpoints, so callers using other transfers will
  /// not see it.
  /// </summary>
  BufferOverflow              = 13, // Internal queue full.  This occurs only for continuous-transfer transactions as indicated in a device's USB descriptor.
  InvalidHandle               = 14, // An invalid device handle was passed to the method - see Notes
  AllocationFailed            = 15, // A queue buffer couldn't be allocated.
  I2cDeviceBusy               = 16, // Failed due to slave arbitration lost or data byte transfer not acknowledged
  I2cNakError                 = 17, // Failed due to slave address not acknowledged
  I2cArbitrationError         = 18, // Failed due to loss of bus arbitration
  I2cBusError                 = 19, // Failed due to data received with a framing error or stop bit detected in middle of a transfer
  I2cBusBusy                  = 20, // Failed due to bus remaining busy despite clock gen reset and retry
  I2cStopBitSet               = 21, // Failed due to device retaining bit 2 in the status register (address 0xC008) after the operation
  /// <summary>
  /// This is returned when a second status monitor is started for the same device, so treat it as a
  /// state conflict rather than a hardware failure.
  /// </summary>
  StatusMonitorExist          = 22, // Returned when one application tries to start a status monitor for a device that has status monitor already running.
}

}
