/*
 * Records one module: the host adapter it answered through, its MAC, its version and name text,
 * and its addressing. The constructor zero-fills what parsing overwrites, while a default instance
 * leaves every field null.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace Selvinex.IO
{
    public struct HmsHicpModuleInfo
    {
        public NetworkInterface EthernetInterface;
        public PhysicalAddress MacAddress;
        public string ModuleVersion;
        public string ModuleName;
        public HmsHicpDeviceConfiguration DeviceConfiguration;

        public HmsHicpModuleInfo(NetworkInterface network, PhysicalAddress mac)
        {
            this.EthernetInterface = network;
            this.MacAddress = mac;
            this.ModuleVersion = this.ModuleName = string.Empty;
            this.DeviceConfiguration = new HmsHicpDeviceConfiguration(new IPAddress(new byte[4]), new IPAddress(new byte[4]));
        }
    }
}
