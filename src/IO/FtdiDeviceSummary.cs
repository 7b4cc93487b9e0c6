namespace Selvinex.IO
{
    /// <summary>
    /// One entry from an FTDI device enumeration; Index is a byte, so it holds at most 256 devices.
    /// </summary>
    public struct FtdiDeviceSummary
    {
        public byte Index;
        public ushort Vid;
        public ushort Pid;
        public string Chip;
        public string Serial;
        public string Description;
    }
}
