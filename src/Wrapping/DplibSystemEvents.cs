using System;

namespace Selvinex.Wrapping
{

/// <summary>
/// Event bits occupy only the top three bits of the byte.
/// </summary>
[Flags]
public enum DplibSystemEvents: byte
{
  None           = 0x00,
  Watchdog       = 0x20,
  Autoclear      = 0x40,
  MstClsTwoAccess = 0x80
}

}
