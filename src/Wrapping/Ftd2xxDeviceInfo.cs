using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{

/// <summary>
/// One record of the FTDI device info list. Its layout and string sizes must match the native
/// record exactly, or every following array element is misread.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct Ftd2xxDeviceInfo
{
  // Indicates device status and features. [combination of Ftd2xxPortFlags members, see @link(Ftd2xxPortFlags)]
  public Ftd2xxPortFlags Flags;
  // Indicates the chip type of this device. [value is one of Ftd2xxChipType, see @link(Ftd2xxChipType)]
  public Ftd2xxChipType Chip; // Ftd2xxChipType
  // An internal identification number unique to all FTDI chips. It is not related to a USB Device Id.
  public uint Id;
  // For USB devices, this is the physical location identifier of the device.
  // On Windows, the number comes from a combination of the USB hub number and port
  // number to which the device is attached. On Mac OS X, the number represents
  // the particular USB controller to which the device is attached. These numbers
  // are not guaranteed to remain the same between different versions of Windows
  // or Mac OS X and there is no guarantee that they will be retained after
  // installing OS updates. It is possible for different devices to be assigned the
  // same location identifier so this value should be used in conjunction with the
  // serial numbers.
  public uint Location;
  // The serial number of a device is a null-terminated string composed of alpha-numeric characters.
  // It is unique to each device and can be up to sixteen characters in length including the terminating null character.
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
  public string Serial;
  // The description of a device is a null-terminated string composed of alpha-numeric characters.
  // It is used to indicate the function of a particular device and is sometimes used to give an indication
  // of the setup configuration applied to a device (normally via the EEPROM). The description will be displayed by Windows.
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
  public string Description;
  // Holds the handle of the FTD2XX device.
  public IntPtr Handle;
}

}
