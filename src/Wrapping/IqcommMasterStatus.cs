namespace Selvinex.Wrapping
{
    /// <summary>
    /// One status byte from mst_GetStatus; each property reads one bit field of it.
    /// </summary>
    public struct IqcommMasterStatus
    {
        public byte Data;

        public IqcommMasterOperatingState OperatingState
        {
            // Bits 0-2 hold the operating state, bits 3-7 the individual flags below.
            get { return (IqcommMasterOperatingState)(Data & 0x07); }
        }

        public bool ProcessDataOutputInvalid
        {
            get { return !((Data & 0x08) == 0x00); }
        }

        public bool ProcessDataInputInvalid
        {
            get { return !((Data & 0x10) == 0x00); }
        }

        public bool EventAvailable
        {
            get { return !((Data & 0x20) == 0x00); }
        }

        public bool RequestProcessing
        {
            get { return !((Data & 0x40) == 0x00); }
        }

        public bool ProcessDataOutputSet
        {
            get { return !((Data & 0x80) == 0x00); }
        }
    }
}
