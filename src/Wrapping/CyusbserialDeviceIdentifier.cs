namespace Selvinex.Wrapping
{

// Defines how an EZ-USB serial interface device is identified
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct CyusbserialDeviceIdentifier
{
  /// <summary>
  /// Field order and width must match the native two-ushort layout of four bytes total.
  /// </summary>
  public ushort Vid;         // Contains the Vendor ID of the device
  public ushort Pid;         // Contains the Product ID of the device
}

}
