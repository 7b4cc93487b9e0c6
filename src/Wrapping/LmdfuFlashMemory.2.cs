namespace Selvinex.Wrapping
{

/// <summary>
/// Flash geometry of the target. For example, 1024-byte blocks times 256 blocks gives 256 KiB below
/// FlashTopAddress.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct LmdfuFlashMemory
{
  public ushort FlashBlockSize;
  public ushort NumberFlashBlocks;
  public uint FlashTopAddress;
  public uint ApplicationStartAddress;
}

}
