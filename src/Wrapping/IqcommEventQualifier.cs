namespace Selvinex.Wrapping
{
    /// <summary>
    /// One qualifier byte from mst_ReadEvent, split into bit fields.
    /// </summary>
    public struct IqcommEventQualifier
    {
        public byte Data;

        public IqcommEventInstance Instance
        {
            // Instance is bits 0-2, source bit 3, type bits 4-5, mode bits 6-7.
            get { return (IqcommEventInstance)(Data & 0x07); }
        }

        public IqcommEventSource Source
        {
            get { return (IqcommEventSource)((Data & 0x08) >> 3); }
        }

        public IqcommEventType Type
        {
            get { return (IqcommEventType)((Data & 0x30) >> 4); }
        }

        public IqcommEventMode Mode
        {
            get { return (IqcommEventMode)((Data & 0xC0) >> 6); }
        }
    }
}
