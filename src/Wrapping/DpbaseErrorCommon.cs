namespace Selvinex.Wrapping
{

/// <summary>
/// Detailed error codes. The high nibble groups them by service: 0x1xxx open, 0x2xxx reset, 0x3xxx
/// start, 0x4xxx send and 0x5xxx receive.
/// </summary>
public enum DpbaseErrorCommon: int
{
  OpenMax           = 0x1000, // Max open clients reached
  OpenCpNotStarted  = 0x1001, // Channel has DP-master not started
  ResetInvalidMode  = 0x2003, // Invalid requested mode
  ResetNotPossible  = 0x2005, // Actual mode does not allow a transition to the requested mode
  StartInvalidCpName = 0x3000, // Invalid CP name syntax contained in the parameter record
  StartCpNotFound   = 0x3002, // ID authentication by checking the CP operating system: CP driver not found
  StartMaxCp        = 0x300B, // Number of max. CP's that are served in parallel has been reached
  /// <summary>
  /// This is the only start error marked as possibly transient, so a retry makes sense here but not
  /// for the other start errors.
  /// </summary>
  StartTempLocked   = 0x300C, // Temporarily, the CP device driver can't allocate all resources that it requires just now. Retrying later may help
  StartInvalidMode  = 0x3011, // Invalid requested mode
  StartAlreadyDatabase = 0x3016, // Available are the database and the context associated with active commands. However, the operationmode cannot be changed
  NoCpName          = 0x3017, // The CP name parameter was not specified
  StartOpenFirmware = 0x301E, // General error while opening the firmware file
  StartOpenDatabase = 0x301F, // General error while opening the database file
  StartLenFirmware  = 0x3022, // Wrong length of the firmware
  StartLenDatabase  = 0x3023, // Wrong length of the database file
  CpNameTooLong     = 0x3029, // The name of the channel specified is too long
  StartTempDisabled = 0x3032, // Temporarily not allowed to change the corresponding connection state
  StartDevNotActive = 0x3036, // Device is configured not active
  SendNoBufferAvailable = 0x4000, // No telegram buffer has been available during the set timeout, or no packet was found for confirmation
  SendBufTooSmall   = 0x4001, // The targeted packet buffer is too small for confirmation packet
  ReceiveTimeoutNoData = 0x5000, // No confirmation telegram has arrived in the specified time interval
  ReceiveTimeoutCancel  = 0x5003, // Service canceled since no connection or communication problem detected
  ReceiveMaxPending = 0x5004, // Max. number of pending alarm requests reached
  /// <summary>
  /// These last two values are wider than 16 bits, so the enum must stay int and cannot be narrowed
  /// to ushort.
  /// </summary>
  ParLengthInvalid  = 0x20012, // Invalid length within service primitives
  SlaveNotInData    = 0x2020E, // DP slave stated in service primitive is not configured to exchange data with the DP master
  ExchangeDllAlreadDpStarted = 0x00803001, // The CP was already started
}

}
