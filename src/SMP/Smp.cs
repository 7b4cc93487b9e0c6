/*
 * Packs protocol messages into binary frames and scans raw byte streams for such frames to rebuild
 * request or response objects. A frame has a type byte, the address, a length byte, the command,
 * the payload and a 16-bit checksum. The length byte counts the command plus the payload, so a
 * whole frame is that byte plus five bytes long. SerializeMessage and DeserializeMessage are exact
 * counterparts, and the sockets use both; FormatVersion is a separate display helper.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{
	/// <summary>
	/// Provides structuring and utility classes for the SMP protocol.
	/// </summary>
	public static class Smp
	{
		#region SMP Methods	

		/// <summary>
		/// Convert a message into a byte array depending on its class.
		/// </summary>
		/// <param name="message">A given protocol message.</param>
		/// <returns>The resulting byte array.</returns>
		public static byte[] SerializeMessage(ProtocolMessage message)
		{
			// Four header bytes, the payload and two checksum bytes; a 2-byte payload gives an
			// 8-byte frame.
			byte[] data = new byte[message.Data.Length + 6];
			// The type byte is 5 for requests and 3 only for error notifications carrying
			// CMD_ERROR; every other message gets 7. DeserializeMessage accepts exactly these
			// three values.
			data[0] = (byte)(message is RequestMessage ? 5 : (message is ErrorNotification && message.Command == SmpCmdCode.CMD_ERROR ? 3 : 7));
			data[1] = message.Address;
			// The cast keeps only the low eight bits, so this format carries at most 254 payload
			// bytes.
			data[2] = (byte)(message.Data.Length + 1);
			data[3] = (byte)message.Command;
			Buffer.BlockCopy(message.Data, 0, data, 4, message.Data.Length);
			// The checksum covers every byte before the last two and is written in BitConverter
			// byte order, which is the order DeserializeMessage reads it back in.
			Buffer.BlockCopy(BitConverter.GetBytes(Bytes.Crc16(data, 0, data.Length - 2)), 0, data, data.Length - 2, 2);
			return data;
		}

		/// <summary>
		/// Extract a message from a data stream with alignment properties.
		/// </summary>
		/// <param name="data">The source byte array.</param>
		/// <param name="start">The start index of the expected message.</param>
		/// <param name="amount">The number of bytes available.</param>
		/// <param name="offset">Returns the message start index or -1.</param>
		/// <param name="message">Returns the message or null.</param>
		/// <returns>True if a message could be extracted or false otherwise.</returns>
		public static bool DeserializeMessage(byte[] data, int start, int amount, out int offset, out ProtocolMessage message)
		{
			// Failure leaves offset at -1 and message at null.
			offset = -1;
			message = null;
			// The scan moves one byte at a time, so a frame is still found after leading noise. It
			// stops once fewer than six bytes, the smallest frame, remain; with start 0 and amount
			// 10, i runs from 0 to 4.
			for (int i = start; i <= start + amount - 6; i++)
			{
				// Full frame length from the length byte: a length byte of 3 gives 8 bytes.
				// Requiring at least 6 guarantees a command byte.
				int dataLength = data[i + 2] + 5;
				// The frame must fit inside the bytes still available from i.
				if (dataLength >= 6 && dataLength <= start + amount - i)
				{
					if (data[i] == 3 || data[i] == 5 || data[i] == 7) // length of state (minimal) + address + data index + data length + CRC
					{
						// The checksum check rejects random byte runs that only look like a
						// header; on a mismatch the scan goes on at the next byte.
						if (Bytes.Crc16(data, i, dataLength - 2) == BitConverter.ToUInt16(data, i + dataLength - 2))
						{
							offset = i;
							// Type 5 becomes a request; types 3 and 7 go through
							// ResponseMessage.Interpret, which picks the most specific response
							// class. The payload starts after the four header bytes and excludes
							// the header and checksum.
							if (data[i] == 5)
								message = new RequestMessage(data[i + 1], (SmpCmdCode)data[i + 3], data, i + 4, dataLength - 6);
							else
								message = ResponseMessage.Interpret(data[i + 1], (SmpCmdCode)data[i + 3], data, i + 4, dataLength - 6);
							return true;
						}
					}
				}
			}
			// No complete, checksum-valid frame lies in the range.
			return false;
		}

		/// <summary>
		/// Extract a message from an SMP-formatted byte array.
		/// </summary>
		/// <param name="data">An SMP-formatted message as byte array.</param>
		/// <param name="message">Returns the resulting message or null.</param>
		/// <returns>True if a message could be extracted or false otherwise.</returns>
		public static bool DeserializeMessage(byte[] data, out ProtocolMessage message)
		{
			// Scans the whole array and discards the frame offset.
			return DeserializeMessage(data, 0, data.Length, out int _, out message);
		}

		/// <summary>
		/// Formats a version number as (major.minor) decimal string.
		/// </summary>
		/// <param name="version">The version number to format.</param>
		/// <returns>The format version information.</returns>
		public static string FormatVersion(ushort version)
		{
			// The last two decimal digits become the minor part: 123 gives "1.23", 105 gives
			// "1.05", 7 gives "0.07".
			return $"{version / 100}.{version % 100:D2}";
		}
		#endregion	// SMP Methods
	}
}
