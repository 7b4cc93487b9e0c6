using System;

namespace Selvinex.Wrapping
{

// PCAN message types
[Flags]
public enum PcanbasicMessageType: byte
{
  // Standard (11-bit identifier) message
  Standard = 0x00,

  // Remote Transmission Request message
  Rtr = 0x01,

  // Extended (29-bit identifier) message
  Extended = 0x02,

  // Status Information message
  Status = 0x80,
}

}
