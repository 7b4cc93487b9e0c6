namespace Selvinex.Wrapping
{

/// <summary>
/// Socket class as reported per socket in CyusbserialDeviceInfo.Classes. The values are USB class
/// codes, so they are not contiguous.
/// </summary>
public enum CyusbserialDeviceClass: int
{
  Unknown = 0, // Defines an unknown device
  Cdc     = 2, // This device uses the USB CDC class
  Phdc    = 15, // This device uses the USB PHDC class
  Vendor  = 0xFF  // This device uses the USB Vendor class
}

}
