using System;
using System.Linq;
using System.Text;
using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.Flash
{
    /// <summary>
    /// View of a PTA settings block inside a byte array: each property reads or writes fixed
    /// positions relative to offset. Multi-byte numbers go through BitConverter, so they are in
    /// host byte order, little-endian on usual Windows hardware.
    /// </summary>
    public class PtaSettings : FirmwareSettings
    {
        #region Import from FirmwareSettings

        public const string STRUCTURE_TYPE = "PTA";

        public override string StructureType { get { return STRUCTURE_TYPE; } }

        #region ModuleName

        /// <summary>
        /// Occupies bytes 26 to 33 of the block.
        /// </summary>
        public override string ModuleName
        {
            get { return Strings.FromNullTerminated(data, offset + 26, 8); }
            set { Strings.ToNullTerminated(value, data, offset + 26, 8); }
        }

        #endregion

        #region OrderNumber

        public override uint OrderNumber
        {
            get { return BitConverter.ToUInt32(data, offset + 34); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 34, 4); }
        }

        #endregion

        #region PasswordFlash

        /// <summary>
        /// Bytes 98 to 111; the other passwords use 14-byte fields at 50, 66, 114 and 134.
        /// </summary>
        public override string PasswordFlash
        {
            get { return Strings.FromNullTerminated(data, offset + 98, 14); }
            set { Strings.ToNullTerminated(value, data, offset + 98, 14); }
        }

        #endregion

        #endregion

        #region ModuleId

        public byte ModuleId
        {
            get { return data[offset + 6]; }
            set { data[offset + 6] = value; }
        }

        #endregion

        #region GroupNumber

        public byte GroupNumber
        {
            get { return data[offset + 7]; }
            set { data[offset + 7] = value; }
        }

        #endregion

        #region BaudRateSerial

        public UInt16 BaudRateSerial
        {
            get { return BitConverter.ToUInt16(data, offset + 8); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 8, 2); }
        }

        #endregion

        #region BaudRateCan

        public UInt16 BaudRateCan
        {
            get { return BitConverter.ToUInt16(data, offset + 10); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 10, 2); }
        }

        #endregion

        #region CommunicationMode

        /// <summary>
        /// Stored as two bytes through a ushort cast.
        /// </summary>
        public SmpCommModeType CommunicationMode
        {
            get { return (SmpCommModeType)BitConverter.ToUInt16(data, offset + 12); }
            set { Buffer.BlockCopy(BitConverter.GetBytes((ushort)value), 0, data, offset + 12, 2); }
        }

        #endregion

        #region DefaultJerk

        public float DefaultJerk
        {
            get { return BitConverter.ToSingle(data, offset + 14); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 14, 4); }
        }

        #endregion

        #region DefaultVelocity

        public float DefaultVelocity
        {
            get { return BitConverter.ToSingle(data, offset + 18); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 18, 4); }
        }

        #endregion

        #region DefaultAcceleration

        public float DefaultAcceleration
        {
            get { return BitConverter.ToSingle(data, offset + 22); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 22, 4); }
        }

        #endregion

        #region MaxMotorVoltage

        /// <summary>
        /// Bytes 42 to 45 hold the maximum, then the minimum voltage.
        /// </summary>
        public UInt16 MaxMotorVoltage
        {
            get { return BitConverter.ToUInt16(data, offset + 42); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 42, 2); }
        }

        #endregion

        #region MinMotorVoltage

        public UInt16 MinMotorVoltage
        {
            get { return BitConverter.ToUInt16(data, offset + 44); }
            set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 44, 2); }
        }

        #endregion

        #region PasswordDiagnostics

        public string PasswordDiagnostics
        {
            get { return Strings.FromNullTerminated(data, offset + 50, 14); }
            set { Strings.ToNullTerminated(value, data, offset + 50, 14); }
        }

        #endregion

        #region PasswordProfi

        public string PasswordProfi
        {
            get { return Strings.FromNullTerminated(data, offset + 66, 14); }
            set { Strings.ToNullTerminated(value, data, offset + 66, 14); }
        }

        #endregion

        #region PasswordAdvanced

        public string PasswordAdvanced
        {
            get { return Strings.FromNullTerminated(data, offset + 114, 14); }
            set { Strings.ToNullTerminated(value, data, offset + 114, 14); }
        }

        #endregion

        #region PasswordRoot

        public string PasswordRoot
        {
            get { return Strings.FromNullTerminated(data, offset + 134, 14); }
            set { Strings.ToNullTerminated(value, data, offset + 134, 14); }
        }

        #endregion


        public PtaSettings(byte[] data, int offset)
            : base(data, offset)
        { }


        public override void CopyFrom(FirmwareSettings settings)
        {
            var pta = settings as PtaSettings;
            // settings must be a PtaSettings; a null or any other type leaves pta null and throws
            // NullReferenceException here. Copies bytes 6 to 149, which cover every field from
            // ModuleId through PasswordRoot (ending at 147) and the gaps between them; bytes 0 to
            // 5 stay untouched. Both arrays need at least offset + 150 bytes.
            Buffer.BlockCopy(pta.data, pta.offset + 6, data, offset + 6, 144);
        }
    }
}
