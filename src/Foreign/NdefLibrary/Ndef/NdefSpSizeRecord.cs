namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    using System.Linq;
    using System;

    /// <summary>
    /// Record with type "s" carrying a 32-bit size.
    /// </summary>
    public class NdefSpSizeRecord : NdefRecord
    {
        public uint NfcSize
        {
            get
            {
                // A payload of any length other than four bytes reads as zero.
                if (Payload == null || Payload.Length != 4)
                    return 0;

                // Big-endian: payload 00 00 01 00 gives 256.
                return (uint)Payload[0] << 24 | (uint)Payload[1] << 16 | (uint)Payload[2] << 8 | (uint)Payload[3];
            }
            set
            {
                // Writes the most significant byte first, matching the getter.
                byte[] @new = { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)(value) };
                Payload = @new;
            }
        }

        public NdefSpSizeRecord() :
            base(TypeNameFormatType.NfcRtd, new byte[] { (byte)'s' })
        {
            // Four zero bytes, so a new record reads a size of zero.
            _payload = new byte[4];
        }

        public NdefSpSizeRecord(NdefRecord other)
            : base(other)
        {
        }

        public static bool IsRecordType(NdefRecord record)
        {
            if (record.Type == null)
                return false;

            if (record.TypeNameFormat != TypeNameFormatType.NfcRtd)
                return false;

            return record.Type.SequenceEqual(new byte[] { (byte)'s' });
        }
    }
}
