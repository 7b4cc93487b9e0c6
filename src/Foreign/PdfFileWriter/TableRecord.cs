namespace Selvinex.Foreign.PdfFileWriter
{
    public class TableRecord
    {
        /// <summary>
        /// Only Tag is set; Checksum, Offset, Length and Data keep their defaults.
        /// </summary>
        public TableRecord(uint Tag)
        {
            this.Tag = Tag;
        }

        public uint Tag;
        public uint Checksum;
        public int Offset;
        public int Length;
        public byte[] Data;
    }
}
