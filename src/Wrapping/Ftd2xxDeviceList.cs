namespace Selvinex.Wrapping
{

// For internal usage only
// Used within the FT_GetDeviceInfoList call to get all Ft2xxDeviceInfo records 
// in one request.
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct Ftd2xxDeviceList
{
  // For internal usage
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
  public Ftd2xxDeviceInfo[] Devices; // Array of device types
}

}
