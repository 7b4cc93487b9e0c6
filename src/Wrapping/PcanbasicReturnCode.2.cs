namespace Selvinex.Wrapping
{

/// <summary>
/// Status values are individual bits, so several can be set in one result. Test them with a mask
/// rather than an equality check.
/// </summary>
public enum PcanbasicReturnCode: int
{
  Ok              = 0,      // No error
  TransmitBufferFull = 0x00001,// Transmit buffer in CAN controller is full
  ControllerOverrun = 0x00002,  // CAN controller was read too late
  BusLoadLight      = 0x00004,  // Bus light warning
  BusLoadHeavy      = 0x00008,  // Bus heavy warning
  BusOff            = 0x00010,  // Bus-Off condition
  ReceiveQueueEmpty = 0x00020,  // Receive queue is empty
  ReceiveQueueOverrun = 0x00040,// Receive queue was read too late
  TransmitQueueFull = 0x00080,  // Transmit queue is full
  ControllerTestFail = 0x00100, // CAN controller test failed
  DriverNotLoaded   = 0x00200,  // Driver not loaded
  HardwareInUse     = 0x00400,  // Hardware already used
  NetInUse          = 0x00800,  // Client already connected to CAN network
  /// <summary>
  /// The handle errors overlap in their bits: 0x1C00 contains 0x1400 and 0x1800, and all of them
  /// contain HardwareInUse 0x0400. Bit tests alone can therefore mix these codes up.
  /// </summary>
  InvalidHardwareHandle = 0x01400, // Hardware handle is invalid
  InvalidNetHandle  = 0x01800,  // CAN network handle is invalid
  InvalidClientHandle = 0x01C00,// Client handle is invalid
  CannotCreateResource = 0x02000,// Cannot create PCAN-Basic resource
  InvalidParameterType = 0x04000,// Parameter type is not supported
  InvalidParameterValue = 0x08000,// Parameter value is not supported
  UnknownError      = 0x10000,  // Unknown exception
  InvalidData       = 0x20000,  // Invalid data (linux u32_t)
  ChannelNotInitialized = 0x40000,// CAN network not initialized
}

}
