/*
 * Prepares a Tricore module on a serial line for flashing, in two steps. LockAutobaud sends a
 * single 'A' so the interface adjusts to the port baud rate, and it reports whether the module
 * answered in OTP or bootloader mode. TransmitBootloader streams a bootloader in 100-byte chunks
 * and waits for as many bytes back as each chunk held. All traffic goes through SendData and
 * ReceiveData of the FlowFlash base.
 */
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;
using System;
using System.Linq;
using System.Threading;

namespace Selvinex.Flash
{
	/// <summary>
	/// Implements the protocol to update the firmware of a PGx module using a Serial port.
	/// </summary>
	public class SerialFlash : FlowFlash
	{
		/// <summary>
		/// Create a new protocol to update the firmware of a PGx module using a Serial port.
		/// </summary>
		/// <param name="port">An open Serial port to communicate.</param>
		public SerialFlash(SerialPort port) : base(port) { }

		/// <summary>
		/// Readjusts the passively sensible Tricore serial interface to the port baud rate.<br/>
		/// Transmitting an "A" in the correct baud rate will help.
		/// </summary>
		/// <param name="raw">Indicates that a module in OTP mode or bootloader running.</param>
		/// <returns>True if it was possible adjust the Tricore, false otherwise.</returns>
		public bool LockAutobaud(out bool raw)
		{
			raw = false;
			this.SendData(new[] { (byte)'A' });
			Thread.Sleep(100);

			// The reply is read after 100 ms. A reply ending in 'A' counts as locked, and one
			// containing "AOTP" also counts as locked and sets raw. No reply, or any other reply,
			// returns false.
			if (this.ReceiveData(out var data))
			{
				if (data[data.Length - 1] == (byte)'A') return true;
				if (Strings.FromNullTerminated(data).Contains("AOTP"))
				{
					raw = true;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Transmit the bootloader in chunks to the connected module and wait for each framing error to occur.<br/>
		/// This will automatically trigger the Bootrom to enter the bootstrap loader mode.
		/// </summary>
		/// <param name="bootloader">The bootloader image to be transmitted.</param>
		/// <returns>True if bootrom acknowledges each chunk, false otherwise.</returns>
		public bool TransmitBootloader(byte[] bootloader)
		{
			var length = bootloader.Length;

			do
			{
				// limit first sizes the chunk, so a 250-byte image goes out as 100, 100 and 50
				// bytes. After sending, limit counts the bytes still owed back, and a surplus
				// drives it below zero and ends the wait.
				var limit = Math.Min(length, 100);
				var block = Bytes.Extract(bootloader, bootloader.Length - length, limit);

				this.SendData(block);
				length -= limit;

				// Each chunk gets its own deadline: TransferTime for the chunk plus one second.
				// When the deadline passes the method returns false, and the remaining chunks are
				// never sent.
				var timeout = DateTime.Now.AddMilliseconds(((SerialPort)this.Port).TransferTime(block.Length) + 1000);

				do
				{
					if (this.ReceiveData(out block))
					{
						limit -= block.Length;
					}
					else
					{
						if (timeout < DateTime.Now) return false;

						Thread.Sleep(1);
					}
				} while (limit > 0);
			} while (length > 0);

			return true;
		}
	}
}
