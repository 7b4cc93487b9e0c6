using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// The string fields are null until they are filled from the device.
    /// </summary>
    public struct WinUsbPipeDeviceSummary
    {
        public WinusbDeviceDescriptor DeviceDescriptor;
        public string ManufacturerName;
        public string ProductName;
        public string SerialNumber;
    }
}
