/*
 * Views the editable settings block of an EtherCAT or PROFINET firmware image as typed properties.
 * Each property reads or writes a fixed position relative to the settings offset, in the firmware
 * array held by the FirmwareSettings base. Numbers go through BitConverter, text through
 * fixed-size null-terminated fields, and the passwords are kept as plain text, unlike the
 * encrypted fields of SixSettings. CopyFrom moves the whole block between two images of this
 * layout.
 */
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;
using System;
using System.Linq;
using System.Text;

namespace Selvinex.Flash
{
	/// <summary>
	/// Process the editable settings of the firmware of an EtherCAT or PROFINET device (PTA platform).
	/// </summary>
	public class PtaSettings : FirmwareSettings
	{
		/// <summary>
		/// Identifies the structure type of the editable settings of the firmware.
		/// </summary>
		public const string STRUCTURE_TYPE = "PTA";

		/// <summary>
		/// Retrieves the structure type of the firmware.
		/// </summary>
		public override string StructureType => STRUCTURE_TYPE;

		/// <summary>
		/// Specifies the name of the module in the firmware.<br/>
		/// (8 bytes of the firmware, 7 usable characters only!)
		/// </summary>
		public override string ModuleName
		{
			// Bytes 26–33. The properties lie between bytes 6 and 147 of the block and leave
			// unmapped gaps such as 38–41, 46–49, 64–65 and 80–97.
			get => Strings.FromNullTerminated(this.data, this.offset + 26, 8);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 26, 8);
		}

		/// <summary>
		/// Specifies the order number of the module in the firmware.
		/// </summary>
		public override uint OrderNumber
		{
			// Bytes 34–37.
			get => BitConverter.ToUInt32(this.data, this.offset + 34);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 34, 4);
		}

		/// <summary>
		/// Specifies the shared flash password in the firmware.
		/// </summary>
		public override string PasswordFlash
		{
			// The offset 34 + 64 is byte 98, so this password fills 98–111. Like the other
			// passwords it is a 14-byte null-terminated plain-text field.
			get => Strings.FromNullTerminated(this.data, this.offset + 34 + 64, 14);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 34 + 64, 14);
		}

		/// <summary>
		/// Specifies the module ID in the firmware.
		/// </summary>
		public byte ModuleId
		{
			get => this.data[this.offset + 6];
			set => this.data[this.offset + 6] = value;
		}

		/// <summary>
		/// Specifies the group number in the firmware.
		/// </summary>
		public byte GroupNumber
		{
			get => this.data[this.offset + 7];
			set => this.data[this.offset + 7] = value;
		}

		/// <summary>
		/// Specifies the baud rate for serial communication in the firmware.<br/>
		/// (byte index from $SetTmpServiceAddrSerial)
		/// </summary>
		public UInt16 BaudRateSerial
		{
			// A raw 16-bit value with no enum applied, whereas SixSettings casts the value at its
			// offset 8 to SmpRs232Baud.
			get => BitConverter.ToUInt16(this.data, this.offset + 8);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 8, 2);
		}

		/// <summary>
		/// Specifies the baud rate for CANopen in the firmware.
		/// </summary>
		public UInt16 BaudRateCan
		{
			get => BitConverter.ToUInt16(this.data, this.offset + 10);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 10, 2);
		}

		/// <summary>
		/// Specifies the communication mode (serial or Ethernet communication) of the module.
		/// </summary>
		public SmpCommModeType CommunicationMode
		{
			// Stored as a 16-bit number. A value that matches no SmpCommModeType member is still
			// cast and returned.
			get => (SmpCommModeType)BitConverter.ToUInt16(this.data, this.offset + 12);
			set => Buffer.BlockCopy(BitConverter.GetBytes((UInt16)value), 0, this.data, this.offset + 12, 2);
		}

		/// <summary>
		/// Specifies the default max jerk in mm/s³, deg/s³ resp. mm/s³, deg/s³.
		/// </summary>
		public float DefaultJerk
		{
			// Each float takes four bytes: jerk 14–17, velocity 18–21, acceleration 22–25.
			get => BitConverter.ToSingle(this.data, this.offset + 14);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 14, 4);
		}

		/// <summary>
		/// Specifies the default max velocity in mm/s, deg/s.
		/// </summary>
		public float DefaultVelocity
		{
			get => BitConverter.ToSingle(this.data, this.offset + 18);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 18, 4);
		}

		/// <summary>
		/// Specifies the default max acceleration in mm/s², deg/s².
		/// </summary>
		public float DefaultAcceleration
		{
			get => BitConverter.ToSingle(this.data, this.offset + 22);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 22, 4);
		}

		/// <summary>
		/// Specifies the maximum permitted voltage of the motor circuit in the firmware.
		/// </summary>
		public UInt16 MaxMotorVoltage
		{
			// Bytes 42–43, and MinMotorVoltage follows at 44–45. Each setter writes its value as
			// given.
			get => BitConverter.ToUInt16(this.data, this.offset + 42);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 42, 2);
		}

		/// <summary>
		/// Specifies the minimum permitted voltage of the motor circuit in the firmware.
		/// </summary>
		public UInt16 MinMotorVoltage
		{
			get => BitConverter.ToUInt16(this.data, this.offset + 44);
			set => Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 44, 2);
		}

		/// <summary>
		/// Specifies the diagnostics password in the firmware.
		/// </summary>
		public string PasswordDiagnostics
		{
			// Bytes 50–63. PasswordProfi follows at 66, PasswordAdvanced at 114 and PasswordRoot
			// at 134, each 14 bytes.
			get => Strings.FromNullTerminated(this.data, this.offset + 50, 14);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 50, 14);
		}

		/// <summary>
		/// Specifies the PROFI-level password in the firmware.
		/// </summary>
		public string PasswordProfi
		{
			get => Strings.FromNullTerminated(this.data, this.offset + 66, 14);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 66, 14);
		}

		/// <summary>
		/// Specifies the advanced password in the firmware.
		/// </summary>
		public string PasswordAdvanced
		{
			get => Strings.FromNullTerminated(this.data, this.offset + 114, 14);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 114, 14);
		}

		/// <summary>
		/// Specifies the root password in the firmware.
		/// </summary>
		public string PasswordRoot
		{
			get => Strings.FromNullTerminated(this.data, this.offset + 134, 14);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 134, 14);
		}

		/// <summary>
		/// Create a new processing environment for editable settings within a firmware byte array.
		/// </summary>
		/// <param name="data">The byte array of the firmware.</param>
		/// <param name="offset">The offset of the editable settings within the array.</param>
		public PtaSettings(byte[] data, int offset) : base(data, offset) { }

		/// <summary>
		/// Copy the editable settings from another firmware.
		/// </summary>
		/// <param name="settings">The other settings to copy from.</param>
		public override void CopyFrom(FirmwareSettings settings)
		{
			// Copies 144 bytes, from byte 6 through 149 of the block, which covers every property
			// including PasswordRoot at 134–147. Bytes 0–5 of the target stay as they were. The
			// cast throws InvalidCastException when settings is not a PtaSettings.
			Buffer.BlockCopy(((PtaSettings)settings).data, ((PtaSettings)settings).offset + 6, this.data, this.offset + 6, 144);
		}
	}
}
