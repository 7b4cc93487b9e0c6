/*
 * Runs a Hilscher cifX card with EtherNet/IP scanner firmware as a cyclic port. OpenCyclicPort
 * opens the driver and the card's first channel, then asks the scanner for its device list through
 * request/response packets and builds one slave per accepted device before switching host and bus
 * state on. Cyclic output is written straight into the channel's I/O area. Input is read only for
 * devices whose handle appears in a second packet list. Parameter reads and writes are sent as
 * packets addressed to the device's IP address. The handles from OpenCyclicPort serve every later
 * call until ClosePort releases them.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Selvinex.IO
{
    public class HilscherEthernetip : EthernetipPort
    {
        /// <summary>
        /// Board index for xDriverEnumChannels; it also forms the port name, so card 2 gives
        /// "Card2".
        /// </summary>
        public byte Card { get; private set; }

        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;
        private const String CARD_PREFIX = "Card";

        /// <summary>
        /// Driver and channel handles, set by OpenCyclicPort and used by every transfer until
        /// ClosePort closes them.
        /// </summary>
        private IntPtr dhandle;
        private IntPtr chandle;
        /// <summary>
        /// Incremented before each request and sent as the packet Id; AcyclicQuery accepts a
        /// response only if its Id matches.
        /// </summary>
        private Int32 counter;

        public HilscherEthernetip(Byte card)
            : base(INTERFACE_VENDOR, CARD_PREFIX + card)
        {
            Card = card;
        }

        /// <summary>
        /// Accepts exactly three words (interface type, vendor, "Card" plus a number), so
        /// "EtherNetIP Hilscher Card3" yields card 3; a number outside 0 to 255 or any other word
        /// count leaves result null.
        /// </summary>
        public static Boolean TryParse(String s, out HilscherEthernetip result)
        {
            result = null;
            String[] words = Strings.GetWords(s);

            if (words.Length == 3)
            {
                if (words[0] == CommunicationPortInterfaceType.EtherNetIP.ToString())
                {
                    if (words[1] == INTERFACE_VENDOR.ToString())
                    {
                        if (words[2].StartsWith(CARD_PREFIX))
                        {
                            Byte card;

                            if (Byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out card))
                            {
                                result = new HilscherEthernetip(card);
                            }
                        }
                    }
                }
            }

            return result != null;
        }

        protected override CyclicPortSlave[] OpenCyclicPort()
        {
            // A failure after the driver was opened closes the handles opened so far again.
            Cifx32dll.Assert(Cifx32dll.xDriverOpen(out dhandle));
            chandle = IntPtr.Zero;
            return Cifx32dll.CloseOnFailure(dhandle, () => chandle, OpenChannel);
        }

        private CyclicPortSlave[] OpenChannel()
        {
            List<HilscherEthernetipSlave> slaves = new List<HilscherEthernetipSlave>();

            Cifx32dllChannelInfo channelInfo;

            // Channel 0 of the selected board is enumerated only to get its board name, which
            // xChannelOpen needs.
            Cifx32dll.Assert(Cifx32dll.xDriverEnumChannels(dhandle, Card, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out channelInfo));
            Cifx32dll.Assert(Cifx32dll.xChannelOpen(dhandle, channelInfo.BoardName, 0, out chandle));

            // The reply is read as 4-byte values; the first is skipped and each later value is
            // used as a device handle. A 12-byte reply, for example, gives handles at offsets 4
            // and 8.
            Byte[] scanlist = AcyclicQuery(0x20, 0x2F08, BitConverter.GetBytes((UInt32)1));

            // Fewer than two values means the list holds no handle after the first entry, so the
            // port refuses to open.
            if (scanlist.Length / 4 < 2)
            {
                throw new ErrorInfo(TEXT_NO_SLAVES_CONFIGURED.GetString());
            }

            for (Int32 i = 1; i < scanlist.Length / 4; i++)
            {
                // Each handle is sent back to fetch that device's record; a reply shorter than 120
                // bytes makes the HilscherEthernetipDevice constructor throw, which aborts the
                // open.
                HilscherEthernetipDevice device = new HilscherEthernetipDevice
                    (AcyclicQuery(0x20, 0x2F0A, Bytes.Extract(scanlist, i * 4, 4)));
                

                // Only these two fixed vendor/product combinations become slaves; any other device
                // is skipped without an error.
                if ((device.VendorId == 0x1234 && device.ProductCode == 0x4321) ||
                    (device.VendorId == 900 && device.ProductType == 43))
                {
                    IPAddress ipAddress;

                    if (IPAddress.TryParse(device.IpAddress, out ipAddress))
                    {
                        // Every accepted device is mapped to 16 bytes of output and 16 bytes of
                        // input at offset 0, so all slaves use the same region of the I/O image.
                        slaves.Add(new HilscherEthernetipSlave(ipAddress.ToString(), 707, 16, 0, 16, 0, device.SlaveHandle, ipAddress));                        
                    }
                }
            }

            Int32 state;

            // Host state is switched on before bus state; the bus gets up to 6000 ms.
            Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 1, out state, 100));
            Cifx32dllReturnCode rc = Cifx32dll.xChannelBusState(chandle, 1, out state, 6000);

            // Wenn die Kommunikationsverbindung nicht hergestellt werden konnte, dann wird keine Exception geworfen
            if (rc != Cifx32dllReturnCode.DevNoComFlag)
            {
                Cifx32dll.Assert(rc);
            }

            return slaves.ToArray();
        }

        /// <summary>
        /// Releases in the reverse order of OpenCyclicPort: bus off, host off, then channel, then
        /// driver. The channel and driver are closed even if an earlier step throws.
        /// </summary>
        protected override void ClosePort()
        {
            Int32 state;

            try
            {
                Cifx32dll.Assert(Cifx32dll.xChannelBusState(chandle, 0, out state, 100));
                Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 0, out state, 100));
            }
            finally
            {
                Cifx32dll.Close(chandle, dhandle);
            }
        }

        protected override void SendData(CyclicPortSlave slave, Byte[] data)
        {
            // Writes at most OutputLength bytes: a 20-byte array for a 16-byte slave is cut to 16,
            // and a shorter array is written at its own length.
            Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0, slave.OutputOffset, Math.Min(data.Length, slave.OutputLength), data, 100));
        }

        /// <summary>
        /// Fetches the second handle list on every call. data is non-null only when input arrives
        /// for the first time or differs from the last value, so callers see changes only.
        /// </summary>
        protected override void ReceiveData(CyclicPortSlave slave, out Byte[] data, out CyclicPortDiagnostics diagnostics)
        {
            data = null;
            diagnostics = null;

            Byte[] buffer = AcyclicQuery(0x20, 0x2F08, BitConverter.GetBytes((UInt32)2));

            for (Int32 i = 1; i < buffer.Length / 4; i++)
            {
                if (BitConverter.ToUInt32(buffer, i * 4) == ((HilscherEthernetipSlave)slave).SlaveHandle)
                {
                    // The read goes into the slave's own buffer, so it can be compared with Input
                    // before Input is updated.
                    Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0, slave.InputOffset, slave.InputLength, ((HilscherEthernetipSlave)slave).Buffer, 100));
                    
                    if (slave.Input == null)
                    {
                        slave.Input = Bytes.Extract(((HilscherEthernetipSlave)slave).Buffer, slave.InputLength);
                        data = slave.Input;
                    }
                    else if (!Bytes.Identical(slave.Input, ((HilscherEthernetipSlave)slave).Buffer))
                    {
                        Buffer.BlockCopy(((HilscherEthernetipSlave)slave).Buffer, 0, slave.Input, 0, slave.InputLength);
                        data = slave.Input;
                    }
                    return;
                }
            }

            // A handle missing from the list clears Input, so when the device returns its full
            // input is reported again as new data.
            slave.Input = null;
        }

        protected override void WriteData(CyclicPortSlave slave, UInt16 index, Byte[] data)
        {
            // Write and read use the same command with the slave's IP address bytes, the index and
            // fixed fields; they differ only in the second field (16 or 14) and in whether data is
            // appended.
            AcyclicQuery(0x20, 0x1A36, Bytes.Combine(((HilscherEthernetipSlave)slave).IpAddress.GetAddressBytes().Extract(0, 4, true), BitConverter.GetBytes((UInt16)16), BitConverter.GetBytes((UInt16)0xA2), BitConverter.GetBytes(index), BitConverter.GetBytes((UInt16)5), data));
        }

        protected override Byte[] ReadData(CyclicPortSlave slave, UInt16 index, Byte length)
        {
            Byte[] buffer = AcyclicQuery(0x20, 0x1A36, Bytes.Combine(((HilscherEthernetipSlave)slave).IpAddress.GetAddressBytes().Extract(0, 4, true), BitConverter.GetBytes((UInt16)14), BitConverter.GetBytes((UInt16)0xA2), BitConverter.GetBytes(index), BitConverter.GetBytes((UInt16)5)));
            
            // The first 12 bytes of the reply are dropped and the remainder is returned, whatever
            // length was asked for.
            return buffer.Extract(12, buffer.Length - 12);
        }

        /// <summary>
        /// Sends one packet, then polls every received packet for up to 500 ms. The error checks
        /// come before the match test, so an error state in any packet received here raises, even
        /// one answering another request. A non-error packet counts as the answer only with the
        /// same destination, source and Id and a command one higher than the request.
        /// </summary>
        private Byte[] AcyclicQuery(Cifx32dllPacket request)
        {
            Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref request, 100));

            DateTime deadline = DateTime.Now.AddMilliseconds(500);

            while (deadline > DateTime.Now)
            {
                Cifx32dllPacket response;
                Cifx32dllReturnCode rc = Cifx32dll.xChannelGetPacket(chandle, Marshal.SizeOf(typeof(Cifx32dllPacket)), out response, 0);
                
                if (rc != Cifx32dllReturnCode.DevGetNoPacket)
                {
                    Cifx32dll.Assert(rc);
                    // 0x1A37 is one above the parameter command 0x1A36. For that reply with this
                    // state, byte 12 of the data is used as the CIP status and becomes the inner
                    // error: its enum text if defined, else its number.
                    if (response.State == unchecked((Int32)0xC0000001) && response.Command == 0x1A37)
                    {
                        if (Enum.IsDefined(typeof(HilscherEthernetipCipCode), (HilscherEthernetipCipCode)response.Data[12]))
                        {
                            throw new ErrorInfo(TEXT_ACYCLIC_ERROR_STATUS.GetString(response.State, response.Command), new ErrorInfo(((HilscherEthernetipCipCode)response.Data[12]).GetString()));
                        }
                        else
                        {
                            throw new ErrorInfo(TEXT_ACYCLIC_ERROR_STATUS.GetString(response.State, response.Command), new ErrorInfo(TEXT_ACYCLIC_CIP_ERROR.GetString(response.Data[12])));
                        }
                    }
                    else if (response.State != 0)
                    {
                        throw new ErrorInfo(TEXT_ACYCLIC_ERROR_STATUS.GetString(response.State, response.Command));
                    }
                    else if (response.Destination == request.Destination && response.Source == request.Source && response.Id == request.Id && response.Command == request.Command + 1){
                        return response.Data.Extract(response.DataLength);
                    }
                }

                // Sleep(0) only yields the time slice, so the loop keeps polling without a fixed
                // delay until the deadline.
                Thread.Sleep(0);
            }

            throw new ErrorInfo(TEXT_ACYCLIC_QUERY_TIMEOUT.GetString());
        }

        private Byte[] AcyclicQuery(Int32 destination, Int32 command, Byte[] data)
        {
            // Source is always 0xFF and the Id comes from the pre-incremented counter, so each
            // request gets a new Id.
            return AcyclicQuery(new Cifx32dllPacket(destination, 0xFF, ++counter, command, data));
        }

        /// <summary>
        /// The scan runs on its own TaskThread and is given 3000 ms. Result starts as an empty
        /// array, so if the scan has not set it by then, no cards are reported.
        /// </summary>
        public static Byte[] Find()
        {
            HilscherEthernetipScan ethernetipScan = new HilscherEthernetipScan();
            ethernetipScan.Launch();
            ethernetipScan.Terminate(3000);
            return ethernetipScan.Result;
        }

        private static readonly LocalizerText TEXT_NO_SLAVES_CONFIGURED = ("No slaves are configured for communication!", "Für die Kommunikation sind keine Slaves konfiguriert!");
        private static readonly LocalizerText TEXT_ACYCLIC_ERROR_STATUS = ("Error status 0x{0:X8} in the acyclical message 0x{1:X8}!", "Fehlerstatus 0x{0:X8} bei der azyklischen Nachricht 0x{1:X8}!");
        private static readonly LocalizerText TEXT_ACYCLIC_CIP_ERROR = ("CIP error 0x{0:X2} in the acyclical query!", "CIP-Fehler 0x{0:X2} in der azyklischen Abfrage!");
        private static readonly LocalizerText TEXT_ACYCLIC_QUERY_TIMEOUT = ("Timeout in the acyclical query!", "Timeout in der azyklischen Abfrage!");
    }

    /// <summary>
    /// Reads fields from a device record at fixed byte offsets; for example, IpAddress is the
    /// null-terminated text in bytes 24 to 55.
    /// </summary>
    internal class HilscherEthernetipDevice
	{
		public Byte[] SourceData { get; private set; }
		public UInt32 SlaveHandle { get { return BitConverter.ToUInt32(SourceData, 0); } }
		public UInt32 SlaveState { get { return BitConverter.ToUInt32(SourceData, 8); } }
		public Byte GeneralStatus { get { return SourceData[12]; } }
		public UInt16 ExtendedStatus { get { return BitConverter.ToUInt16(SourceData, 14); } }
		public UInt16 VendorId { get { return BitConverter.ToUInt16(SourceData, 16); } }
		public UInt16 ProductType { get { return BitConverter.ToUInt16(SourceData, 18); } }
		public UInt16 ProductCode { get { return BitConverter.ToUInt16(SourceData, 20); } }
		public Byte MajorRevision { get { return SourceData[22]; } }
		public Byte MinorRevision { get { return SourceData[23]; } }
		public String IpAddress { get { return Strings.FromNullTerminated(SourceData, 24, 32); } }
		public String ConnectionName { get { return Strings.FromNullTerminated(SourceData, 56, 64); } }

		public const Byte DATA_LENGTH = 120;

		internal HilscherEthernetipDevice(Byte[] data)
		{
			// The array is stored before the length check. Anything shorter than 120 bytes throws,
			// while a longer array is accepted and its extra bytes are ignored.
			if ((SourceData = data).Length < DATA_LENGTH)
			{
				throw new ArgumentException();
			}
		}
	}

	internal class HilscherEthernetipSlave : CyclicPortSlave
	{
		public UInt32 SlaveHandle { get; }
		public IPAddress IpAddress { get; }
		public Byte[] Buffer { get; }

		internal HilscherEthernetipSlave(String name, UInt16 vendor, UInt16 outputLength, UInt16 outputOffset, UInt16 inputLength, UInt16 inputOffset, UInt32 slaveHandle, IPAddress ipAddress) :
			base(name, vendor, outputLength, outputOffset, inputLength, inputOffset)
		{
			SlaveHandle = slaveHandle;
			IpAddress = ipAddress;
			Buffer = new Byte[inputLength];
		}
	}

    /// <summary>
    /// Opens its own driver handle and keeps the index of each board whose channel 0 firmware name
    /// contains "EtherNet/IP Scanner". A failing call skips that board or the whole list instead of
    /// raising, and the driver is closed only if it was opened.
    /// </summary>
    public class HilscherEthernetipScan : TaskThread
    {
        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        public static Byte[] GetAvailable()
        {
            List<byte> boardIndices = new List<byte>();
            IntPtr dhandle;

            if (Cifx32dll.xDriverOpen(out dhandle) == Cifx32dllReturnCode.Ok)
            {
                Cifx32dllDriverInfo driverInfo;

                if (Cifx32dll.xDriverGetInformation(dhandle, Marshal.SizeOf(typeof(Cifx32dllDriverInfo)), out driverInfo) == Cifx32dllReturnCode.Ok)
                {
                    for (Int32 i = 0; i < driverInfo.BoardCount; i++)
                    {
                        Cifx32dllChannelInfo channelInfo;
                        if (Cifx32dll.xDriverEnumChannels(dhandle, i, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out channelInfo) == Cifx32dllReturnCode.Ok)
                        {
                            if (channelInfo.FirmwareName.Contains("EtherNet/IP Scanner"))
                            {
                                boardIndices.Add((Byte)i);
                            }
                        }
                    }
                }

                Cifx32dll.xDriverClose(dhandle);
            }

            return boardIndices.ToArray();
        }

        public Byte[] Result = new Byte[0];
    }
}
