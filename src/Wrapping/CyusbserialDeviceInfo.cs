using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
// Defines the information record returned from DeviceList function
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct CyusbserialDeviceInfo
{
  // Indicates the VID and PID of the device
  public CyusbserialDeviceIdentifier Identifier;  
  // Indicates the number of sockets of the device.
  public byte Sockets;
  
  // Indicates the manufacturer name.  This is a UTF8-encoded string
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Manufacturer;
  
  // Indicates the product name.  This is a UTF8-encoded string
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Product;
  
  // Indicates the serial number of the device.  This is a UTF8-encoded string
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Serial;
  
  // Indicates the configured device name for all sockets.  This is a UTF8-encoded string.
  // This is also known as the "friendly" name.
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
  public string Name;
  
  // Indicates the type for each socket in the device.
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
  public CyusbserialDeviceType[] Types;

  // Indicates the class for each socket in the device.
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
  public CyusbserialDeviceClass[] Classes;
  
  // Indicates the serial block that is used by the specified socket.
  // The user can use this information to determine whether two sockets share
  // the same hardware.
  public CyusbserialSerialBlock Block;
}

}
