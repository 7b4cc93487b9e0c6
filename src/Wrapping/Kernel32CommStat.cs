/*
 * Mirrors COMSTAT: Flags packs its status bits, and InQueue and OutQueue count queued bytes.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Kernel32CommStat
    {
        public uint Flags;
        public uint InQueue;
        public uint OutQueue;
    }
}
