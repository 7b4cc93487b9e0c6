namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    using System.Linq;
    using System;

    /// <summary>
    /// Record with type "act" whose payload is a single action byte.
    /// </summary>
    public class NdefSpActRecord : NdefRecord
    {
        public enum NfcActionType
        {
            DoAction = 0x00,
            SaveForLater = 0x01,
            OpenForEditing = 0x02,
            Rfu = 0x03
        }

        public NfcActionType NfcAction
        {
            get
            {
                // Any payload that is missing, not exactly one byte, or holds a value outside the
                // enum reads back as DoAction, so a malformed record never throws here.
                if (Payload == null || Payload.Length != 1 || !Enum.IsDefined(typeof(NfcActionType), (int)Payload[0]))
                    return NfcActionType.DoAction;

                return (NfcActionType)Payload[0];
            }
            set
            {
                // Always replaces the payload with exactly one byte, so the getter's length check
                // holds after a set.
                byte[] @new = { (byte)value };
                Payload = @new;
            }
        }

        public NdefSpActRecord() :
            base(TypeNameFormatType.NfcRtd, new byte[] { (byte)'a', (byte)'c', (byte)'t' })
        {
            // Starts with a one-byte zero payload, which reads as DoAction.
            _payload = new byte[1];
        }

        public NdefSpActRecord(NdefRecord other)
            : base(other)
        {
        }

        public static bool IsRecordType(NdefRecord record)
        {
            if (record.Type == null)
                return false;

            if (record.TypeNameFormat != TypeNameFormatType.NfcRtd)
                return false;

            return record.Type.SequenceEqual(new byte[] { (byte)'a', (byte)'c', (byte)'t' });
        }
    }
}
