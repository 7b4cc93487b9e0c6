// HmsHicp.cs
//
// Dependencies:
//     Selvinex.Common.Bytes

using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Every method opens its own UDP sockets on PORT_NUMBER and polls them, waiting up to two
    /// seconds for each stage of an exchange.
    /// </summary>
    public static class HmsHicp
    {
        /// <summary>
        /// This is also the local bind port of every socket here, so requests and replies share it.
        /// </summary>
        public const int PORT_NUMBER = 3250;
        /// <summary>
        /// Every packet built or accepted here starts with this value, which is written and read
        /// through BitConverter.
        /// </summary>
        private const ushort DATA_SIGN = 0xABC1;

        #region Private methods

        /// <summary>
        /// Broadcasts a discovery ping from the first IPv4 address of each active Ethernet or Wi-Fi
        /// adapter. Callers open their listening socket before calling this, so no reply arrives
        /// before that socket is bound.
        /// </summary>
        private static void SendPing()
        {
            var networks = NetworkInterface.GetAllNetworkInterfaces().Where(i => (i.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                                                  i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) && i.OperationalStatus == OperationalStatus.Up);

            foreach (var networkInterface in networks)
            {
                var ipAddresses = networkInterface.GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork);

                foreach (var ipAddress in ipAddresses)
                {
                    using (var udp = new UdpClient(new IPEndPoint(ipAddress.Address, PORT_NUMBER)))
                    {
                        // The packet is the marker, a fixed six-byte field, this adapter's MAC and
                        // four zero bytes, 18 bytes in all. That is the header length TryParseInfo
                        // skips, and it leaves a zero body length at offset 16.
                        udp.Send(Bytes.Combine(BitConverter.GetBytes(DATA_SIGN), Bytes.FromString("FF-FF-FF-FF-FF-FF"), networkInterface.GetPhysicalAddress().GetAddressBytes(), new byte[4]), 18, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                        // Only one address per adapter is used.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Validates a reply and fills a module record from it. False means a malformed header, or
        /// no active local adapter owns the MAC in bytes 2-7. The layout is: bytes 0-1 marker, 2-7
        /// host adapter MAC, 8-13 module MAC, 16-17 body length, then tag-length-value entries from
        /// offset 18.
        /// </summary>
        private static bool TryParseInfo(byte[] data, out HmsHicpModuleInfo result)
        {
            result = new HmsHicpModuleInfo();
            var offset = 18;

            // Packets under 64 bytes are rejected, which drops the 18- and 23-byte packets used
            // elsewhere here. The length field must equal the exact body size, so a 90-byte reply
            // needs 72 at offset 16.
            if (data.Length >= 64 && BitConverter.ToUInt16(data, 0) == DATA_SIGN && BitConverter.ToUInt16(data, 16) == data.Length - offset)
            {
                // The matching adapter is kept in the record so that later requests to this module
                // are sent from it.
                var network = NetworkInterface.GetAllNetworkInterfaces().Where(i =>
                {
                    var type = i.NetworkInterfaceType;

                    if (type == NetworkInterfaceType.Ethernet || type == NetworkInterfaceType.Wireless80211)
                        if (i.OperationalStatus == OperationalStatus.Up)
                            return Bytes.Identical(data, 2, i.GetPhysicalAddress().GetAddressBytes(), 0, 6);

                    return false;
                }).FirstOrDefault();

                if (network == null)
                    return false;

                result = new HmsHicpModuleInfo(network, new PhysicalAddress(Bytes.Extract(data, 8, 6)));

                // Each entry is a tag byte, a length byte and that many value bytes. Parsing stops
                // when two or fewer bytes remain or when a length runs past the end. For example,
                // tag 2 with length 5 at offset 18 reads the name from bytes 20-24 and moves
                // offset to 25. Unknown tags are skipped.
                while (data.Length - offset > 2 && data[offset + 1] <= data.Length - offset - 2)
                {
                    // Text tags 1, 2 and 10 are ASCII of the declared length. Address tags 4 to 8
                    // are used only when their length is exactly 4.
                    if (data[offset] == 1)
                        result.ModuleVersion = System.Text.Encoding.ASCII.GetString(data, offset + 2, data[offset + 1]);
                    else if (data[offset] == 2)
                        result.ModuleName = System.Text.Encoding.ASCII.GetString(data, offset + 2, data[offset + 1]);
                    else if (data[offset] == 4 && data[offset + 1] == 4)
                    {
                        // The value bytes are reversed in place before the UInt32 read, so the
                        // received array is altered. Tags 5 to 8 do the same.
                        Array.Reverse(data, offset + 2, 4);
                        result.DeviceConfiguration.IpAddress = new IPAddress(BitConverter.ToUInt32(data, offset + 2));
                    }
                    else if (data[offset] == 5 && data[offset + 1] == 4)
                    {
                        Array.Reverse(data, offset + 2, 4);
                        result.DeviceConfiguration.SubnetMask = new IPAddress(BitConverter.ToUInt32(data, offset + 2));
                    }
                    else if (data[offset] == 6 && data[offset + 1] == 4)
                    {
                        Array.Reverse(data, offset + 2, 4);
                        result.DeviceConfiguration.DefaultGateway = new IPAddress(BitConverter.ToUInt32(data, offset + 2));
                    }
                    else if (data[offset] == 7 && data[offset + 1] == 4)
                    {
                        Array.Reverse(data, offset + 2, 4);
                        result.DeviceConfiguration.PrimaryDns = new IPAddress(BitConverter.ToUInt32(data, offset + 2));
                    }
                    else if (data[offset] == 8 && data[offset + 1] == 4)
                    {
                        Array.Reverse(data, offset + 2, 4);
                        result.DeviceConfiguration.SecondaryDns = new IPAddress(BitConverter.ToUInt32(data, offset + 2));
                    }
                    else if (data[offset] == 9)
                        result.DeviceConfiguration.DhcpEnabled = data[offset + 2] != 0;
                    else if (data[offset] == 10)
                        result.DeviceConfiguration.HostName = System.Text.Encoding.ASCII.GetString(data, offset + 2, data[offset + 1]);

                    offset += data[offset + 1] + 2;
                }

                // A valid header with an empty body still succeeds, leaving zero addresses and
                // empty strings.
                return true;
            }

            return false;
        }

        #endregion

        #region Public methods

        /// <param name="mac">The MAC address used for selection.</param>
        /// <param name="result">The module info found.</param>
        /// <returns>True if a module with the given MAC address answered, otherwise false.</returns>
        public static bool TryGetInfo(PhysicalAddress mac, out HmsHicpModuleInfo result)
        {
            result = new HmsHicpModuleInfo();

            // The socket is bound to all local addresses before the ping goes out, so replies are
            // queued even if they arrive at once.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                SendPing();
                DateTime deadline = DateTime.Now.AddSeconds(2.0);

                while (deadline > DateTime.Now)
                {
                    // Available is polled rather than blocking in Receive, so the loop can stop at
                    // the deadline. The one-millisecond sleep keeps it from spinning.
                    if (udp.Available > 0)
                    {
                        IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, PORT_NUMBER);

                        HmsHicpModuleInfo info;
                        // Unparseable packets and other modules' replies are read and skipped, and
                        // the deadline is not extended for them.
                        if (!TryParseInfo(udp.Receive(ref remoteEP), out info) || !info.MacAddress.Equals(mac))
                            continue;

                        result = info;
                        return true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }
            }

            return false;
        }

        public static bool TryGetInfo(IPAddress ip, out HmsHicpModuleInfo result)
        {
            result = new HmsHicpModuleInfo();
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                SendPing();
                var deadline = DateTime.Now.AddSeconds(2.0);
                while (deadline > DateTime.Now)
                {
                    if (udp.Available > 0)
                    {
                        var remoteEP = new IPEndPoint(IPAddress.Any, PORT_NUMBER);

                        HmsHicpModuleInfo info;
                        if (!TryParseInfo(udp.Receive(ref remoteEP), out info) || !info.DeviceConfiguration.IpAddress.Equals(ip))
                            continue;
                        
                        result = info;
                        return true;
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the TryGetInfo overloads, this always waits the full two seconds.
        /// </summary>
        public static HmsHicpModuleInfo[] FindModules()
        {
            var result = new System.Collections.Generic.List<HmsHicpModuleInfo>();

            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                SendPing();

                DateTime deadline = DateTime.Now.AddSeconds(2.0);

                while (deadline > DateTime.Now)
                {
                    if (udp.Available > 0)
                    {
                        HmsHicpModuleInfo info;
                        var remoteEP = new IPEndPoint(IPAddress.Any, PORT_NUMBER);

                        // Duplicates are matched by module MAC and the first reply is kept. A
                        // module heard through two host adapters therefore appears once, tied to
                        // the adapter of the earlier reply.
                        if (TryParseInfo(udp.Receive(ref remoteEP), out info) && !result.Exists(i => i.MacAddress.Equals(info.MacAddress)))
                            result.Add(info);
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            }

            result.Sort((info1, info2) =>
            {
                if (info1.DeviceConfiguration.IsIpAddressUnset && !info2.DeviceConfiguration.IsIpAddressUnset)
                    return 1;
                else if (!info1.DeviceConfiguration.IsIpAddressUnset && info2.DeviceConfiguration.IsIpAddressUnset)
                    return -1;
                else
                    return string.Compare(info1.DeviceConfiguration.IpAddressAsHex, info2.DeviceConfiguration.IpAddressAsHex);                
            });

            return result.ToArray();
        }
        
        /// <summary>
        /// Writes a configuration to the module with this MAC and reads it back, with a separate
        /// two-second wait for each stage. It finds the module by ping, sends an 18-byte request
        /// from the adapter the module answered on, and waits for a 23-byte reply ending in 10. It
        /// then sends the configuration with four bytes echoed from that reply and pings again. It
        /// returns true only when the re-read record matches every requested field.
        /// </summary>
        public static bool SetConfiguration(PhysicalAddress mac, HmsHicpDeviceConfiguration configuration, out HmsHicpModuleInfo result)
        {
            result = new HmsHicpModuleInfo();

            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                SendPing();
                var deadline = DateTime.Now.AddSeconds(2.0);

                while (deadline > DateTime.Now)
                {
                    if (udp.Available > 0)
                    {
                        HmsHicpModuleInfo info;
                        var remoteEP = new IPEndPoint(IPAddress.Any, PORT_NUMBER);
                        if (!TryParseInfo(udp.Receive(ref remoteEP), out info) || !info.MacAddress.Equals(mac))
                            continue;
                        
                        // Selects the active local adapter whose MAC the module addressed;
                        // normally exactly one matches.
                        foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(i =>
                        {
                            if (i.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                if (i.OperationalStatus == OperationalStatus.Up)
                                    return i.GetPhysicalAddress().Equals(info.EthernetInterface.GetPhysicalAddress());

                            return false;
                        }))
                        {
                            // First throws if the adapter has no IPv4 address. Replies are read
                            // from the listener udp, not from this sender.
                            using (var sender = new UdpClient(new IPEndPoint(networkInterface.GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork).First().Address, PORT_NUMBER)))
                            {
                                   // The request is the module MAC, this adapter's MAC and a
                                   // four-byte tail ending in a zero body length, 18 bytes in all.
                                   var packet = Bytes.Combine(
                                                              Bytes.Combine(BitConverter.GetBytes(DATA_SIGN)),
                                                              info.MacAddress.GetAddressBytes(),
                                                              info.EthernetInterface.GetPhysicalAddress().GetAddressBytes(),
                                                              Bytes.FromString("00-01-00-00"));
                                   sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                                // The shared deadline is reset here, so once this stage lapses the
                                // outer wait ends too.
                                deadline = DateTime.Now.AddSeconds(2.0);

                                while (deadline > DateTime.Now)
                                {
                                    if (udp.Available > 0)
                                    {
                                        packet = udp.Receive(ref remoteEP);

                                        int headerLength = 18;
                                        // Accepts only a 23-byte reply (18-byte header plus 5-byte
                                        // body) from the target whose last byte is 10. Its body
                                        // bytes 18-21 are echoed into the next packet.
                                        if (packet.Length > headerLength && BitConverter.ToUInt16(packet, 0) == DATA_SIGN &&
                                            BitConverter.ToUInt16(packet, 16) == packet.Length - headerLength &&
                                            info.MacAddress.Equals(new PhysicalAddress(Bytes.Extract(packet, 8, 6))) &&
                                            packet.Length == headerLength + 5 && packet.Last() == 10)
                                        {
                                            // The name is cut to 255 characters so its length fits
                                            // one byte. ASCII gives one byte per character, and a
                                            // null or empty name sends length 0.
                                            byte[] bytes = string.IsNullOrEmpty(configuration.HostName) ? new byte[0] : System.Text.Encoding.ASCII.GetBytes(configuration.HostName.Length > byte.MaxValue ? configuration.HostName.Substring(0, byte.MaxValue) : configuration.HostName);

                                            // The body length of 71 plus the name length counts
                                            // the 4 echoed bytes, the fixed 34-byte block, five
                                            // 4-byte addresses, four 2-byte tag pairs, the 2-byte
                                            // name header and the 3-byte DHCP entry. A name of
                                            // PLC1 gives 75 and a 93-byte packet. Null addresses
                                            // go out as four zero bytes.
                                            packet = Bytes.Combine(
                                                            Bytes.Combine(BitConverter.GetBytes(DATA_SIGN)),  //DATA_SIGN
                                                            info.MacAddress.GetAddressBytes(),                //MAC
                                                            info.EthernetInterface.GetPhysicalAddress().GetAddressBytes(), //Interface MAC
                                                            Bytes.FromString("00-02"),
                                                            BitConverter.GetBytes((ushort)(71 + bytes.Length)),
                                                            Bytes.Extract(packet, headerLength, 4),                     
                                                            
                                                            Bytes.FromString("41-D1-56-62-11-32-34-C0-BE-14-41-34-35-A2-02-15-FE-08-6A-73-8D-3F-C1-AE-3C-02-38-58-63-81-E6-10-00-04"),
                                                            configuration.IpAddress != null ? Bytes.Extract(configuration.IpAddress.GetAddressBytes(), 0, 4, true) : new byte[4],
                                                            Bytes.FromString("01-04"),
                                                            configuration.SubnetMask != null ? Bytes.Extract(configuration.SubnetMask.GetAddressBytes(), 0, 4, true) : new byte[4],
                                                            Bytes.FromString("02-04"),
                                                            configuration.DefaultGateway != null ? Bytes.Extract(configuration.DefaultGateway.GetAddressBytes(), 0, 4, true) : new byte[4],
                                                            Bytes.FromString("03-04"),
                                                            configuration.PrimaryDns != null ? Bytes.Extract(configuration.PrimaryDns.GetAddressBytes(), 0, 4, true) : new byte[4],
                                                            Bytes.FromString("04-04"),
                                                            configuration.SecondaryDns != null ? Bytes.Extract(configuration.SecondaryDns.GetAddressBytes(), 0, 4, true) : new byte[4],
                                                            new byte[2]{ 6, (byte) bytes.Length },
                                                            bytes,
                                                            new byte[3]{ 5, 1, Convert.ToByte(configuration.DhcpEnabled) }
                                                        );
                                            sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                                            // After one second, the SendPing packet is re-sent
                                            // from this adapter only, and the reply is parsed and
                                            // compared below.
                                            Thread.Sleep(1000);
                                            sender.Send(Bytes.Combine(BitConverter.GetBytes(DATA_SIGN), Bytes.FromString("FF-FF-FF-FF-FF-FF"),
                                                networkInterface.GetPhysicalAddress().GetAddressBytes(), new byte[4]), 18,
                                                new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                                            // When this window lapses, the enclosing wait ends as
                                            // well because it shares the deadline, and the method
                                            // returns false.
                                            deadline = DateTime.Now.AddSeconds(2.0);

                                            while (deadline > DateTime.Now)
                                            {
                                                // Each parse overwrites result, so after a timeout
                                                // it holds whatever the last packet produced.
                                                if (udp.Available > 0 && TryParseInfo(udp.Receive(ref remoteEP), out result) && result.MacAddress.Equals(mac))
                                                {
                                                    // This is the same seven-field test as
                                                    // HmsHicpDeviceConfiguration.Equals, with an
                                                    // ordinal, case-sensitive host name comparison.
                                                    return result.DeviceConfiguration.IpAddress.Equals(configuration.IpAddress) && result.DeviceConfiguration.SubnetMask.Equals(configuration.SubnetMask) && (result.DeviceConfiguration.DefaultGateway.Equals(configuration.DefaultGateway) && result.DeviceConfiguration.PrimaryDns.Equals(configuration.PrimaryDns)) && (result.DeviceConfiguration.SecondaryDns.Equals(configuration.SecondaryDns) && result.DeviceConfiguration.DhcpEnabled == configuration.DhcpEnabled && result.DeviceConfiguration.HostName.Equals(configuration.HostName));
                                                }

                                                Thread.Sleep(1);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Thread.Sleep(1);
                                    }
                                }
                            }
                        }
                        // Once the target answers the first ping, the search ends here unless
                        // verification has already returned.
                        return false;
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the same 18-byte request as SetConfiguration from the module's adapter. It then
        /// answers each matching 23-byte reply within two seconds with a second packet. It always
        /// blocks for the full period and reports nothing back.
        /// </summary>
        public static void SendWink(HmsHicpModuleInfo info)
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Any, PORT_NUMBER)))
            {
                // A default record has a null EthernetInterface, which fails here, and First
                // throws if the adapter has no IPv4 address.
                using (var udp = new UdpClient(new IPEndPoint( info.EthernetInterface.GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork).First().Address, PORT_NUMBER)))
                {
                    var packet = Bytes.Combine(
                                        Bytes.Combine(BitConverter.GetBytes(DATA_SIGN)), 
                                        info.MacAddress.GetAddressBytes(),
                                        info.EthernetInterface.GetPhysicalAddress().GetAddressBytes(), 
                                        Bytes.FromString("00-01-00-00"));
                    udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, PORT_NUMBER);

                    var deadline = DateTime.Now.AddSeconds(2.0);

                    while (deadline > DateTime.Now)
                    {
                        if (receiver.Available > 0)
                        {
                            packet = receiver.Receive(ref remoteEP);

                            int headerLength = 18;
                            if (packet.Length > headerLength && BitConverter.ToUInt16(packet, 0) == DATA_SIGN && BitConverter.ToUInt16(packet, 16) == packet.Length - headerLength && 
                                info.MacAddress.Equals(new PhysicalAddress(Bytes.Extract(packet, 8, 6))) && packet.Length == headerLength + 5 && packet.Last() == 10)
                            {
                                // The body is four bytes echoed from the reply, then a fixed
                                // 33-byte block. The header's last pair, read little-endian like
                                // offset 16, gives 37, which is exactly that body.
                                packet = Bytes.Combine(Bytes.Combine(System.BitConverter.GetBytes(DATA_SIGN)), info.MacAddress.GetAddressBytes(),
                                    info.EthernetInterface.GetPhysicalAddress().GetAddressBytes(), Bytes.FromString("00-03-25-00"),
                                    Bytes.Extract(packet, headerLength, 4),
                                    Bytes.FromString("12-22-1E-07-EA-30-E1-09-95-7E-3E-BA-B1-23-C3-F2-85-29-19-3D-E3-E4-C9-09-86-F2-95-C0-83-37-BD-C3-00"));
                                // Every qualifying reply in the window gets its own packet.
                                udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.Broadcast, PORT_NUMBER));
                            }
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }
                    return;
                }
            }
        }

        #endregion
    }
}
