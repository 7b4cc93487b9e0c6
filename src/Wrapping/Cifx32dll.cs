/*
 * Binds the Hilscher cifX driver calls that the Hilscher ports use: open the driver and read its
 * information, list a board's channels, open a channel, switch host, bus and configuration-lock
 * state, reset it, move process data and exchange mailbox packets. Every call returns a
 * Cifx32dllReturnCode, and Assert throws for any code but Ok.
 */
using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Cifx32dll
    {
        public const string DLL_NAME = "cifX32DLL.dll";

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xDriverOpen(out IntPtr driver);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xDriverClose(IntPtr driver);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xDriverGetInformation(IntPtr driver, int size, out Cifx32dllDriverInfo info);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xDriverEnumChannels(IntPtr driver, int board, int channel, int size, out Cifx32dllChannelInfo info);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern Cifx32dllReturnCode xChannelOpen(IntPtr driver, string board, int channel, out IntPtr handle);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelClose(IntPtr handle);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelHostState(IntPtr handle, int command, out int state, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelBusState(IntPtr handle, int command, out int state, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelConfigLock(IntPtr handle, int command, out int state, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelReset(IntPtr handle, int mode, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelIORead(IntPtr handle, int area, int offset, int length, [Out] byte[] data, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelIOWrite(IntPtr handle, int area, int offset, int length, byte[] data, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelPutPacket(IntPtr handle, ref Cifx32dllPacket packet, int timeout);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Cifx32dllReturnCode xChannelGetPacket(IntPtr handle, int size, out Cifx32dllPacket packet, int timeout);

        public static void Assert(Cifx32dllReturnCode code)
        {
            if (code != Cifx32dllReturnCode.Ok)
                throw new ErrorInfo(Localizer.GetString(code));
        }

        /// <summary>
        /// Runs the rest of an opening on an opened driver. If it throws, the channel (where
        /// channel gives one) and the driver are closed again before the error goes on.
        /// </summary>
        public static T CloseOnFailure<T>(IntPtr driver, Func<IntPtr> channel, Func<T> open)
        {
            try
            {
                return open();
            }
            catch
            {
                if (channel() != IntPtr.Zero)
                    xChannelClose(channel());
                xDriverClose(driver);
                throw;
            }
        }

        /// <summary>
        /// Closes a channel, then its driver; the driver is closed even if closing the channel
        /// throws.
        /// </summary>
        public static void Close(IntPtr channel, IntPtr driver)
        {
            try
            {
                Assert(xChannelClose(channel));
            }
            finally
            {
                Assert(xDriverClose(driver));
            }
        }
    }

    /// <summary>
    /// One mailbox packet: the ten-word header and room for the largest data part (1596 bytes in all).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Cifx32dllPacket
    {
        public const int MAX_DATA = 1556;

        public uint Destination;
        public uint Source;
        public uint DestinationId;
        public uint SourceId;
        public int DataLength;
        public uint Id;
        public int State;
        public int Command;
        public uint Extension;
        public uint Routing;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DATA)]
        public byte[] Data;

        public Cifx32dllPacket(int destination, int source, int id, int command, byte[] data)
        {
            Destination = (uint)destination;
            Source = (uint)source;
            DestinationId = SourceId = Extension = Routing = 0;
            Id = (uint)id;
            State = 0;
            Command = command;
            DataLength = data == null ? 0 : data.Length;
            Data = new byte[MAX_DATA];
            if (data != null) Buffer.BlockCopy(data, 0, Data, 0, data.Length);
        }
    }
}
