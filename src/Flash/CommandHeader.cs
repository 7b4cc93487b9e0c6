using System;

using Selvinex.Common;

namespace Selvinex.Flash
{
	/// <summary>
	/// Flash command header serialized to 12 bytes.
	/// </summary>
	internal class CommandHeader
	{
		public CommandHeaderFlashCode Command { get; private set; }
		public ushort Block { get; private set; }
		public uint Address { get; private set; }
		public ushort Length { get; private set; }

		public CommandHeader(CommandHeaderFlashCode command, ushort block, uint address, ushort length)
		{
			Command = command;
			Block = block;
			Address = address;
			Length = length;
		}

		public CommandHeader(CommandHeaderFlashCode command) :
			this(command, 0, 0, 0)
		{
		}

		public override string ToString()
		{
			return Strings.WordSequence(Command, Block, Address.ToString("X"), Length);
		}

		public byte[] GetSequence()
		{
			// Layout: address (4), length (2), block (2), command (2), then a CRC16 over those
			// first 10 bytes.
			byte[] sequence = new byte[12];

			Buffer.BlockCopy(BitConverter.GetBytes(Address), 0, sequence, 0, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(Length), 0, sequence, 4, 2);
			Buffer.BlockCopy(BitConverter.GetBytes(Block), 0, sequence, 6, 2);
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)Command), 0, sequence, 8, 2);
			// The CRC must be computed last, after every other field is in place.
			Buffer.BlockCopy(BitConverter.GetBytes(Bytes.Crc16(sequence, 0, 10)), 0, sequence, 10, 2);

			return sequence;
		}
	}
}
