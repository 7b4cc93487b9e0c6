using System;

using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.Flash
{
    public class SixSettings : FirmwareSettings
    {
        #region Constants

        public const string STRUCTURE_TYPE = "V6R";
        #endregion

        #region Properties

        public override string StructureType { get { return STRUCTURE_TYPE; } }

        public override string ModuleName
        {
            get
            {
                return Strings.FromNullTerminated(data, offset + 82, 16);
            }
            set
            {
                Strings.ToNullTerminated(value, data, offset + 82, 16);
            }
        }

        public override uint OrderNumber
        {
            get
            {
                return BitConverter.ToUInt32(data, offset + 34);
            }
            set
            {
                // The AES key includes the order number bytes 34..37, so changing the order number
                // changes the key. All five passwords are decrypted with the old key first and
                // re-encrypted afterwards. Writing the bytes alone would leave them unreadable.
                string passFlash = PasswordFlash;
                string passDiag = PasswordDiagnostics;
                string passProfi = PasswordProfi;
                string passAdv = PasswordAdvanced;
                string passRoot = PasswordRoot;

                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 34, 4);

                PasswordFlash = passFlash;
                PasswordDiagnostics = passDiag;
                PasswordProfi = passProfi;
                PasswordAdvanced = passAdv;
                PasswordRoot = passRoot;
            }
        }

        public override string PasswordFlash
        {
            get
            {
                return GetPassword(offset + 98);
            }
            set
            {
                SetPassword(value, offset + 98);
            }
        }

        public byte ModuleId
        {
            get
            {
                return data[offset + 6];
            }
            set
            {
                data[offset + 6] = value;
            }
        }

        public byte GroupNumber
        {
            get
            {
                return data[offset + 7];
            }
            set
            {
                data[offset + 7] = value;
            }
        }

        public SmpRs232Baud BaudRateSerial
        {
            get
            {
                return (SmpRs232Baud)BitConverter.ToUInt16(data, offset + 8);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)value), 0, data, offset + 8, 2);
            }
        }

        public SmpCanBaud BaudRateCan
        {
            get
            {
                return (SmpCanBaud)BitConverter.ToUInt16(data, offset + 10);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)value), 0, data, offset + 10, 2);
            }
        }

        public SmpCommModeType CommunicationMode
        {
            get
            {
                return (SmpCommModeType)BitConverter.ToUInt16(data, offset + 12);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)value), 0, data, offset + 12, 2);
            }
        }

        public float DefaultJerk
        {
            get
            {
                return BitConverter.ToSingle(data, offset + 14);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 14, 4);
            }
        }

        public float DefaultVelocity
        {
            get
            {
                return BitConverter.ToSingle(data, offset + 18);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 18, 4);
            }
        }

        public float DefaultAcceleration
        {
            get
            {
                return BitConverter.ToSingle(data, offset + 22);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 22, 4);
            }
        }

        public ushort MaxMotorVoltage
        {
            get
            {
                return BitConverter.ToUInt16(data, offset + 42);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 42, 2);
            }
        }

        public ushort MinMotorVoltage
        {
            get
            {
                return BitConverter.ToUInt16(data, offset + 44);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 44, 2);
            }
        }

        public string PasswordDiagnostics
        {
            get
            {
                return GetPassword(offset + 50);
            }
            set
            {
                SetPassword(value, offset + 50);
            }
        }

        public string PasswordProfi
        {
            get
            {
                return GetPassword(offset + 66);
            }
            set
            {
                SetPassword(value, offset + 66);
            }
        }

        public string PasswordAdvanced
        {
            get
            {
                return GetPassword(offset + 114);
            }
            set
            {
                SetPassword(value, offset + 114);
            }
        }

        /// <summary>
        /// Password slots start at 50, 66, 98, 114 and 134, each 16 bytes long. Root ends at 149,
        /// just before key bytes 150..153.
        /// </summary>
        public string PasswordRoot
        {
            get
            {
                return GetPassword(offset + 134);
            }
            set
            {
                SetPassword(value, offset + 134);
            }
        }
        #endregion

        #region Constructors

        public SixSettings(byte[] data, int offset)
            : base(data, offset)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// settings must be a SixSettings.
        /// </summary>
        public override void CopyFrom(FirmwareSettings settings)
        {
            SixSettings other = settings as SixSettings;
            // Bytes 6..153 (148 bytes) hold every field, including the key bytes and the encrypted
            // passwords. Because they move together, the copied passwords still decrypt.
            Buffer.BlockCopy(other.data, other.offset + 6, data, offset + 6, 148);
        }

        /// <summary>
        /// The 16-byte key comes from positions 26..33 with each pair swapped, then 37..34 and
        /// 153..150 in reverse. Writing any of these bytes without re-encrypting the passwords
        /// makes them undecryptable.
        /// </summary>
        private Aes16 CreateAes()
        {
            byte[] key = new byte[]
            {
                data[offset + 27], data[offset + 26], data[offset + 29], data[offset + 28],
                data[offset + 31], data[offset + 30], data[offset + 33], data[offset + 32],
                data[offset + 37], data[offset + 36], data[offset + 35], data[offset + 34],
                data[offset + 153], data[offset + 152], data[offset + 151], data[offset + 150]
            };

            return new Aes16(key);
        }

        /// <summary>
        /// The parameter offset hides the field and is already an absolute index into data. Bytes
        /// are pair-swapped before and after decryption, mirroring SetPassword.
        /// </summary>
        private string GetPassword(int offset)
        {
            return Strings.FromNullTerminated(Bytes.SwapPairs(CreateAes().Decrypt(Bytes.SwapPairs(Bytes.Extract(data, offset, 16)))));
        }

        private void SetPassword(string password, int offset)
        {
            // The password is stored as null-terminated text in a block of the 16-byte slot size.
            byte[] raw = new byte[16];
            Strings.ToNullTerminated(password, raw);

            raw = Bytes.SwapPairs(CreateAes().Encrypt(Bytes.SwapPairs(raw)));

            Buffer.BlockCopy(raw, 0, data, offset, raw.Length);
        }
        #endregion
    }
}
