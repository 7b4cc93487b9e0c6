namespace Selvinex.Wrapping
{

// PCAN parameter identifiers
public enum PcanbasicParameterType: byte
{
  // Device number of a PCAN-USB device
  UsbDeviceNumber = 0x01,

  // Configuration of the 5-Volt power on PC-Card
  PcCard5VoltPower = 0x02,

  // Determines reader thread behaviour on message received
  ReceiveEvent = 0x03,

  // Selects receive message filter mode
  MessageFilter = 0x04,

  // Retrieves PCAN-Basic version
  ApiVersion = 0x05,

  // Retrieves device driver version
  DeviceVersion = 0x06,

  // Configures/determines the automatic bus-off state recovery
  AutoResetBusOff = 0x07,

  // Configures/determines the listen-only operation mode
  ListenOnlyMode = 0x08,

  // Configures/determine debug file location
  LogLocation = 0x09,

  // Determine active debug logging
  LogStatus = 0x0A,

  // Configures debug logging mode
  LogConfiguration = 0x0B,

  // Writes comment to active debug file
  LogText = 0x0C,

  // Determines device condition
  DeviceCondition = 0x0D,

  // Determines device hardware name
  HardwareName = 0x0E,

  // Determines receive queue state
  ReceiveStatus = 0x0F,
}

}
