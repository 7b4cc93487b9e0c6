/*
 * Holds one CAN frame: an identifier, up to eight data bytes and a data length code. The frame can
 * be built empty, copied from a byte range, or filled from an integer in little-endian byte order,
 * and Value reads the bytes back into an integer the same way. All constructors go through the
 * protected one, so the length and code limits are always checked.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
	/// <summary>
	/// Controller area network frame package.
	/// </summary>
	public class CanFrame
	{
		#region Constructors
		
		/// <summary>
		/// Create a an empty frame.
		/// </summary>
		/// <param name="identifier">Given identifier.</param>
		/// <param name="length">Given length.</param>
		/// <param name="dlc">Given data length code.</param>
		protected CanFrame(uint identifier, int length, int dlc)
		{
			// Rejects a length outside 0 to 8 and a code above 15 before anything is allocated.
			if (length < 0 || 
				length > MAX_LENGTH || 
				dlc > MAX_DLC)
				throw new ArgumentOutOfRangeException();

			Identifier = identifier;
			Data = new byte[length];
			Dlc = (byte)dlc;
		}

		/// <summary>
		/// Create a an empty frame.
		/// </summary>
		/// <param name="identifier">Given identifier.</param>
		/// <param name="length">Given length.</param>
		public CanFrame(uint identifier, int length) : this(identifier, length, length) { }

		/// <summary>
		/// Create a frame by copy.
		/// </summary>
		/// <param name="identifier">Given identifier.</param>
		/// <param name="data">Given data.</param>
		/// <param name="offset">Given offset.</param>
		/// <param name="length">Given length.</param>
		public CanFrame(uint identifier, byte[] data, int offset, int length) : this(identifier, length)
		{
			// Runs after the range check in the chained constructor, so a source longer than 8
			// bytes throws before any copy.
			Buffer.BlockCopy(data, offset, Data, 0, length);
		}

		/// <summary>
		/// Create a frame by copy.
		/// </summary>
		public CanFrame(uint identifier, byte[] data) : this(identifier, data, 0, data.Length) { }

		/// <summary>
		/// Create a a frame by typecast from native integer.
		/// </summary>
		/// <param name="identifier">Given identifier.</param>
		/// <param name="length">Given length.</param>
		/// <param name="dlc">Given data length code.</param>
		/// <param name="value">Given value.</param>
		public CanFrame(uint identifier, int length, int dlc, ulong value) : this(identifier, length, dlc)
		{
			// Little-endian: byte i takes bits 8i to 8i+7, so 0x0102 with length 2 gives Data
			// {0x02, 0x01}; higher bytes that do not fit are dropped.
			for (var i = 0; i < Data.Length; i++)
				Data[i] = (byte)((value >> (i * 8)));
		}

		#endregion

		#region Fields

		/// <summary>
		/// Maximum number of bytes in a frame.
		/// </summary>
		public const byte MAX_LENGTH = 8;

		/// <summary>
		/// Maximum identifier of the data length.
		/// </summary>
		public const byte MAX_DLC = 15;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// Frame controller area network identifier.
		/// </summary>
		public uint Identifier { get; private set; }
		
		/// <summary>
		/// Frame data points.
		/// </summary>
		public byte[] Data { get; private set; }
		
		/// <summary>
		/// Frame data length code.
		/// </summary>
		public byte Dlc { get; private set; }

		/// <summary>
		/// Typecast to native integer.
		/// </summary>
		public ulong Value
		{
			get
			{
				ulong value = 0;

				// Reverses the integer constructor: Data {0x02, 0x01} gives 0x0102, and an empty
				// frame gives 0.
				for (var i = 0; i < Data.Length; i++)
					value |= (ulong)Data[i] << (i * 8);

				return value;
			}
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Get a string describing the frame.
		/// </summary>
		public override string ToString()
		{
			// Gives, for example, "1A3 02-01 2": the identifier in hex, the bytes separated by
			// hyphens, then the data length code.
			return Strings.WordSequence(
				Identifier.ToString("X"),
				BitConverter.ToString(Data),
				Dlc);
		}
		
		#endregion
	}
}
