namespace Selvinex.Foreign.PdfFileWriter
{
    public class FontFileHeader
    {
        public uint FileVersion;
        public ushort NumTables;
        /// <summary>
        /// Smallest power of two above NumTables, times 8; 9 tables give 16 * 8 = 128.
        /// </summary>
        public ushort SearchRange
        {
            get
            {
                int result = 1;
                while (result <= NumTables)
                    result <<= 1;
                return (ushort)(result << 3);
            }
        }
        /// <summary>
        /// Log2 of the largest power of two not above NumTables; 9 tables give 3.
        /// </summary>
        public ushort EntrySelector
        {
            get
            {
                int result = 1;
                while ((1 << result) <= NumTables)
                    ++result;
                return (ushort)(result - 1);
            }
        }
        public ushort RangeShift { get { return (ushort)((16 * NumTables) - SearchRange); } }
    }
}
