/*
 * Sends flash protocol data to the one Profibus slave whose address matches Address. The data is
 * cut into blocks the size of that slave's output area, each ending in a running 16-bit counter,
 * and the code waits for a reply after each block. A reply whose bytes 4–5 are non-zero stops the
 * transfer and is kept in incoming, and the next ReceiveData returns it before polling the port.
 */
using System;
using System.Linq;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;

namespace Selvinex.Flash
{
	/// <summary>
	/// Implements the protocol to update the firmware of a PGx module using Profibus.
	/// </summary>
	public class ProfibusFlash : FlashProtocol
	{
		/// <summary>
		/// Retrieves the PROFIBUS address of the module.
		/// </summary>
		public byte Address { get; private set; }

		/// <summary>
		/// Create a new protocol to update the firmware of a PGx module using Profibus.
		/// </summary>
		/// <param name="port">An open Profibus port to communicate.</param>
		/// <param name="address">The PROFIBUS address of the module.</param>
		public ProfibusFlash(ProfibusPort port, byte address) : base(port)
		{
			this.Address = address;
		}

		/// <summary>
		/// Send the data to the connected PGx module.
		/// </summary>
		/// <param name="data">The data to be sent.</param>
		protected override void SendData(byte[] data)
		{
			foreach (var slave in ((ProfibusPort)this.Port).Slaves)
			{
				if (slave.Address != this.Address) continue;

				var length = data.Length;

				do
				{
					var block = new byte[slave.OutputLength];
					// The last two bytes of each block hold the counter. With OutputLength 10, a
					// 20-byte message goes out as 8, 8 and 4 bytes, the last block zero-padded. An
					// empty message still sends one block that carries only the counter.
					var size = Math.Min(length, block.Length - 2);

					Buffer.BlockCopy(data, data.Length - length, block, 0, size);
					// Pre-increment gives the first block counter 1, and the ushort wraps from
					// 65535 to 0.
					Buffer.BlockCopy(BitConverter.GetBytes(++counter), 0, block, block.Length - 2, 2);
					((ProfibusPort)this.Port).Send(slave, block);

					var limit = DateTime.Now.AddSeconds(1);

					while (!((ProfibusPort)this.Port).Receive(slave, out block) && limit > DateTime.Now) Thread.Sleep(1);

					if (block == null) break;

					// Resizing to six bytes pads a short reply with zeros or drops extra bytes, so
					// the status word at 4–5 can always be read. A zero status moves on to the
					// next part of data.
					Array.Resize(ref block, 6);

					if (BitConverter.ToUInt16(block, 4) == 0)
					{
						length -= size;
					}
					else
					{
						this.incoming = Bytes.Combine(this.incoming, block);
						break;
					}
				} while (length > 0);

				break;
			}
		}

		/// <summary>
		/// Receive data from the connected PGx module.
		/// </summary>
		/// <param name="data">The received data.</param>
		/// <returns>True if data has been received, false otherwise.</returns>
		protected override bool ReceiveData(out byte[] data)
		{
			data = null;

			if (this.incoming != null)
			{
				data = Bytes.Extract(this.incoming, this.incoming.Length);
				this.incoming = null;
			}
			else foreach (var slave in ((ProfibusPort)this.Port).Slaves)
			{
				if (slave.Address != this.Address) continue;

				if (!((ProfibusPort)this.Port).Receive(slave, out data)) break;

				Array.Resize(ref data, 6);

				break;
			}

			return data != null;
		}

		private ushort counter;
		private byte[] incoming;
	}
}
