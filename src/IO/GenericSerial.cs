/*
 * Opens a numbered COM port as an overlapped Win32 file handle, configures it and moves raw bytes
 * through it for the SerialPort base class. TryParse rebuilds a port from four words: interface
 * type, vendor, "COM" plus a number, and "@" plus a baud rate name. OpenPort must succeed before
 * the send, receive, flush and close overrides use the shared handle. Each send and receive has
 * its own overlapped structure and waits for the I/O to complete, so the calls block. Find runs
 * GenericSerialScan on a task thread and returns the port numbers it collected.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port for a COM port
	/// </summary>

	public class GenericSerial : SerialPort
	{
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;

		internal const string COM_PREFIX = "COM";

		private const string RATE_PREFIX = "@";

		public byte Com { get; private set; }

		public GenericSerial(byte com, SerialPortBaudRate rate) : base(INTERFACE_VENDOR, string.Concat(COM_PREFIX, com), rate)
		{
			Com = com;
		}

		/// <summary>
		/// Example: "Serial Generic COM3 @" followed by a SerialPortBaudRate name gives port 3. A
		/// wrong word count, prefix or vendor, or a number that does not fit a byte (such as
		/// COM300), leaves result null and returns false.
		/// </summary>
		public static bool TryParse(string s, out GenericSerial result)
		{
			result = null;
			string[] words = Strings.GetWords(s);
			if (words.Length == 4)
				if (words[0] == CommunicationPortInterfaceType.Serial.ToString())
					if (words[1] == INTERFACE_VENDOR.ToString())
						if (words[2].StartsWith(COM_PREFIX))
							if (byte.TryParse(words[2].Substring(COM_PREFIX.Length), out byte com))
								if (words[3].StartsWith(RATE_PREFIX))
									if (Enum.TryParse(words[3].Substring(RATE_PREFIX.Length), out SerialPortBaudRate rate))
										result = new GenericSerial(com, rate);
			return result != null;
		}

		private IntPtr handle; // IO handle

		private NativeOverlapped write = new NativeOverlapped();
		private NativeOverlapped read = new NativeOverlapped();

		// Open Port
		protected override void OpenPort()
		{
			// In DCB encoding this is eight data bits, one stop bit and no parity.
			OpenPort(Channel, 8, 0, 0);
		}

		internal void OpenPort(string channel, byte bits, byte stop, byte parity)
		{
			// The "\\.\" device prefix also lets names above COM9 open. Share mode 0 gives
			// exclusive access. The overlapped flag means every ReadFile and WriteFile must pass
			// an OVERLAPPED structure.
			handle = Kernel32.CreateFile("\\\\.\\" + channel, Kernel32.GENERIC_READ | Kernel32.GENERIC_WRITE, 0, IntPtr.Zero, Kernel32.OPEN_EXISTING, Kernel32.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
			if (handle.ToInt32() != Kernel32.INVALID_HANDLE_VALUE)
			{
				Kernel32Dcb dcb = new Kernel32Dcb();
				if (Kernel32.GetCommState(handle, ref dcb))
				{
					dcb.BaudRate = (uint)Rate;
					dcb.ByteSize = bits;
					dcb.StopBits = stop;
					dcb.Parity = parity;
					dcb.Flags = Kernel32.FLAG_BINARY;
					// All-zero timeouts make ReadFile wait until the full requested count arrives,
					// which is why ReceiveData only asks for bytes that are already queued.
					Kernel32CommTimeouts cto = new Kernel32CommTimeouts();
					if (
						Kernel32.SetCommState(handle, ref dcb) &&
						Kernel32.SetCommTimeouts(handle, ref cto) &&
						Kernel32.SetCommMask(handle, Kernel32.EV_RXCHAR))
						return;
				}
				// The error code is read before CloseHandle can overwrite it. The handle is then
				// closed, so a port that fails to configure is not left open.
				int err = Marshal.GetLastWin32Error();
				Kernel32.CloseHandle(handle);
				throw new Win32Exception(err);
			}
			throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		protected override void ClosePort()
		{
			Kernel32.ClearCommError(handle, out uint errors, out Kernel32CommStat state);
			Kernel32.CloseHandle(handle);
		}

		protected override void FlushPort()
		{
			// FlushFileBuffers waits until pending output has been sent, then PurgeComm discards
			// whatever remains in both driver buffers.
			Kernel32.FlushFileBuffers(handle);
			Kernel32.PurgeComm(handle, Kernel32.PURGE_ALL);
		}

		protected override void SendData(byte[] data)
		{
			// ClearCommError resets any communications error flag that would otherwise block
			// further I/O on the port.
			if (!Kernel32.ClearCommError(handle, out uint command, out Kernel32CommStat state))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			NativeOverlapped write = this.write;
			GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				if (!Kernel32.WriteFile(handle, data, (uint)data.Length, out command, ref write))
				{
					// ERROR_IO_PENDING only means the overlapped write has started;
					// GetOverlappedResult with wait set to true then blocks until it finishes.
					if (Marshal.GetLastWin32Error() != Kernel32.ERROR_IO_PENDING)
						throw new Win32Exception(Marshal.GetLastWin32Error());
					if (!Kernel32.GetOverlappedResult(handle, ref write, out command, true))
						throw new Win32Exception(Marshal.GetLastWin32Error());
				}
			}
			finally
			{
				pin.Free();
			}
		}

		protected override void ReceiveData(int limit, out byte[] data)
		{
			data = null;
			if (!Kernel32.ClearCommError(handle, out uint errors, out Kernel32CommStat state))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			// Reads at most what the driver already holds, capped by limit. Example: 10 bytes
			// queued with limit 4 reads 4 bytes; an empty queue skips the read and leaves data
			// null.
			uint length = Math.Min(state.InQueue, (uint)limit);
			if (length > 0)
			{
				data = new byte[length];
				NativeOverlapped read = this.read;
				GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					if (!Kernel32.ReadFile(handle, data, (uint)data.Length, out length, ref read))
					{
						if (Marshal.GetLastWin32Error() != Kernel32.ERROR_IO_PENDING)
							throw new Win32Exception(Marshal.GetLastWin32Error());
						if (!Kernel32.GetOverlappedResult(handle, ref read, out length, true))
							throw new Win32Exception(Marshal.GetLastWin32Error());
					}
				}
				finally
				{
					pin.Free();
				}
				// A read that returns nothing yields null. A shorter read is trimmed, so
				// data.Length always equals the number of bytes received.
				if (length == 0)
				{
					data = null;
					return;
				}
				if (length < data.Length)
					data = Bytes.Extract(data, 0, (int)length);
			}
		}

		// Find Interface
		public static byte[] Find()
		{
			GenericSerialScan s = new GenericSerialScan();
			s.Launch();
			s.Terminate(3000);
			return s.Result;
		}
	}
}
