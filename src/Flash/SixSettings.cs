/*
 * Views the editable settings block of a serially connected 6R firmware image as typed properties
 * at fixed offsets in the firmware array from FirmwareSettings. Unlike PtaSettings, the five
 * passwords are 16-byte fields encrypted with Aes16. The key is built from bytes of the same
 * block, including the order number, so writing the order number re-encrypts every password.
 * GetPassword and SetPassword share CreateAes and apply the same SwapPairs steps around Decrypt
 * and Encrypt. CopyFrom moves the key bytes and the ciphertexts together.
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
	/// Process the editable settings of the firmware of a serial connected device (6R platform).
	/// </summary>
	public class SixSettings : FirmwareSettings
	{
		/// <summary>
		/// Identifies the structure type of the editable settings of the firmware.
		/// </summary>
		public const string STRUCTURE_TYPE = "V6R";

		/// <summary>
		/// Retrieves the structure type of the firmware.
		/// </summary>
		public override string StructureType => STRUCTURE_TYPE;

		/// <summary>
		/// Specifies the name of the module in the firmware.<br/>
		/// (16 bytes of the firmware, 15 usable characters only!)
		/// </summary>
		public override string ModuleName
		{
			// Bytes 82–97, between PasswordProfi at 66–81 and PasswordFlash at 98–113.
			get => Strings.FromNullTerminated(this.data, this.offset + 82, 16);
			set => Strings.ToNullTerminated(value, this.data, this.offset + 82, 16);
		}

		/// <summary>
		/// Specifies the order number of the module in the firmware.<br/>
		/// (write only 32-bit value, passwords will be cleared if not rewritten!)
		/// </summary>
		public override uint OrderNumber
		{
			// Bytes 34–37, which also form part of the password key in CreateAes.
			get => BitConverter.ToUInt32(this.data, this.offset + 34);
			set
			{
				// All five passwords are decrypted under the old key before the write. Writing
				// them back afterwards encrypts them under the key that now holds the new order
				// number. Without this, the stored ciphertexts would decrypt to different text
				// once the key bytes change.
				var prev1 = this.PasswordFlash;
				var prev2 = this.PasswordDiagnostics;
				var prev3 = this.PasswordProfi;
				var prev4 = this.PasswordAdvanced;
				var prev5 = this.PasswordRoot;

				Buffer.BlockCopy(BitConverter.GetBytes(value), 0, this.data, this.offset + 34, 4);

				this.PasswordFlash = prev1;
				this.PasswordDiagnostics = prev2;
				this.PasswordProfi = prev3;
				this.PasswordAdvanced = prev4;
				this.PasswordRoot = prev5;
			}
		}

		/// <summary>
		/// Specifies the shared flash password in the firmware.
		/// </summary>
		public override string PasswordFlash
		{
			// An encrypted field at 98–113.
			get => GetPassword(this.offset + 98);
			set => SetPassword(value, this.offset + 98);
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
		public SmpRs232Baud BaudRateSerial
		{
			// Unlike PtaSettings, the 16-bit value is cast to an enum here. Numbers outside
			// SmpRs232Baud come back as undefined enum values.
			get => (SmpRs232Baud)BitConverter.ToUInt16(this.data, this.offset + 8);
			set => Buffer.BlockCopy(BitConverter.GetBytes((UInt16)value), 0, this.data, this.offset + 8, 2);
		}

		/// <summary>
		/// Specifies the baud rate for CANopen in the firmware.
		/// </summary>
		public SmpCanBaud BaudRateCan
		{
			get => (SmpCanBaud)BitConverter.ToUInt16(this.data, this.offset + 10);
			set => Buffer.BlockCopy(BitConverter.GetBytes((UInt16)value), 0, this.data, this.offset + 10, 2);
		}

		/// <summary>
		/// Specifies the communication mode (serial or Ethernet communication) of the module.
		/// </summary>
		public SmpCommModeType CommunicationMode
		{
			get => (SmpCommModeType)BitConverter.ToUInt16(this.data, this.offset + 12);
			set => Buffer.BlockCopy(BitConverter.GetBytes((UInt16)value), 0, this.data, this.offset + 12, 2);
		}

		/// <summary>
		/// Specifies the default max jerk in mm/s³, deg/s³ resp. mm/s³, deg/s³.
		/// </summary>
		public float DefaultJerk
		{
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
			// The encrypted 16-byte fields are diagnostics 50–65, Profi 66–81, Flash 98–113,
			// Advanced 114–129 and Root 134–149.
			get => GetPassword(this.offset + 50);
			set => SetPassword(value, this.offset + 50);
		}

		/// <summary>
		/// Specifies the PROFI-level password in the firmware.<br/>
		/// (required for writing special parameters and triggering diagnostics)
		/// </summary>
		public string PasswordProfi
		{
			get => GetPassword(this.offset + 66);
			set => SetPassword(value, this.offset + 66);
		}

		/// <summary>
		/// Specifies the advanced password in the firmware.<br/>
		/// (required for calibrations)
		/// </summary>
		public string PasswordAdvanced
		{
			get => GetPassword(this.offset + 114);
			set => SetPassword(value, this.offset + 114);
		}

		/// <summary>
		/// Specifies the root password in the firmware.
		/// </summary>
		public string PasswordRoot
		{
			get => GetPassword(this.offset + 134);
			set => SetPassword(value, this.offset + 134);
		}

		/// <summary>
		/// Create a new processing environment for editable settings within a firmware byte array.
		/// </summary>
		/// <param name="data">The byte array of the firmware.</param>
		/// <param name="offset">The offset of the editable settings within the array.</param>
		public SixSettings(byte[] data, int offset) : base(data, offset) { }

		/// <summary>
		/// Copy the editable settings from another firmware.
		/// </summary>
		/// <param name="settings">The other settings to copy from.</param>
		public override void CopyFrom(FirmwareSettings settings)
		{
			// The 148 bytes from byte 6 cover bytes 6 through 153. That range holds the key bytes
			// 26–37 and 150–153 together with every password ciphertext, so copied passwords stay
			// readable in the target. The cast throws InvalidCastException for any other settings
			// type.
			Buffer.BlockCopy(((SixSettings)settings).data, ((SixSettings)settings).offset + 6, this.data, this.offset + 6, (int)148);
		}

		/// <summary>
		/// The 16-byte key takes bytes 26–33 with the two bytes of each pair swapped, then the
		/// order number bytes 34–37 in reverse, then bytes 150–153 in reverse. Writing any of these
		/// bytes without re-encrypting changes the key for all five passwords at once.
		/// </summary>
		private Aes16 CreateAes()
		{
			var data = new[]
			{
				this.data[this.offset + 27], this.data[this.offset + 26],
				this.data[this.offset + 29], this.data[this.offset + 28],
				this.data[this.offset + 31], this.data[this.offset + 30],
				this.data[this.offset + 33], this.data[this.offset + 32],
				this.data[this.offset + 37], this.data[this.offset + 36],
				this.data[this.offset + 35], this.data[this.offset + 34],
				this.data[this.offset + 153], this.data[this.offset + 152],
				this.data[this.offset + 151], this.data[this.offset + 150]
			};

			return new Aes16(data);
		}

		private string GetPassword(int offset)
		{
			var aes = this.CreateAes();
			// Reads the 16 bytes at offset, applies SwapPairs, decrypts, applies SwapPairs again,
			// and returns the text up to its terminator. SetPassword runs the same steps with
			// Encrypt.
			var data = Bytes.Extract(this.data, offset, 16);
			data = Bytes.SwapPairs(data);
			data = aes.Decrypt(data);
			data = Bytes.SwapPairs(data);

			return Strings.FromNullTerminated(data);
		}

		private void SetPassword(string password, int offset)
		{
			// The password goes null-terminated into a fresh, zeroed 16-byte buffer. The encrypted
			// result then overwrites data.Length bytes of the firmware starting at offset.
			var data = new byte[16];
			Strings.ToNullTerminated(password, data);

			var aes = this.CreateAes();
			data = Bytes.SwapPairs(data);
			data = aes.Encrypt(data);
			data = Bytes.SwapPairs(data);
			Buffer.BlockCopy(data, 0, this.data, offset, data.Length);
		}
	}
}
