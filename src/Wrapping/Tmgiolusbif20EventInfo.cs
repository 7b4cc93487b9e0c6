/*
 * Event record of three ushorts and five bytes, 11 bytes padded to 12 by the 2-byte alignment.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Tmgiolusbif20EventInfo
    {
        public ushort Number;
        public ushort Port;
        public ushort EventCode;
        public byte Instance, Mode, Type;
        public byte ProcessDataValid;
        public byte LocalGenerated;
    }
}
