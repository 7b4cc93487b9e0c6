/*
 * Binds the ESD ntcan.dll calls that EsdCan uses: open a net with its queue sizes and timeouts,
 * set the baud rate, enable identifiers, control the driver (flush, message count), write and take
 * frames, and close. Every call returns an NtcanReturnCode, and Assert throws for any code but Ok.
 */
using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Ntcan
    {
        public const string DLL_NAME = "ntcan.dll";

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canOpen(int net, uint flags, int txQueue, int rxQueue, int txTimeout, int rxTimeout, out IntPtr handle);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canClose(IntPtr handle);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canSetBaudrate(IntPtr handle, NtcanBaudrateCode baud);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canIdAdd(IntPtr handle, uint id);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canIoctl(IntPtr handle, NtcanIoctlCode command, byte[] argument);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canIoctl(IntPtr handle, NtcanIoctlCode command, out int argument);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canWrite(IntPtr handle, [In] NtcanCanMessage[] messages, ref int count, IntPtr overlapped);

        [DllImport(DLL_NAME)]
        public static extern NtcanReturnCode canTake(IntPtr handle, [Out] NtcanCanMessage[] messages, ref int count);

        public static void Assert(NtcanReturnCode code)
        {
            if (code != NtcanReturnCode.Ok)
                throw new ErrorInfo(Localizer.GetString(code));
        }
    }
}
