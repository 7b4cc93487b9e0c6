using System;

namespace Selvinex.Wrapping
{

/// <summary>
/// Access right bits occupy only the upper nibble of the byte, and the lower four bits are left
/// undefined.
/// </summary>
[Flags]
public enum DplibAccessRights: byte
{
  SystemNotCentral  = (1 << 4),
  SystemCentral = (1 << 5),
  RoleNotCentral    = (1 << 6),
  RoleCentral   = (1 << 7)
}

}
