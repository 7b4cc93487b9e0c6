namespace Selvinex.Wrapping
{

public enum IqcommMasterOperatingState: byte
{
  Inactive = 0x00,
  Fault = 0x03,
  Preoperate = 0x04, // PREOPERATE
  Operate = 0x05, // OPERATE
}

}
