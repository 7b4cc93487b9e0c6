using System.Linq;
using System.Text;

namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    public class NdefAndroidAppRecord : NdefRecord
    {
        #region Static

        private static readonly byte[] AndroidAppRecordType =
        {
            (byte)'a', (byte)'n', (byte)'d', (byte)'r', (byte)'o', (byte)'i', (byte)'d', (byte)'.', 
            (byte)'c', (byte)'o', (byte)'m', (byte)':', (byte)'p', (byte)'k', (byte)'g',
        };

        /// <summary>
        /// Matches only External RTD records whose type bytes equal the package record type
        /// exactly. A null Type returns false instead of throwing.
        /// </summary>
        public static bool IsRecordType(NdefRecord record)
        {
            if (record.Type == null)
                return false;

            return record.TypeNameFormat == TypeNameFormatType.ExternalRtd
                && record.Type.SequenceEqual(AndroidAppRecordType);
        }
        #endregion

        #region Constructors

        public NdefAndroidAppRecord()
            : base(TypeNameFormatType.ExternalRtd, AndroidAppRecordType)
        {
        }

        public NdefAndroidAppRecord(NdefRecord other)
            : base(other)
        {
            // Copying a record of any other kind throws NdefException.
            if (!IsRecordType(this))
                throw new NdefException(NdefExceptionMessage.ExInvalidCopy);
        }
        #endregion

        #region Properties

        public string PackageName
        {
            get
            {
                // A null or empty payload reads as an empty string, so setting null and reading
                // back gives an empty string, not null.
                if (Payload == null || Payload.Length == 0)
                    return string.Empty;
                
                return Encoding.UTF8.GetString(Payload, 0, Payload.Length);
            }
            set
            {
                if (value == null)
                {
                    Payload = null;
                    return;
                }

				Encoding encoding = Encoding.UTF8;
				int length = encoding.GetByteCount(value);
				Payload = new byte[length];
				encoding.GetBytes(value, 0, value.Length, Payload, 0);
            }
        }
        #endregion
    }
}
