/*
 * Binds the HMS simplyCAN calls that IxxatSimplyCan uses: open and close the adapter on a COM
 * port, initialize, start and stop the CAN controller, read its status and send or receive one
 * frame. The C bool results are one byte; Assert turns false into an error with the adapter's
 * last error code.
 */
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Simplycan
    {
        public const string DLL_NAME = "simplyCAN.dll";

        /// <summary>
        /// name is the serial port name ("COM3") as ASCII bytes ending in a NUL.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_open(byte[] name);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_close();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_initialize_can(ushort bitrate);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_start_can();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_stop_can();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_can_status(ref SimplycanCanStatus status);

        /// <summary>
        /// Greater than 0: a message was read; 0: none waiting; below 0: an error.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sbyte simply_receive(ref SimplycanCanMessage message);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool simply_send(ref SimplycanCanMessage message);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern SimplycanResultCode simply_get_last_error();

        public static void Assert(bool success)
        {
            if (!success)
                throw new ErrorInfo(Localizer.GetString(simply_get_last_error()));
        }
    }
}
