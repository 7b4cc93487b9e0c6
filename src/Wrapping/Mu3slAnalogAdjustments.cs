/*
 * Five raw byte settings marshaled as five consecutive bytes; Mu3slRelativeAdjustments holds
 * doubles instead and has no PhaseRange.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Mu3slAnalogAdjustments
    {
        public byte CosineGain;
        public byte SineOffset;
        public byte CosineOffset;
        public byte Phase;
        public byte PhaseRange;
    }
}
