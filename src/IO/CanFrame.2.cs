using System;

using Selvinex.Common;

namespace Selvinex.IO
{
	/// <summary>
	/// Length is the number of data bytes (0..8). Dlc is kept separately and may be up to 15.
	/// </summary>
	public class CanFrame
	{
		public const	byte	MAX_LENGTH	= 8;
		public const	byte	MAX_DLC		= 15;

		public uint Identifier { get; private set; }

		public byte[] Data { get; private set; }

		public byte Dlc { get; private set; }

		/// <summary>
		/// Little-endian: Data[0] is the lowest byte, so {0x01, 0x02} gives 0x0201.
		/// </summary>
		public ulong Value
		{
			get
			{
				ulong	value	= 0;
				for (int i = 0; i < Data.Length; i++)
				{
					value	|= (ulong) Data[i] << i*8;
				}
				return	value;
			}
		}

		protected CanFrame(uint identifier, int length, int dlc)
		{
			// Rejects a length outside 0..8 or a DLC above 15. The DLC is not checked against a
			// lower bound.
			if (length >= 0 && length <= MAX_LENGTH && dlc <= MAX_DLC)
			{
				Identifier	= identifier;
				Data		= new byte[length];
				Dlc			= (byte) dlc;
			}
			else
			{
				throw	new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Ordinary data frame, where the DLC equals the data length.
		/// </summary>
		public CanFrame(uint identifier, int length)
			:	this(identifier, length, length)
		{}

		public CanFrame(uint identifier, byte[] data, int offset, int length)
			:	this(identifier, length)
		{
			Buffer.BlockCopy(data, offset, Data, 0, length);
		}

		public CanFrame(uint identifier, params byte[] data)
			:	this(identifier, data, 0, data.Length)
		{}

		/// <summary>
		/// Inverse of Value: byte i takes bits 8i..8i+7 of value; higher bytes are dropped.
		/// </summary>
		public CanFrame(uint identifier, int length, int dlc, ulong value)
			:	this(identifier, length, dlc)
		{
			for (int i = 0; i < Data.Length; i++)
			{
				Data[i]	= (byte) (value >> i*8);
			}
		}

		public override string ToString()
		{
			return	Strings.WordSequence(Identifier.ToString("X"), BitConverter.ToString(Data), Dlc);
		}
	}

	/// <summary>
	/// Carries no data bytes, only the requested DLC.
	/// </summary>
	public class RemoteFrame : CanFrame
	{
		public RemoteFrame(uint identifier, int dlc)
		:	base(identifier, 0, dlc)
		{}

		public override string ToString()
		{
			return	Strings.WordSequence(Identifier.ToString("X"), "R", Dlc);
		}
	}
}
