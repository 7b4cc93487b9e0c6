using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// FT_PROGRAM_DATA up to the FT232R block, the last one that Version 2 has the driver read or
    /// write. The four strings are caller-allocated buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Ftd2xxEepromData
    {
        public uint Signature1;
        public uint Signature2;
        public uint Version;
        public ushort VendorID;
        public ushort ProductID;
        public IntPtr Manufacturer;
        public IntPtr ManufacturerID;
        public IntPtr Description;
        public IntPtr SerialNumber;
        public ushort MaxPower;
        public ushort PnP;
        public ushort SelfPowered;
        public ushort RemoteWakeup;
        // Rev4 (FT232B)
        public byte Rev4;
        public byte IsoIn;
        public byte IsoOut;
        public byte PullDownEnable;
        public byte SerNumEnable;
        public byte USBVersionEnable;
        public ushort USBVersion;
        // FT2232
        public byte Rev5;
        public byte IsoInA;
        public byte IsoInB;
        public byte IsoOutA;
        public byte IsoOutB;
        public byte PullDownEnable5;
        public byte SerNumEnable5;
        public byte USBVersionEnable5;
        public ushort USBVersion5;
        public byte AIsHighCurrent;
        public byte BIsHighCurrent;
        public byte IFAIsFifo;
        public byte IFAIsFifoTar;
        public byte IFAIsFastSer;
        public byte AIsVCP;
        public byte IFBIsFifo;
        public byte IFBIsFifoTar;
        public byte IFBIsFastSer;
        public byte BIsVCP;
        // FT232R
        public byte UseExtOsc;
        public byte HighDriveIOs;
        public byte EndpointSize;
        public byte PullDownEnableR;
        public byte SerNumEnableR;
        public byte InvertTXD;
        public byte InvertRXD;
        public byte InvertRTS;
        public byte InvertCTS;
        public byte InvertDTR;
        public byte InvertDSR;
        public byte InvertDCD;
        public byte InvertRI;
        public byte Cbus0;
        public byte Cbus1;
        public byte Cbus2;
        public byte Cbus3;
        public byte Cbus4;
        public byte RIsD2XX;
    }
}
