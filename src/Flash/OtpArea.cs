/*
 * Holds the 100-byte build and flash record written to a module's one-time-programmable memory,
 * and exposes its fields as properties that read and write fixed positions of Data. Either create
 * an empty record and call Initialize, or wrap bytes read back from a module with the array
 * constructor. Initialize clears the record, then fills in the build values, the current time, an
 * Ethernet MAC address and a user@machine string. Multi-byte values go through BitConverter and so
 * use the machine's byte order.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Selvinex.Common;

namespace Selvinex.Flash
{
	/// <summary>
	/// Defines the build area in the on-chip OTP memory of the PGx module.
	/// </summary>
	public class OtpArea
	{
		/// <summary>
		/// Specifies the structure version of the OTP memory area.
		/// </summary>
		public const ushort STRUCTURE_VERSION = 0x0100;

		/// <summary>
		/// Specifies the data length of the OTP memory area.
		/// </summary>
		public const byte DATA_LENGTH = 100;

		/// <summary>
		/// Specifies the current memory area data.
		/// </summary>
		public byte[] Data { get; private set; }

		/// <summary>
		/// Specifies the structure version of the OTP memory area.
		/// </summary>
		public ushort StructureVersion
		{
			get => BitConverter.ToUInt16(this.Data, 0);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.Data, 0, 2);
		}

		/// <summary>
		/// Specifies the build year of the PGx module.
		/// </summary>
		public byte BuildYear
		{
			get => this.Data[2];
			set => this.Data[2] = value;
		}

		/// <summary>
		/// Specifies the build week of the PGx module.
		/// </summary>
		public byte BuildWeek
		{
			get => this.Data[3];
			set => this.Data[3] = value;
		}

		/// <summary>
		/// Specifies the board version of the PGx module.
		/// </summary>
		public ushort BoardVersion
		{
			// Bytes 4–5. Bytes 6 and 7 belong to no property, and neither does byte 12 between
			// FlashDay and FlashHour.
			get => BitConverter.ToUInt16(this.Data, 4);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.Data, 4, 2);
		}

		/// <summary>
		/// Specifies the flash century of the PGx module.
		/// </summary>
		public byte FlashCentury
		{
			get => this.Data[8];
			set => this.Data[8] = value;
		}

		/// <summary>
		/// Specifies the flash year of the PGx module.
		/// </summary>
		public byte FlashYear
		{
			get => this.Data[9];
			set => this.Data[9] = value;
		}

		/// <summary>
		/// Specifies the flash month of the PGx module.
		/// </summary>
		public byte FlashMonth
		{
			get => this.Data[10];
			set => this.Data[10] = value;
		}

		/// <summary>
		/// Specifies the flash day of the PGx module.
		/// </summary>
		public byte FlashDay
		{
			get => this.Data[11];
			set => this.Data[11] = value;
		}

		/// <summary>
		/// Specifies the flash hour of the PGx module.
		/// </summary>
		public byte FlashHour
		{
			get => this.Data[13];
			set => this.Data[13] = value;
		}

		/// <summary>
		/// Specifies the flash minute of the PGx module.
		/// </summary>
		public byte FlashMinute
		{
			get => this.Data[14];
			set => this.Data[14] = value;
		}

		/// <summary>
		/// Specifies the flash second of the PGx module.
		/// </summary>
		public byte FlashSecond
		{
			get => this.Data[15];
			set => this.Data[15] = value;
		}

		/// <summary>
		/// Specifies the flash mac address of the PGx module (6 bytes only!).
		/// </summary>
		public PhysicalAddress FlashMac
		{
			// The getter always reads the six bytes 16–21. The setter copies at most six, so a
			// shorter address leaves the rest as they were and a longer one is cut to its first
			// six.
			get => new PhysicalAddress(Bytes.Extract(this.Data, 16, 6));
			set => Buffer.BlockCopy(value.GetAddressBytes(), 0, this.Data, 16, Math.Min(value.GetAddressBytes().Length, 6));
		}

		/// <summary>
		/// Specifies the flashed user account of the PGx module.
		/// </summary>
		public string FlashUser
		{
			// A 46-byte null-terminated field at bytes 22–67. Bytes 68–99 belong to no property.
			get => Strings.FromNullTerminated(this.Data, 22, 46);
			set => Strings.ToNullTerminated(value, this.Data, 22, 46);
		}

		/// <summary>
		/// Specifies the flash timestamp of the PGx module.
		/// </summary>
		public DateTime FlashTimestamp
		{
			// The year is rebuilt from two bytes, so century 20 and year 24 give 2024. On a record
			// whose date bytes are zero, such as a new OtpArea before Initialize, the DateTime
			// constructor rejects year 0 and month 0 and throws ArgumentOutOfRangeException.
			get => new DateTime(this.FlashCentury * 100 + this.FlashYear, this.FlashMonth, this.FlashDay, this.FlashHour, this.FlashMinute, this.FlashSecond);
			set
			{
				// DateTime years end at 9999, so the century is at most 99 and every cast here
				// fits in a byte.
				this.FlashCentury = (byte)(value.Year / 100);
				this.FlashYear = (byte)(value.Year % 100);
				this.FlashMonth = (byte)value.Month;
				this.FlashDay = (byte)value.Day;
				this.FlashHour = (byte)value.Hour;
				this.FlashMinute = (byte)value.Minute;
				this.FlashSecond = (byte)value.Second;
			}
		}

		/// <summary>
		/// Create a new build area to be used for writing to the OTP memory.
		/// </summary>
		public OtpArea()
		{
			this.Data = new byte[DATA_LENGTH];
		}

		/// <summary>
		/// Parses another build area to be used for writing to the OTP memory.
		/// </summary>
		/// <param name="data">The byte array of an existing build area.</param>
		public OtpArea(byte[] data)
		{
			if (data.Length >= DATA_LENGTH)	this.Data = Bytes.Extract(data, DATA_LENGTH);
			else							throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Initialize the build area with the required settings to be used for writing to the OTP memory.
		/// </summary>
		/// <param name="year">The build year of the PGx module.</param>
		/// <param name="week">The build week of the PGx module.</param>
		/// <param name="board">The board version of the PGx module.</param>
		public void Initialize(byte year, byte week, UInt16 board)
		{
			// Clearing first zeros every byte not set below, including the unmapped gaps and the
			// MAC bytes when no Ethernet adapter exists.
			Array.Clear(this.Data, 0, this.Data.Length);
			this.StructureVersion = OtpArea.STRUCTURE_VERSION;
			this.BuildYear = year;
			this.BuildWeek = week;
			this.BoardVersion = board;
			this.FlashTimestamp = DateTime.Now;

			// Takes the first adapter of type Ethernet in the order GetAllNetworkInterfaces
			// returns them and skips other types. With no Ethernet adapter, bytes 16–21 stay zero.
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet) continue;

				this.FlashMac = adapter.GetPhysicalAddress();

				break;
			}

			this.FlashUser = $"{Environment.UserName}@{Environment.MachineName}";
		}
	}
}
