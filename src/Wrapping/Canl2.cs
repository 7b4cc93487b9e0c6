/*
 * Binds the Softing CAN Layer 2 calls that SoftingCan and SoftingCanScan use: open and close a
 * channel by name, set it up in FIFO mode, reinitialize, reset and poll the receive FIFO, read
 * one message and send data or remote frames, and list the channels. The settings, message and
 * channel records are classes, so they pass by reference and are read back after the call.
 */
using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Canl2
    {
        public const string DLL_NAME = "canL2.dll";

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode INIL2_initialize_channel(out uint handle, byte[] name);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode INIL2_close_channel(uint handle);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_initialize_fifo_mode(uint handle, [In] Canl2InitializationSettings settings);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_reinitialize(uint handle);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_reset_rcv_fifo(uint handle);

        /// <summary>
        /// Returns the number of messages waiting, or a negative code.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_read_rcv_fifo_level(uint handle);

        /// <summary>
        /// Returns what was read (DataIsAvailable, BusStatus, ...), or a negative code.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_read_ac(uint handle, [In, Out] Canl2CanMessage message);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_send_data(uint handle, uint identifier, int extended, int dlc, byte[] data);

        [DllImport(DLL_NAME)]
        public static extern Canl2ReturnCode CANL2_send_remote(uint handle, uint identifier, int extended, int dlc);

        /// <summary>
        /// With a null array only the count is returned; otherwise each pointer receives one
        /// Canl2ChannelInfo.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern int CANL2_get_all_CAN_channels_dot_net(ref uint size, IntPtr[] channels);

        /// <summary>
        /// Only negative codes are errors: positive values are FIFO levels and read results.
        /// </summary>
        public static void Assert(Canl2ReturnCode code)
        {
            if (code < 0)
                throw new ErrorInfo(Localizer.GetString(code));
        }
    }

    /// <summary>
    /// Bit timing, acceptance filters and output control of one channel (L2CONFIG).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class Canl2InitializationSettings
    {
        /// <summary>
        /// Clock of the CAN controller in MHz. Its time quantum is 2 * Prescaler / Clock, so
        /// SoftingCan's timings give each rate it lists.
        /// </summary>
        public double Clock = 16;
        public int Prescaler;
        public int Tseg1;
        public int Tseg2;
        public int Sjw;
        public int Sam;
        public int AccCodeStd;
        public int AccMaskStd;
        public int AccCodeExt;
        public int AccMaskExt;
        public int ControlRegister;
        public int EnableErrorFrame;
        public int EnableFifoTransmitAck;
        public int EventHandle;
    }

    /// <summary>
    /// One received message or bus event (PARAM_STRUCT, 52 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class Canl2CanMessage
    {
        public uint Identifier;
        public int DataLength;
        public int RxOverrun;
        public int FifoOverrun;
        public ulong Frame;
        public int AckOverrun;
        public int LostAcks;
        public int LostRemotes;
        public int BusState;
        public int ErrorState;
        public uint Can;
        public uint Time;
    }

    /// <summary>
    /// Description of one CAN channel (CHDSNAPSHOT).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public class Canl2ChannelInfo
    {
        public Canl2DeviceType DeviceType;
        public uint SerialNumber;
        public uint ChannelNumber;
        public uint Reserved;
        public int IsOpen;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Name;
    }
}
