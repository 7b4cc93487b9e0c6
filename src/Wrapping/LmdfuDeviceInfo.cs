/*
 * USB DFU device description filled by native code, so its layout must match field for field.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    [StructLayout(LayoutKind.Sequential)]
    public struct LmdfuDeviceInfo
    {
        public ushort VendorIdentifier, ProductIdentifier, DeviceIndex, DetachTimeout, TransferSize;
        public byte DfuAttributes;
        public byte ManufacturerStringIndex, ProductStringIndex, SerialStringIndex, DfuInterfaceStringIndex;
        /// <summary>
        /// The header declares these as one-byte bools.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool SupportStellarisExtensions, DfuMode;
        public uint PartNumber;
        public byte RevisionMajor, RevisionMinor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Reserved;
    }
}
