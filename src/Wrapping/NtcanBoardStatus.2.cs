namespace Selvinex.Wrapping
{

/// <summary>
/// Ansi charset makes Device a 14-byte single-byte string, so the field offsets after it depend on
/// that size.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
public struct NtcanBoardStatus
{
  public ushort Hardware;
  public ushort Firmware;
  public ushort Driver;
  public ushort Dll;
  public NtcanReturnCode State;
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 14)]
  public string Device;
  public NtcanDeviceFeature Features;
}

}
