using System.Net.NetworkInformation;

namespace Selvinex.IO
{
    /// <summary>
    /// Link, speed and duplex state for each of the two ports; MacAddress is null by default.
    /// </summary>
    public struct JsonSocketNetworkEthstatus
    {
        public PhysicalAddress MacAddress;
        public bool Comm1Link;
        public bool Comm1HighSpeed;
        public bool Comm1FullDuplex;
        public bool Comm2Link;
        public bool Comm2HighSpeed;
        public bool Comm2FullDuplex;
    }
}
