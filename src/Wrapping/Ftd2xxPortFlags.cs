using System;

namespace Selvinex.Wrapping
{

[Flags]
public enum Ftd2xxPortFlags: uint
{
  None = 0,
  IsOpen = 1, // Is the port already in use?
  HighSpeedDevice = 2, // Can it operate at 480Mbps?
}

}
