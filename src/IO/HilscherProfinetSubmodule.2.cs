using System.Runtime.InteropServices;

namespace Selvinex.IO
{
    /// <summary>
    /// Pack = 1 native layout, so the field order and widths are binary-fixed. The FrameOffset
    /// fields locate each submodule's data inside the cyclic frame, and their lengths come from
    /// DataLengthInput and DataLengthOutput.
    /// </summary>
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
