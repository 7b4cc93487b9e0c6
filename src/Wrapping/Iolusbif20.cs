/*
 * Binds the calls of the TMG IO-Link USB master library (IOLUSBIF20.dll) that TmgIolink uses:
 * open a master by its port name and close it, read its mode, exchange process data,
 * read device events and run ISDU reads and writes, which the library answers in a request and a
 * response call. Results are Tmgiolusbif20ReturnCode values; Assert throws for any but Ok.
 */
using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Tmgiolusbif20
    {
        public const string DLL_NAME = "IOLUSBIF20.dll";

        /// <summary>
        /// Opens the master on the named port ("COM5"); 0 means failure.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern uint IOL_Create(string device);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_Destroy(uint handle);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_GetModeEx(uint handle, uint port, out Tmgiolusbif20ModeInfo info, [MarshalAs(UnmanagedType.Bool)] bool onlyStatus);

        /// <summary>
        /// length gives the buffer size and returns the number of bytes read; status returns
        /// Tmgiolusbif20StatusInfo bits.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_ReadInputs(uint handle, uint port, [Out] byte[] data, ref uint length, out Tmgiolusbif20StatusInfo status);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_WriteOutputs(uint handle, uint port, byte[] data, uint length);

        /// <summary>
        /// NoEvent when the queue is empty.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_ReadEvent(uint handle, out Tmgiolusbif20EventInfo info);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_ReadReq(uint handle, uint port, ref Tmgiolusbif20Parameter parameter);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_ReadRsp(uint handle, uint port, ref Tmgiolusbif20Parameter parameter);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_WriteReq(uint handle, uint port, ref Tmgiolusbif20Parameter parameter);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern Tmgiolusbif20ReturnCode IOL_WriteRsp(uint handle, uint port, ref Tmgiolusbif20Parameter parameter);

        /// <summary>
        /// Any code but Ok throws (a positive one is a failed command state too). An ISDU error that
        /// the device reported is named by its own code when it is a known one.
        /// </summary>
        public static void Assert(Tmgiolusbif20ReturnCode code, int isduError = 0)
        {
            if (code == Tmgiolusbif20ReturnCode.Ok) return;
            if (Enum.IsDefined(typeof(Tmgiolusbif20IsduError), isduError))
                throw new ErrorInfo(Localizer.GetString((Tmgiolusbif20IsduError)isduError));
            throw new ErrorInfo(Localizer.GetString(code));
        }
    }

    /// <summary>
    /// One ISDU request and its answer: the data, index, subindex and length, and the device's
    /// error and additional code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Tmgiolusbif20Parameter
    {
        public const int MAX_DATA = 256;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DATA)]
        public byte[] Data;
        public ushort Index;
        public byte Subindex;
        public uint Length;
        public byte ErrorCode;
        public byte AdditionalCode;

        /// <summary>
        /// The two codes as one Tmgiolusbif20IsduError value, e.g. 0x80 and 0x11 give 0x8011.
        /// </summary>
        public int IsduError => (ErrorCode << 8) | AdditionalCode;
    }
}
