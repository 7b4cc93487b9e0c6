namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    public class NdefSmartUriRecord : NdefSpRecord
    {
        #region Constructors

        public NdefSmartUriRecord()
        {
        }

        public NdefSmartUriRecord(NdefRecord other) : base(other)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Without smart poster data, Type and Payload come from RecordUri, so the record presents
        /// itself as that URI record alone; otherwise the base values apply.
        /// </summary>
        public override byte[] Type
        {
            get
            {
                if (!HasSpData())
                {
                    return RecordUri.Type;
                }

                return base.Type;
            }
        }

        public override byte[] Payload
        {
            get
            {
                if (!HasSpData())
                {
                    return RecordUri.Payload;
                }

                return base.Payload;
            }
        }
        #endregion
    }
}
