namespace Selvinex.Wrapping
{
/// <summary>
/// The field order must match the native DFU device record. The two bool fields marshal as 4-byte
/// Win32 BOOL by default, which affects every offset after them.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct LmdfuDeviceInfo
{
  public ushort VendorIdentifier;
  public ushort ProductIdentifier;
  public ushort DeviceIndex;
  public ushort DetachTimeout;
  public ushort TransferSize;
  public byte DfuAttributes;
  public byte ManufacturerStringIndex;
  public byte ProductStringIndex;
  public byte SerialStringIndex;
  public byte DfuInterfaceStringIndex;
  /// <summary>
  /// When this is false, the Stellaris-specific calls return UnsupportedDevice.
  /// </summary>
  public bool SupportStellarisExtensions; // indicates if this device firmware supports the TI/Luminary Stellaris extensions to the USB DFU mode
  public bool DfuMode;
  public uint PartNumber;
  public byte RevisionMajor;
  public byte RevisionMinor;
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
  public byte[] Reserved;
}

}
