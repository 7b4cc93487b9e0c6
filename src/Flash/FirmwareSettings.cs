using System;

using Selvinex.Common;

namespace Selvinex.Flash
{
    /// <summary>
    /// View over a settings block that starts at offset within data. The array is held by
    /// reference, so every setter writes straight into the caller's buffer.
    /// </summary>
    public abstract class FirmwareSettings
    {
        protected byte[] data;
        protected int offset;

        public abstract string StructureType { get; }

        public abstract string ModuleName { get; set; }

        public abstract uint OrderNumber { get; set; }

        public abstract string PasswordFlash { get; set; }

        public abstract void CopyFrom(FirmwareSettings settings);

        public ushort MaxLogicVoltage
        {
            get
            {
                // BitConverter uses host byte order here and for every other numeric field.
                return BitConverter.ToUInt16(data, offset + 46);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 46, 2);
            }
        }

        public ushort MinLogicVoltage
        {
            get
            {
                return BitConverter.ToUInt16(data, offset + 48);
            }
            set
            {
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset + 48, 2);
            }
        }

        public string CustomerOption
        {
            get
            {
                return Strings.FromNullTerminated(data, offset + 130, 4);
            }
            set
            {
                Strings.ToNullTerminated(value, data, offset + 130, 4);
            }
        }

        protected FirmwareSettings(byte[] data, int offset)
        {
            this.data = data;
            this.offset = offset;
        }
    }
}
