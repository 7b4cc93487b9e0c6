using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Static storage class for constants and functions related to the HMS Industrial Networks 'Hicp'-protocol.
    /// </summary>
    public static class HmsHicp
    {
        /// <summary>
        /// UDP port number used by the protocol.
        /// </summary>
        public const int PORT_NUMBER = 3250;

        /// <summary>
        /// Searches for MATs that react to search requests.
        /// </summary>
        /// <returns>Information on module interfaces that were detected.</returns>
        public static HmsHicpModuleInfo[] FindModules()
        {
            List<HmsHicpModuleInfo> modules = new List<HmsHicpModuleInfo>();
            List<NetworkInterface> interfaces = new List<NetworkInterface>();

            // The listener is bound before any search is sent, so fast replies are not lost.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                foreach (NetworkInterface candidate in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only Ethernet interfaces that are up are searched.
                    if (candidate.NetworkInterfaceType != NetworkInterfaceType.Ethernet || candidate.OperationalStatus != OperationalStatus.Up) continue;

                    foreach (var unicast in candidate.GetIPProperties().UnicastAddresses)
                    {
                        if (unicast.Address.AddressFamily != AddressFamily.InterNetwork) continue;

                        // The sender binds to the interface address, so the broadcast leaves
                        // through that interface.
                        using (UdpClient sender = new UdpClient(new IPEndPoint(unicast.Address, PORT_NUMBER)))
                        {
                            //Construct SEARCH-command.
                            byte[] search = Bytes.Combine(new byte[] { 0xC1, 0xAB, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, candidate.GetPhysicalAddress().GetAddressBytes(), new byte[] { 0x00, 0x00, 0x00, 0x00 });

                            sender.Send(search, search.Length, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                        }

                        // Each interface is searched once, from its first IPv4 address.
                        interfaces.Add(candidate);
                        break;
                    }
                }

                DateTime expiration = DateTime.Now.AddSeconds(2);

                // Collects replies for two seconds after the searches are sent.
                while (expiration > DateTime.Now)
                {
                    if (listener.Available == 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }

                    IPEndPoint source = new IPEndPoint(IPAddress.Any, PORT_NUMBER);
                    byte[] datagram = listener.Receive(ref source);

                    //Check for valid 'Found'-response.
                    const int EXTENSION_LENGTH_OFFSET = 18;

                    // Bytes 16 and 17 hold the length of the extension area that starts at offset
                    // 18, and that length must match exactly.
                    if (datagram.Length <= EXTENSION_LENGTH_OFFSET) continue;
                    if (datagram[0] != 0xC1 || datagram[1] != 0xAB) continue;

                    if (BitConverter.ToUInt16(datagram, 16) != datagram.Length - EXTENSION_LENGTH_OFFSET) continue;

                    //Verify association with responsive module.
                    foreach (NetworkInterface candidate in interfaces)
                    {
                        // Bytes 2 to 7 must hold the MAC of the searching interface, tying the
                        // reply to one of our requests.
                        if (!Bytes.Identical(datagram, 2, candidate.GetPhysicalAddress().GetAddressBytes(), 0, 6)) continue;

                        HmsHicpModuleInfo module = new HmsHicpModuleInfo();
                        module.EthernetInterface = candidate;
                        module.MacAddress = new PhysicalAddress(Bytes.Extract(datagram, 8, 6));
                        // A module that answers more than once is listed only once, keyed by its
                        // MAC in bytes 8 to 13.
                        if (modules.Exists(i => module.MacAddress.Equals(i.MacAddress))) break;

                        //Read extensions of 'Found'-response.
                        int extension = EXTENSION_LENGTH_OFFSET;

                        // Each extension is a type byte, a length byte and the value. Parsing
                        // stops when the declared length would run past the datagram.
                        while (datagram.Length - extension > 2 && datagram[extension + 1] <= datagram.Length - extension - 2)
                        {
                            switch (datagram[extension])
                            {
                                case 0x01: //Module version.
                                    module.ModuleVersion = Encoding.ASCII.GetString(datagram, extension + 2, datagram[extension + 1]);
                                    break;

                                case 0x02: //Module name.
                                    module.ModuleName = Encoding.ASCII.GetString(datagram, extension + 2, datagram[extension + 1]);
                                    break;

                                case 0x04: //IP-address.
                                    if (datagram[extension + 1] != 4) break;

                                    Array.Reverse(datagram, extension + 2, 4);
                                    module.IpAddress = new IPAddress(BitConverter.ToUInt32(datagram, extension + 2));
                                    break;

                                case 0x05: //Subnet mask.
                                    if (datagram[extension + 1] != 4) break;

                                    Array.Reverse(datagram, extension + 2, 4);
                                    module.SubnetMask = new IPAddress(BitConverter.ToUInt32(datagram, extension + 2));
                                    break;

                                case 0x06: //Default gateway.
                                    if (datagram[extension + 1] != 4) break;

                                    Array.Reverse(datagram, extension + 2, 4);
                                    module.DefaultGateway = new IPAddress(BitConverter.ToUInt32(datagram, extension + 2));
                                    break;

                                case 0x07: //Primary DNS.
                                    if (datagram[extension + 1] != 4) break;

                                    Array.Reverse(datagram, extension + 2, 4);
                                    module.PrimaryDns = new IPAddress(BitConverter.ToUInt32(datagram, extension + 2));
                                    break;

                                case 0x08: //Secondary DNS.
                                    if (datagram[extension + 1] != 4) break;

                                    Array.Reverse(datagram, extension + 2, 4);
                                    module.SecondaryDns = new IPAddress(BitConverter.ToUInt32(datagram, extension + 2));
                                    break;

                                case 0x09: //DHCP.
                                    // Reads one value byte without checking the declared length.
                                    module.DhcpEnabled = datagram[extension + 2] != 0;
                                    break;

                                case 0x0A: //Host name.
                                    module.HostName = Encoding.ASCII.GetString(datagram, extension + 2, datagram[extension + 1]);
                                    break;
                            }

                            extension += datagram[extension + 1] + 2;
                        }

                        modules.Add(module);
                        break;
                    }
                }
            }

            // Pads each octet to three digits so a text sort gives numeric order, for example 010
            // before 100. A module with no IP extension has a null address here.
            return modules.OrderBy(i =>
            {
                if (i.IpAddress == null) return string.Empty;

                return string.Format("{0:D3}{1:D3}{2:D3}{3:D3}",
                    i.IpAddress.GetAddressBytes()[0], i.IpAddress.GetAddressBytes()[1], i.IpAddress.GetAddressBytes()[2], i.IpAddress.GetAddressBytes()[3]);
            }).ToArray();
        }

        /// <summary>
        /// Searches an MAT that is assigned to a specific IP-address.
        /// </summary>
        /// <param name="ip">IP-address to search for.</param>
        public static bool TryGetInfo(IPAddress ip, out HmsHicpModuleInfo result)
        {
            // On failure the result is an empty info object, not null.
            result = new HmsHicpModuleInfo();

            foreach (HmsHicpModuleInfo module in FindModules())
                if (module.IpAddress != null && module.IpAddress.Equals(ip))
                {
                    result = module;
                    return true;
                }

            return false;
        }
    }
}
