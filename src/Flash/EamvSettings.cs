using System;
using System.Collections.Generic;
using System.Text;
using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.Flash
{
    /// <summary>
    /// Each property reads and writes the byte image in place at offset plus a fixed position.
    /// Nothing is cached, so a setter changes data immediately.
    /// </summary>
    public class EamvSettings : FirmwareSettings
    {
        public const string STRUCTURE_TYPE = "EAMV";

        public override string StructureType { get { return STRUCTURE_TYPE; } }

        public override string ModuleName
        {
            // An 8-byte field at 0x1A to 0x21, ending where OrderNumber starts at 0x22.
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x1A, 8); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x1A, 8); }
        }

        public override uint OrderNumber
        {
            // BitConverter uses the machine byte order, which is little-endian on Windows x86 and
            // x64.
            get { return BitConverter.ToUInt32(this.data, this.offset + 0x22); }
            set { BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 0x22); }
        }

        public override string PasswordFlash
        {
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x62, 14); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x62, 14); }
        }

        public byte ModuleId
        {
            get { return this.data[this.offset + 0x06]; }
            set { this.data[this.offset + 0x06] = value; }
        }

        public byte GroupNumber
        {
            get { return this.data[this.offset + 0x07]; }
            set { this.data[this.offset + 0x07] = value; }
        }

        public ushort BaudRateSerial
        {
            get { return BitConverter.ToUInt16(this.data, this.offset + 0x08); }
            set { BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 0x08); }
        }

        public ushort BaudRateCan
        {
            get { return BitConverter.ToUInt16(this.data, this.offset + 0x0A); }
            set { BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 0x0A); }
        }

        public SmpCommModeType CommunicationMode
        {
            // The stored ushort is cast without any range check, so an undefined value comes back
            // as-is.
            get { return (SmpCommModeType)BitConverter.ToUInt16(this.data, this.offset + 0x0C); }
            set { BitConverter.GetBytes((ushort)value).CopyTo(this.data, this.offset + 0x0C); }
        }

        public string PasswordDiagnostics
        {
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x32, 14); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x32, 14); }
        }

        public string PasswordProfi
        {
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x42, 14); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x42, 14); }
        }

        public string PasswordAdvanced
        {
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x72, 14); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x72, 14); }
        }

        public string PasswordRoot
        {
            get { return Strings.FromNullTerminated(this.data, this.offset + 0x86, 14); }
            set { Strings.ToNullTerminated(value, this.data, this.offset + 0x86, 14); }
        }

        public EamvSettings(byte[] data, int offset)
            : base(data, offset)
        {
        }

        /// <summary>
        /// settings must be an EamvSettings, or the cast yields null and the copy throws. The 0x90
        /// bytes from +0x06 reach +0x95, covering ModuleId through PasswordRoot, which ends at 0x86
        /// + 14 = 0x94. Bytes 0x00 to 0x05 are never copied.
        /// </summary>
        public override void CopyFrom(FirmwareSettings settings)
        {
            Buffer.BlockCopy((settings as EamvSettings).data, (settings as EamvSettings).offset + 6, this.data, this.offset + 6, 0x90);
        }
    }
}
