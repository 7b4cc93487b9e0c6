namespace Selvinex.Wrapping
{

public enum IqcommSpeedMode: byte
{
  Com1 = 0x00, // COM1 = 4800 baud
  Com2 = 0x01, // COM2 = 38400 baud
  Com3 = 0x02, // COM3 = 230400 baud
}

}
