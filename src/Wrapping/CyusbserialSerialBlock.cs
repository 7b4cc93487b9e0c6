namespace Selvinex.Wrapping
{

/// <summary>
/// This value tells whether two sockets share the same hardware block, since sockets reporting the
/// same value share it.
/// </summary>
public enum CyusbserialSerialBlock: int
{
  Scb0 = 0, // SPI0 / I2C0 / UART0
  Scb1 = 1, // SPI1 / I2C1 / UART1
  Mfg  = 2, // Manufacturing Interface
}

}
