namespace Selvinex.Wrapping
{

public enum IqcommMasterOperatingMode: byte
{
  Inactive   = 0x00,
  Auto = 0x03, // AUTO‐COM‐Mode
  Preoperate = 0x04, // PREOPERATE‐COM‐Mode
  Operate = 0x05, // OPERATE‐COM‐Mode.
}

}
