using System.Net;
using System.Net.NetworkInformation;

namespace Selvinex.IO
{
    /// <summary>
    /// Reference-type fields start out null in a new struct, so check an address or interface for
    /// null before using it.
    /// </summary>
    public struct HmsHicpModuleInfo
    {
        public NetworkInterface EthernetInterface;
        public PhysicalAddress MacAddress;
        public string ModuleVersion;
        public string ModuleName;
        public IPAddress IpAddress;
        public IPAddress SubnetMask;
        public IPAddress DefaultGateway;
        public IPAddress PrimaryDns;
        public IPAddress SecondaryDns;
        public bool DhcpEnabled;
        public string HostName;
    }
}
