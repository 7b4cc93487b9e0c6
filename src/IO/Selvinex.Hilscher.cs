using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	public class IolinkPortEventInfo
	{
		public UInt16 Code { get; private set; }
		public IolinkPortEventInstance Instance { get; private set; }
		public IolinkPortEventSource Source { get; private set; }
		public IolinkPortEventType Type { get; private set; }
		public IolinkPortEventMode Mode { get; private set; }
		public IolinkPortEventInfo(UInt16 code, IolinkPortEventInstance instance, IolinkPortEventSource source, IolinkPortEventType type, IolinkPortEventMode mode) { Code = code; Instance = instance; Source = source; Type = type; Mode = mode; }
		/// <summary>
		/// The code is printed as four hexadecimal digits, for example 0x1A becomes 001A.
		/// </summary>
		public override String ToString() { return Strings.WordSequence(Code.ToString("X4"), Instance, Source, Type, Mode); }
	}

	public class HilscherProfibus : ProfibusPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;
		private const String CARD_PREFIX = "Card";
		public Byte Card { get; private set; }
		public HilscherProfibus(Byte card) : base(INTERFACE_VENDOR, CARD_PREFIX + card) { Card = card; }
		public static Boolean TryParse(String s, out HilscherProfibus result)
		{
			result = null;
			Byte card;
			String[] words = Strings.GetWords(s);
			// Accepts exactly three words: interface type, vendor, and the card prefix followed by
			// a byte number, for example "Card0".
			if ((words.Length == 3) && (words[0] == CommunicationPortInterfaceType.Profibus.ToString()) && (words[1] == INTERFACE_VENDOR.ToString()) && (words[2].StartsWith(CARD_PREFIX)) && (Byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out card)))
				result = new HilscherProfibus(card);
			return result != null;
		}
		protected override CyclicPortSlave[] OpenCyclicPort()
		{
			List<HilscherProfibusSlave> slaves = new List<HilscherProfibusSlave>();
			Cif32dll.Assert(Cif32dll.DevOpenDriver(0));
			Cif32dll.Assert(Cif32dll.DevInitBoard(Card, IntPtr.Zero));
			Cif32dll.Assert(Cif32dll.DevSetHostState(Card, 1, 0));
			Cif32dllDpmState state;
			Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out state));
			Byte address;
			Byte[] data;
			Byte inlen, inoff, outlen, outoff, i;
			// Addresses 1 to 126 are checked; bit address % 8 of byte address / 8 marks a
			// configured slave, so address 10 is bit 2 of byte 1.
			for (address = 1; address <= 126; ++address)
				if ((state.Configurations[address / 8] & (1 << address % 8)) != 0)
				{
					data = BoardQuery(15, address);
					inoff = outoff = inlen = outlen = 0;
					// Byte 125 holds the number of five-byte module entries starting at byte 126;
					// the last entry flagged for output or input supplies that length and offset.
					for (i = 0; i < data[125]; ++i)
					{
						if ((data[i * 5 + 126] & 32) != 0)
						{
							outlen = data[i * 5 + 127];
							outoff = data[i * 5 + 130];
						}
						if ((data[i * 5 + 126] & 16) != 0)
						{
							inlen = data[i * 5 + 127];
							inoff = data[i * 5 + 130];
						}
					}
					// The vendor number is big-endian in bytes 9 and 10.
					slaves.Add(new HilscherProfibusSlave(address, (UInt16)(data[9] << 8 | data[10]), outlen, outoff, inlen, inoff));
				}
			Cif32dllDpmSetup setup = new Cif32dllDpmSetup();
			setup.Mode = Cif32dllProcessMode.BufferedTransferHostControlled;
			setup.Watchdog = 1000;
			Cif32dll.Assert(Cif32dll.DevPutTaskParameter(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmSetup)), ref setup));
			Cif32dll.Assert(Cif32dll.DevReset(Card, Cif32dllResetMode.Warm, 8000));
			// The wait deadline starts after the reset call, so time spent inside the reset
			// does not count against the eight seconds.
			DateTime timeout = DateTime.Now.AddSeconds(8);
			// Polls every 100 ms until the task reports Operate, otherwise throws a
			// TimeoutException.
			do
				if (timeout > DateTime.Now)
				{
					Thread.Sleep(100);
					Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out state));
				}
				else throw new TimeoutException();
			while (state.Mode != Cif32dllOperationMode.Operate);
			foreach (HilscherProfibusSlave slave in slaves)
				if (slave.InputLength > 0)
				{
					// The first exchange's result is ignored; only the second, a millisecond
					// later, fills the initial input.
					Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, slave.Buffer, 0);
					Thread.Sleep(1);
					if (Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, slave.Buffer, 0) == 0)
						slave.Input = Bytes.Extract(slave.Buffer, slave.InputLength);
				}
			return slaves.ToArray();
		}
		protected override void ClosePort()
		{
			Cif32dll.Assert(Cif32dll.DevExitBoard(Card));
			Cif32dll.Assert(Cif32dll.DevCloseDriver(0));
		}
		protected override void SendData(CyclicPortSlave slave, Byte[] data)
		{
			// On failure the host state is set again and the write retried once; a second failure
			// is thrown by Assert.
			if (Cif32dll.DevExchangeIO(Card, slave.OutputOffset, (UInt16)data.Length, data, 0, 0, null, 100) != 0)
			{
				Cif32dll.DevSetHostState(Card, 1, 0);
				Cif32dll.Assert(Cif32dll.DevExchangeIO(Card, slave.OutputOffset, (UInt16)data.Length, data, 0, 0, null, 100));
			}
		}
		protected override void ReceiveData(CyclicPortSlave slave, out Byte[] data, out CyclicPortDiagnostics diagnostics)
		{
			data = null;
			diagnostics = null;
			Cif32dllDpmState state;
			Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out state));
			if (state.Mode == Cif32dllOperationMode.Operate)
			{
				// Operations and Diagnostics are bit fields indexed by address, laid out the same
				// way as Configurations.
				Boolean operate = ((state.Operations[(slave as HilscherProfibusSlave).Address / 8] & (1 << (slave as HilscherProfibusSlave).Address % 8)) != 0);
				if ((state.Diagnostics[(slave as HilscherProfibusSlave).Address / 8] & (1 << (slave as HilscherProfibusSlave).Address % 8)) != 0)
				{
					// Once a slave is reported NonExistent and is not operating, its diagnostics
					// are not queried again.
					if (operate || (slave as HilscherProfibusSlave).Diagnostics == null || !(slave as HilscherProfibusSlave).Diagnostics.State.HasFlag(ProfibusPortSlaveState.NonExistent))
					{
						Byte[] info = BoardQuery(66, new Byte[] { (slave as HilscherProfibusSlave).Address, 0, 0, 0, 0, 0, 10, 1 });
						diagnostics = new ProfibusPortDiagnostics(info, 8, info[5]);
						// Diagnostics are returned only when they differ from the stored ones;
						// unchanged ones come back as null.
						if ((slave as HilscherProfibusSlave).Diagnostics == null || !Bytes.Identical((slave as HilscherProfibusSlave).Diagnostics.Data, (diagnostics as ProfibusPortDiagnostics).Data))
						{
							if ((diagnostics as ProfibusPortDiagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) || (diagnostics as ProfibusPortDiagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
							{
								// A slave that is missing or not ready gets its outputs zeroed and
								// its input read is skipped.
								Cif32dll.DevExchangeIO(Card, slave.OutputOffset, slave.OutputLength, new Byte[slave.OutputLength], 0, 0, null, 0);
								operate = false;
							}
							(slave as HilscherProfibusSlave).Diagnostics = diagnostics as ProfibusPortDiagnostics;
						}
						else diagnostics = null;
					}
				}
				if (operate)
				{
					Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, (slave as HilscherProfibusSlave).Buffer, 0);
					Thread.Sleep(1);
					Cif32dllReturnCode code = Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, (slave as HilscherProfibusSlave).Buffer, 0);
					if (code == Cif32dllReturnCode.Success)
					{
						// Data is non-null only on the first read or when the input changed; the
						// Input array is reused and overwritten in place.
						if (slave.Input == null)
							data = slave.Input = Bytes.Extract((slave as HilscherProfibusSlave).Buffer, slave.InputLength);
						else if (!Bytes.Identical(slave.Input, (slave as HilscherProfibusSlave).Buffer))
						{
							Buffer.BlockCopy((slave as HilscherProfibusSlave).Buffer, 0, slave.Input, 0, slave.InputLength);
							data = slave.Input;
						}
					}
					else Cif32dll.DevSetHostState(Card, 1, 0);
				}
				else slave.Input = null;
			}
		}
		protected override void WriteData(CyclicPortSlave slave, UInt16 index, Byte[] data)
		{
			// The index is split into high and low bytes at positions 2 and 4 of the request
			// header.
			BoardQuery(17, Bytes.Combine(new Byte[] { (slave as HilscherProfibusSlave).Address, 0, (Byte)(index >> 8), 0, (Byte)(index & 255), (Byte)data.Length, 10, 2 }, data));
		}
		protected override Byte[] ReadData(CyclicPortSlave slave, UInt16 index, Byte length)
		{
			// The returned bytes start after an eight-byte header, so length bytes are taken from
			// offset 8.
			return Bytes.Extract(BoardQuery(17, new Byte[] { (slave as HilscherProfibusSlave).Address, 0, (Byte)(index >> 8), 0, (Byte)(index & 255), length, 10, 1 }), 8, length);
		}
		public override UInt32 GetBaudRate()
		{
			// Byte 3 of the reply selects the rate; codes not listed, including 5, give 0.
			switch (BoardQuery(80, 0, 127, 0, 0, 4)[3])
			{
				case 0: return 9600;
				case 1: return 19200;
				case 2: return 93750;
				case 3: return 187500;
				case 4: return 500000;
				case 6: return 1500000;
				case 7: return 3000000;
				case 8: return 6000000;
				case 9: return 12000000;
				case 10: return 31250;
				case 11: return 45450;
				default: return 0;
			}
		}
		/// <summary>
		/// The per-instance sequence number wraps after 255 and pairs each reply with its request.
		/// </summary>
		Byte counter;
		private Byte[] BoardQuery(Byte command, params Byte[] data)
		{
			// The second header byte is the sender of the request; a reply swaps it with the first
			// byte, which the loop below checks.
			Cif32dllBoardMessage message = new Cif32dllBoardMessage(new Byte[] { 3, 16, (Byte)data.Length, ++counter, 0, 0, command, 0 }, data);
			Cif32dll.Assert(Cif32dll.DevPutMessage(Card, ref message, 100));
			// Replies from other senders or with another sequence number are read and dropped
			// until the matching one arrives.
			do Cif32dll.Assert(Cif32dll.DevGetMessage(Card, (UInt16)Marshal.SizeOf(typeof(Cif32dllBoardMessage)), out message, 100));
			while ((message.Header[0] != 16) || (message.Header[1] != 3) || (message.Header[3] != counter));
			// Status 54 with a known code at data byte 8 is reported by that code; other nonzero
			// statuses are reported by the status itself.
			if ((message.Header[5] == 54) && Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)message.Data[8]))
				throw new ErrorInfo(Localizer.GetString((DpbaseErrorDpv1)message.Data[8]));
			if (message.Header[5] != 0)
				throw new ErrorInfo(Localizer.GetString((HilscherProfibusErrorCode)message.Header[5]));
			return Bytes.Extract(message.Data, message.Header[2]);
		}
		public static Byte[] Find()
		{
			HilscherProfibusScan scan = new HilscherProfibusScan();
			scan.Launch();
			// The scan is allowed three seconds; if it has not finished, Result may still be the
			// empty array.
			scan.Terminate(3000);
			return scan.Result;
		}
	}

	class HilscherProfibusSlave : ProfibusPortSlave
	{
		public Byte[] Buffer { get; private set; }
		public ProfibusPortDiagnostics Diagnostics { get; set; }
		internal HilscherProfibusSlave(Byte address, UInt16 vendor, UInt16 outputLength, UInt16 outputOffset, UInt16 inputLength, UInt16 inputOffset) : base(address, vendor, outputLength, outputOffset, inputLength, inputOffset) { Buffer = new Byte[inputLength]; }
	}

	public class HilscherProfibusScan : TaskThread
	{
		public Byte[] Result = new Byte[0];
		protected override void ExecuteTask() { Result = GetAvailable(); }
		public static Byte[] GetAvailable()
		{
			List<Byte> result = new List<Byte>();
			if (Cif32dll.DevOpenDriver(0) == Cif32dllReturnCode.Success)
			{
				Cif32dllDriverInfo driverInfo;
				if (Cif32dll.DevGetBoardInfo(0, (UInt16)Marshal.SizeOf(typeof(Cif32dllDriverInfo)), out driverInfo) == Cif32dllReturnCode.Success)
					foreach (Cif32dllBoardInfo boardInfo in driverInfo.Boards)
						if (boardInfo.Availability != Cif32dllAvailabilityMode.Free)
							result.Add((Byte)boardInfo.Index);
				Cif32dll.DevCloseDriver(0);
			}
			return result.ToArray();
		}
	}
}
