/*
 * Holds the addressing a module reports or is given: HmsHicp.TryParseInfo fills it from reply
 * tags, SetConfiguration sends it, and FindModules sorts on the two derived properties.
 */
using System;
using System.Net;

namespace Selvinex.IO
{
    public struct HmsHicpDeviceConfiguration
    {
        public IPAddress IpAddress;
        public IPAddress SubnetMask;
        public IPAddress DefaultGateway;
        public IPAddress PrimaryDns;
        public IPAddress SecondaryDns;
        public bool DhcpEnabled;
        public string HostName;

        public string IpAddressAsHex => string.Format(
            "{0:X2}{1:X2}{2:X2}{3:X2}",
            this.IpAddress.GetAddressBytes()[0],
            this.IpAddress.GetAddressBytes()[1],
            this.IpAddress.GetAddressBytes()[2],
            this.IpAddress.GetAddressBytes()[3]);

        public bool IsIpAddressUnset 
            => this.IpAddress.GetAddressBytes()[0] == 0 && 
               this.IpAddress.GetAddressBytes()[1] == 0 && 
               this.IpAddress.GetAddressBytes()[2] == 0 && 
               this.IpAddress.GetAddressBytes()[3] == 0;

        public HmsHicpDeviceConfiguration(IPAddress ip, IPAddress subnet, IPAddress gateway)
        {
            this.IpAddress = ip;
            this.SubnetMask = subnet;
            this.DefaultGateway = gateway;
            this.PrimaryDns = new IPAddress(new byte[4]);
            this.SecondaryDns = new IPAddress(new byte[4]);
            this.DhcpEnabled = false;
            this.HostName = string.Empty;
        }

        public HmsHicpDeviceConfiguration(IPAddress ip, IPAddress subnet)
          : this(ip, subnet, new IPAddress(new byte[4]))
        {
        }

        /// <summary>
        /// This is an overload, not an override of object.Equals, so default equality ignores it.
        /// Host names are compared ordinally and case-sensitively.
        /// </summary>
        public bool Equals(HmsHicpDeviceConfiguration a)
        {
            if (this.IpAddress.Equals(a.IpAddress) && this.SubnetMask.Equals(a.SubnetMask) && (this.DefaultGateway.Equals(a.DefaultGateway) && this.PrimaryDns.Equals(a.PrimaryDns)) && (this.SecondaryDns.Equals(a.SecondaryDns) && this.DhcpEnabled == a.DhcpEnabled))
                return this.HostName.Equals(a.HostName);
            return false;
        }
    }
}
