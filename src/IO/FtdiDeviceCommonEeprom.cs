using System;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// EEPROM fields common to all FTDI chips. The strings default to null in a new struct, so fill
    /// them before writing them out.
    /// </summary>
    public struct FtdiDeviceCommonEeprom
    {
        public UInt16 VendorIdentifier;
        public UInt16 ProductIdentifier;
        public string ManufacturerName;
        public string ManufacturerIdentifier;
        public string DeviceName;
        public string SerialNumber;
        public UInt16 MaximumPower;
        public Boolean PlugAndPlay;
        public Boolean SelfPowered;
        public Boolean RemoteWakeup;
    }

}
