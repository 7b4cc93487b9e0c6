/*
 * Runs an EtherCAT master channel on a cifX card. It opens the driver and channel 0 of the card,
 * finds slaves through request and reply packets, and exchanges their process data. OpenCyclicPort
 * must run first: it sets dhandle and chandle, which every other method uses. It returns only
 * slaves whose names begin with EGI or SFP, together with their process image offsets. All acyclic
 * requests go through AcyclicQuery, which sends a packet and polls for the matching reply.
 * ReadData and WriteData address a slave by its station address and flag partial data per index.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port for a Hilscher Channel
	/// </summary>

	public class HilscherEthercat : EthercatPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;

		private const string CARD_PREFIX = "Card";

		private static readonly LocalizerText
			TEXT_NO_SLAVES_CONFIGURED = ("No slaves are configured for communication!", "Für die Kommunikation sind keine Slaves konfiguriert!");

		private static readonly LocalizerText
			TEXT_ACYCLIC_ERROR_STATUS = ("Error status 0x{0:X8} in the acyclical message 0x{1:X8}!", "Fehlerstatus 0x{0:X8} bei der azyklischen Nachricht 0x{1:X8}!"),
			TEXT_ACYCLIC_QUERY_TIMEOUT = ("Timeout in the acyclical query!", "Timeout in der azyklischen Abfrage!");

		public byte Card { get; private set; }

		public HilscherEthercat(byte card) : base(INTERFACE_VENDOR, string.Concat(CARD_PREFIX, card))
		{
			Card = card;
		}

		/// <summary>
		/// Accepts exactly three words, "EtherCAT", "Hilscher" and "Card" followed by a byte
		/// number, for example "EtherCAT Hilscher Card0".
		/// </summary>
		public static bool TryParse(string s, out HilscherEthercat result)
		{
			result = null;
			string[] words = Strings.GetWords(s);
			if (words.Length == 3)
				if (words[0] == CommunicationPortInterfaceType.EtherCAT.ToString())
					if (words[1] == INTERFACE_VENDOR.ToString())
						if (words[2].StartsWith(CARD_PREFIX))
							if (byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out byte card))
								result = new HilscherEthercat(card);
			return result != null;
		}

		private IntPtr dhandle; // descriptor handle
		private IntPtr chandle; // channel handle

		/// <summary>
		/// Incremented before each request and used as the packet Id, so a reply can be matched to
		/// the request that caused it.
		/// </summary>
		private int counter; // transmission counter

		// Open
		protected override CyclicPortSlave[] OpenCyclicPort()
		{
			// A failure after the driver was opened closes the handles opened so far again.
			Cifx32dll.Assert(Cifx32dll.xDriverOpen(out dhandle));
			chandle = IntPtr.Zero;
			return Cifx32dll.CloseOnFailure(dhandle, () => chandle, OpenChannel);
		}

		private CyclicPortSlave[] OpenChannel()
		{
			// The board name from channel 0's information is what xChannelOpen needs to open the
			// channel.
			Cifx32dll.Assert(Cifx32dll.xDriverEnumChannels(dhandle, Card, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out Cifx32dllChannelInfo cinfo));
			Cifx32dll.Assert(Cifx32dll.xChannelOpen(dhandle, cinfo.BoardName, 0, out chandle));
			List<HilscherEthercatSlave> result = new List<HilscherEthercatSlave>();
			// The reply is read as 4-byte words: the first word is skipped and each later word is
			// a slave handle. Under 8 bytes means no handle and throws. Example: a 12-byte reply
			// gives handles at offsets 4 and 8.
			byte[] data = AcyclicQuery(32, 12040, BitConverter.GetBytes((uint)1));
			if (data.Length / 4 - 1 < 1)
				throw new ErrorInfo(Localizer.GetString(TEXT_NO_SLAVES_CONFIGURED));
			// areas is read as a record count at offset 4 followed by 26-byte records starting at
			// offset 8. Each record holds a kind at +0, a station address at +2, an offset at +10
			// and a length at +14.
			byte[] areas = AcyclicQuery(32, 40486, BitConverter.GetBytes((uint)0));
			for (int i = 1; i < data.Length / 4; ++i)
			{
				uint handle = BitConverter.ToUInt32(data, i * 4);
				HilscherEthercatDevice device = new HilscherEthercatDevice(AcyclicQuery(32, 12042, BitConverter.GetBytes(handle)));
				if (device.SlaveName.StartsWith("EGI", StringComparison.InvariantCultureIgnoreCase)|| device.SlaveName.StartsWith("SFP", StringComparison.InvariantCultureIgnoreCase))
				{
					// Order is important: output lenght, output offset, input length, input offset

					ushort
						outputLength = 0,
						outputOffset = 0,
						inputLength = 0,
						inputOffset = 0;

					// Records that match the station address fill the input area (kind 1) or
					// output area (kind 2), divided by 8, so a 64 becomes 8 bytes. A later match
					// overwrites an earlier one, and a slave with no match keeps zero lengths.
					for (int j = 0; j < BitConverter.ToUInt32(areas, 4); ++j)
					{
						if (BitConverter.ToUInt16(areas, j * 26 + 10) == device.StationAddress)
						{
							if (BitConverter.ToUInt16(areas, j * 26 + 8) == 1)
							{
								inputLength = (ushort)(BitConverter.ToUInt32(areas, j * 26 + 22) / 8);
								inputOffset = (ushort)(BitConverter.ToUInt32(areas, j * 26 + 18) / 8);
							}
							else if (BitConverter.ToUInt16(areas, j * 26 + 8) == 2)
							{
								outputLength = (ushort)(BitConverter.ToUInt32(areas, j * 26 + 22) / 8);
								outputOffset = (ushort)(BitConverter.ToUInt32(areas, j * 26 + 18) / 8);
							}
						}
					}

					result.Add(new HilscherEthercatSlave(device.SlaveName, 707, outputLength, outputOffset, inputLength, inputOffset, handle, device.StationAddress));
				}
			}
			// The host state is set before the bus state. DevNoComFlag from the bus call is let
			// through, so opening does not fail on it; any other error throws.
			Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 1, out int state, 100));
			Cifx32dllReturnCode r = Cifx32dll.xChannelBusState(chandle, 1, out state, 3000);
			if (r != Cifx32dllReturnCode.DevNoComFlag) Cifx32dll.Assert(r);
			return result.ToArray();
		}

		// Close
		protected override void ClosePort()
		{
			// Shuts down in reverse order of opening. The channel and driver are closed even if an
			// earlier step throws.
			try
			{
				Cifx32dll.Assert(Cifx32dll.xChannelBusState(chandle, 0, out _, 100));
				Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 0, out _, 100));
			}
			finally
			{
				Cifx32dll.Close(chandle, dhandle);
			}
		}

		// Write Outputs
		protected override void SendData(CyclicPortSlave slave, byte[] data)
		{
			// The length is the smaller of the data and the slave's output area; for example, 10
			// bytes into an 8-byte area writes 8.
			Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0, slave.OutputOffset, Math.Min(data.Length, slave.OutputLength), data, 100));
		}

		// Read Inputs
		protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
		{
			data = null;
			diagnostics = null;
			// Inputs are read only if this slave's handle appears after the first word of the
			// reply; otherwise Input is cleared and data stays null.
			byte[] states = AcyclicQuery(32, 12040, BitConverter.GetBytes((uint)2));
			for (int j = 1; j < states.Length / 4; ++j)
				if (BitConverter.ToUInt32(states, j * 4) == ((HilscherEthercatSlave)slave).SlaveHandle)
				{
					// data is set only on the first read or when the buffer differs from Input, so
					// an unchanged input returns null. Input is updated in place after it is first
					// created.
					Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0, slave.InputOffset, slave.InputLength, ((HilscherEthercatSlave)slave).Buffer, 100));
					if (slave.Input == null)
						data = slave.Input = Bytes.Extract(((HilscherEthercatSlave)slave).Buffer, slave.InputLength);
					else
						if (!Bytes.Identical(slave.Input, ((HilscherEthercatSlave)slave).Buffer))
						{
							Buffer.BlockCopy(((HilscherEthercatSlave)slave).Buffer, 0, slave.Input, 0, slave.InputLength);
							data = slave.Input;
						}
					return;
				}
			slave.Input = null;
		}

		// Write Attributes
		protected override void WriteData(CyclicPortSlave slave, ushort index, byte[] data)
		{
			// The fixed fields take 18 bytes: station address (2), zero (4), 8192 plus the index
			// (2), 257 or 0 from HasPartialData (2), data length (4) and 1000 (4). The payload
			// follows them.
			AcyclicQuery(32, 39424, Bytes.Combine(
				BitConverter.GetBytes((ushort)((HilscherEthercatSlave)slave).StationAddress),
				BitConverter.GetBytes((uint)0),
				BitConverter.GetBytes((ushort)(8192 + index)),
				BitConverter.GetBytes((ushort)(HasPartialData(slave, index) ? 257 : 0)),
				BitConverter.GetBytes((uint)data.Length),
				BitConverter.GetBytes((uint)1000),
				data));
		}

		// Read Attributes
		protected override byte[] ReadData(CyclicPortSlave slave, ushort index, byte length)
		{
			byte[] result = AcyclicQuery(32, 39426, Bytes.Combine(
				BitConverter.GetBytes((ushort)((HilscherEthercatSlave)slave).StationAddress),
				BitConverter.GetBytes((uint)0),
				BitConverter.GetBytes((ushort)(8192 + index)),
				BitConverter.GetBytes((ushort)(HasPartialData(slave, index) ? 257 : 0)),
				BitConverter.GetBytes((uint)1000),
				BitConverter.GetBytes((uint)length)));
			// Skips the first 18 reply bytes, the same size as the fixed fields of the request.
			return Bytes.Extract(result, 18, result.Length - 18);
		}

		// Acyclic Query
		private byte[] AcyclicQuery(Cifx32dllPacket request) // overloaded - parameter structure version
		{
			// Puts the packet with a 100 ms timeout, then polls without waiting for up to 500 ms.
			// A nonzero State throws. A packet that does not match destination, source, Id and
			// command plus one is dropped and polling goes on. Sleep(0) yields between polls.
			Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref request, 100));
			DateTime timeout = DateTime.Now.AddMilliseconds(500);
			while (timeout > DateTime.Now)
			{
				Cifx32dllReturnCode r = Cifx32dll.xChannelGetPacket(chandle, Marshal.SizeOf(typeof(Cifx32dllPacket)), out Cifx32dllPacket packet, 0);
				if (r != Cifx32dllReturnCode.DevGetNoPacket)
				{
					Cifx32dll.Assert(r); // only accept transmission errors
					if (packet.State != 0)
						throw new ErrorInfo(Localizer.GetString(TEXT_ACYCLIC_ERROR_STATUS, packet.State, packet.Command));
					if (packet.Destination == request.Destination && packet.Source == request.Source && packet.Id == request.Id && packet.Command == request.Command + 1)
						return Bytes.Extract(packet.Data, packet.DataLength);
				}
				Thread.Sleep(0);
			}
			throw new ErrorInfo(Localizer.GetString(TEXT_ACYCLIC_QUERY_TIMEOUT));
		}

		// Acyclic Query
		private byte[] AcyclicQuery(int destination, int command, byte[] data) // overloaded - argument list version
		{
			// Every request from this port uses source 255 and a fresh Id.
			Cifx32dllPacket request = new Cifx32dllPacket(destination, 255, ++counter, command, data);
			return AcyclicQuery(request);
		}

		private bool HasPartialData(CyclicPortSlave slave, ushort index)
		{
			// Results are cached per slave and index. Only the first use of an index sends an
			// extra query, which stores whether byte 20 of its reply is nonzero.
			int i = ((HilscherEthercatSlave)slave).AcyclicDataInfo.FindIndex(info => info.Key == index);
			if (i < 0)
			{
				byte[] data = AcyclicQuery(32, 39430, Bytes.Combine(
					BitConverter.GetBytes((ushort)((HilscherEthercatSlave)slave).StationAddress),
					BitConverter.GetBytes((uint)0),
					BitConverter.GetBytes((ushort)(8192 + index)),
					BitConverter.GetBytes((uint)1000),
					BitConverter.GetBytes((uint)100)));
				((HilscherEthercatSlave)slave).AcyclicDataInfo.Add(new KeyValuePair<ushort, bool>(index, data[20] > 0));
				i = ((HilscherEthercatSlave)slave).AcyclicDataInfo.Count - 1;
			}
			return ((HilscherEthercatSlave)slave).AcyclicDataInfo[i].Value;
		}

		// Find Interface
		public static byte[] Find()
		{
			HilscherEthercatScan s = new HilscherEthercatScan();
			s.Launch();
			s.Terminate(3000);
			return s.Result;
		}
	}
}
