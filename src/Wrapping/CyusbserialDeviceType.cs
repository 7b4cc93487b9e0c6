namespace Selvinex.Wrapping
{

/// <summary>
/// Socket type as reported per socket in CyusbserialDeviceInfo.Types. It is marshalled as int, so
/// the underlying type must stay int.
/// </summary>
public enum CyusbserialDeviceType: int
{
  Unknown                  = 0, // The socket is of an unknown type
  Uart              = 1,     // UART socket
  Spi               = 2,     // SPI socket
  I2c               = 3,     // I2C socket
  Jtag              = 4,     // JTAG socket
  Mfg               = 5,     // Manufacturing interface socket
}

}
