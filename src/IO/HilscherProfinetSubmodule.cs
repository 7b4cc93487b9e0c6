/*
 * Mirrors a native PROFINET submodule record with packed, declaration-order fields. It carries a
 * device handle of the same kind as the device record, and each data direction, input and output,
 * gets its own handle, data length and frame offset pair.
 */
using System.Runtime.InteropServices;

namespace Selvinex.IO
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct HilscherProfinetSubmodule
    {
        public uint StructVersion;
        public ushort SubmoduleHandle;
        public ushort DeviceHandle;
        public ushort InputIocrHandle;
        public ushort OutputIocrHandle;
        public uint ModuleIdentifier;
        public uint SubmoduleIdentifier;
        public uint Api;
        public ushort Slot;
        public ushort Subslot;
        public ushort Properties;
        public ushort DataLengthInput;
        public ushort DataLengthOutput;
        public ushort FrameOffsetInput;
        public ushort FrameOffsetOutput;
        public ushort IocsFrameOffsetInput;
        public ushort IocsFrameOffsetOutput;
    }
}
