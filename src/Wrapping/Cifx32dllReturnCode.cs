namespace Selvinex.Wrapping
{

/// <summary>
/// Return codes of the CIFX driver library. Every error value has the top bit set, so a failed call
/// reads as a negative number if cast to int.
/// </summary>
public enum Cifx32dllReturnCode: uint
{
  Ok                   = 0,   //Success

  /// <summary>
  /// The 0x800A group covers generic argument and call errors. The gap after 0x800A0009 is part of
  /// the native numbering, and values must match it exactly rather than being renumbered.
  /// </summary>
  InvalidPointer       = 0x800A0001,   //Pointer is invalid
  InvalidBoard         = 0x800A0002,   //Specified board does not exist
  InvalidChannel       = 0x800A0003,   //Board specified channel does not exist
  InvalidHandle        = 0x800A0004,   //Invalid resource Handle
  InvalidParameter     = 0x800A0005,   //Invalid parameter in functioncall
  InvalidCommand       = 0x800A0006,   //Invalid command code issued to driver
  InvalidBuffersize    = 0x800A0007,   //Invalid buffer size detected
  InvalidAccessSize    = 0x800A0008,   //Accessrange too big for device
  FunctionFailed       = 0x800A0009,   //Function call failed
  FunctionNotAvailable = 0x800A0011,   //Function not available
  BufferTooShort       = 0x800A0012,   //Supplied buffer is to short
  MemoryMappingFailed  = 0x800A0013,   //Memory cannot be mapped
  NoMoreEntries        = 0x800A0014,   //No more entries found

  /// <summary>
  /// The 0x800B group covers driver state errors. 0x800B0005 and 0x800B0007 through 0x800B002F have
  /// no member, so casting such a raw value yields an unnamed enum value.
  /// </summary>
  DrvNotInitialized   = 0x800B0001,   //Driver is not initialized
  DrvInitStateError   = 0x800B0002,   //Driver could not be initialized
  DrvReadStateError   = 0x800B0003,   //Driver is in invalid state
  DrvCmdActive        = 0x800B0004,   //Command already pending
  DrvWrongDriverVersion = 0x800B0006,   //Wrong version detected
  DrvDriverNotLoaded  = 0x800B0030,   //No driver package installed for device
  DrvInitError        = 0x800B0031,   //Driver init failed
  DrvChannelNotInitialized = 0x800B0032,   //Channel not initialized
  DrvIoControlFailed  = 0x800B0033,   //IO control call failed
  DrvNotOpened        = 0x800B0034,   //Channel not identified

  /// <summary>
  /// The 0x800C group covers device and dual port memory errors. Members are compared against raw
  /// native results, so each value must stay bit-exact.
  /// </summary>
  DevDpmAccessError   = 0x800C0010,   //Unable to access to the dual port memory
  DevNotReady         = 0x800C0011,   //device not ready (ready flag failed)
  DevNotRunning       = 0x800C0012,   //device not running (running flag failed)
  DevWatchdogFailed   = 0x800C0013,   //deviceetect watchdog failes (RESET command)
  DevSysErr           = 0x800C0015,   //System error detected during CMD/ACK handshake
  DevMailboxFull      = 0x800C0016,   //mailbox full
  DevPutTimeout       = 0x800C0017,   //PCI put command, to device timeout
  DevGetTimeout       = 0x800C0018,   //PCI get command, from device timeout
  DevGetNoPacket      = 0x800C0019,   //PCI get command, no packet available
  DevMailboxTooShort  = 0x800C001A,   //mailbox does not fit a packet, serious error
  DevResetTimeout     = 0x800C0020,   //Reset command timeout
  DevNoComFlag        = 0x800C0021,   //device hasn't com-flag set (DEV_ReleaseHWReset())
  DevExchangeFailed   = 0x800C0022,   //Send/receive cycle between host and device failed
  DevExchangeTimeout  = 0x800C0023,   //send/receive cycle between host and device timeout
  DevComModeUnknown   = 0x800C0024,   //taken communication mode of the dual port ram is unkown
  DevFunctionFailed   = 0x800C0025,   //function failed
  DevDpmSizeMismatch  = 0x800C0026, //dpm size read from dual port ram differs from definition (stack file)
  DevStateModeUnknown = 0x800C0027, //dpm state mode is unknown
  DevHwPortIsUsed     = 0x800C0028, //Specified HW port is already used by other device

  /// <summary>
  /// The comments on the bus on and off timeouts read as swapped relative to their names. Go by the
  /// numeric value, not the text.
  /// </summary>
  DevHostStateSetTimeout   = 0x800C002B, //The device did not accept the configuration state
  DevHostStateClearTimeout = 0x800C002C, //The device did not accept the running flags clearing
  DevInitializationTimeout = 0x800C002D, //The communication state doesn't match the requested mode (hardware activation)
  DevBusStateOnTimeout     = 0x800C002E, //The device did not accept the clearing of its Bus On flag
  DevBusStateOffTimeout    = 0x800C002F, //The device did not accept the setting of its Bus On flag

  DevModuleAlreadyRunning = 0x800C0040,   //the specified  module is already running
  DevModuleAlreadyExists  = 0x800C0041    //the module already exists, eg. during download a system reset will be indicated, when the module already exists
}

}
