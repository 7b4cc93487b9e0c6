/*
 * Bundles a WinUSB device descriptor with the manufacturer, product and serial number strings.
 */
namespace Selvinex.IO
{
    public struct WinUsbPipeDeviceSummary
    {
        public Wrapping.WinusbDeviceDescriptor DeviceDescriptor;
        public string ManufacturerName;
        public string ProductName;
        public string SerialNumber;
    }

}
