namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Record with type "t" carrying a UTF-8 text payload.
    /// </summary>
    public class NdefSpMimeTypeRecord : NdefRecord
    {
        public string NfcMimeType
        {
            get
            {
                // A null payload reads as an empty string rather than throwing.
                return Payload == null ? string.Empty : Encoding.UTF8.GetString(Payload, 0, Payload.Length);
            }
            set
            {
                // A null value throws from GetBytes; an empty string gives an empty payload.
                Payload = Encoding.UTF8.GetBytes(value);
            }
        }

        public NdefSpMimeTypeRecord() :
            base(TypeNameFormatType.NfcRtd, new byte[] { (byte)'t' })
        {
            // Empty payload, so a new record reads as an empty string.
            _payload = new byte[0];
        }

        public NdefSpMimeTypeRecord(NdefRecord other)
            : base(other)
        {
        }

        public static bool IsRecordType(NdefRecord record)
        {
            if (record.Type == null)
                return false;

            if (record.TypeNameFormat != TypeNameFormatType.NfcRtd)
                return false;

            return record.Type.SequenceEqual(new byte[] { (byte)'t' });
        }
    }
}
