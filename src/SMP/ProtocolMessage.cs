/*
 * Base type for protocol messages holding an address, a command code and a payload of 0 to 254
 * bytes. A subclass either allocates a zeroed payload of a given length or copies a slice of a
 * received buffer.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
	/// <summary>
	/// Selvinex Motion Protocol message including address, command (CMD), data size (DLC) and data bytes.
	/// </summary>
	public class ProtocolMessage
	{
		/// <summary>
		/// Maximum length of data bytes.
		/// </summary>
		public const byte MAX_LENGTH = 254;

		/// <summary>
		/// Axis address.
		/// </summary>
		public byte Address { get; private set; }

		/// <summary>
		/// Command code.
		/// </summary>
		public SmpCmdCode Command { get; private set; }

		/// <summary>
		/// Payload.
		/// </summary>
		public byte[] Data { get; private set; }

		protected ProtocolMessage(byte address, SmpCmdCode command, int length)
		{
			// Rejects negative lengths and anything above MAX_LENGTH before allocating, so Data
			// never exceeds 254 bytes.
			if (length < 0 || length > MAX_LENGTH) throw new ArgumentOutOfRangeException();
			Address = address;
			Command = command;
			Data = new byte[length];
		}

		protected ProtocolMessage(byte address, SmpCmdCode command, byte[] data, int offset, int length) : this(address, command, length)
		{
			// Copies the slice, so the message does not share the caller's buffer;
			// Buffer.BlockCopy throws if offset plus length runs past the end of data.
			Buffer.BlockCopy(data, offset, Data, 0, length);
		}

		/// <summary>
		/// BitConverter.ToString shows the payload as hyphen-separated hex pairs.
		/// </summary>
		public override string ToString() => Strings.WordSequence(GetType().Name, Address, Command, BitConverter.ToString(Data));
	}
}
