using System;

namespace Selvinex.Wrapping
{

/// <summary>
/// Window message IDs posted during a DFU transfer. They start at 0x0600 so they stay clear of
/// system messages.
/// </summary>
public enum LmdfuNotifyMessage: int
{
  Download = 0x0600,   // message ID on download block
  Upload  = 0x0601,    // message ID on upload block
  Verify  = 0x0602,    // message ID on verify
  Erase   = 0x0603,    // message ID for block erase
  Complete  = 0x0604,    // message ID for transfer complete
  Error   = 0x0605,    // message ID for error
  Progress  = 0x0606,    // message ID for progress
}

}
