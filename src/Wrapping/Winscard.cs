using System;
using System.Text;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// Thin P/Invoke layer over winscard.dll; every call returns the raw WinscardReturnCode, which
    /// callers pass to Assert.
    /// </summary>
    public static class Winscard
    {
        public const String DLL_NAME = "winscard.dll";

        //
        // context RM connection
        //

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardEstablishContext(
            WinscardContextScope scope, IntPtr reserved1,
            IntPtr reserved2, out IntPtr context);

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardReleaseContext(
            IntPtr handle);

        //
        // reader management
        //

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardListReaders(
            IntPtr context, Byte[] groups, Byte[] readers, ref UInt32 length);

        //
        // card connection
        //

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardConnect(
            IntPtr context, String reader, WinscardShareMode mode,
            WinscardProtocol protocols, out IntPtr card, out WinscardProtocol protocol);

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardDisconnect(
            IntPtr card, WinscardDispositionAction action);

        /// <summary>
        /// Both length arguments are in/out: each passes its buffer's capacity and returns the size
        /// actually used.
        /// </summary>
        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardStatus(
            IntPtr card, Byte[] readers, ref UInt32 rlength,
            out WinscardState state, out WinscardProtocol protocol,
            Byte[] attributes, ref UInt32 alength);

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardGetAttrib(
            IntPtr card, WinscardAttribute attribute,
            Byte[] buffer, ref UInt32 length);

        /// <summary>
        /// olength is the number of bytes to send from output; ilength is in/out, giving the
        /// capacity of input on entry and the count received on return.
        /// </summary>
        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardTransmit(
            IntPtr card, ref WinscardIoRequest header,
            Byte[] output, UInt32 olength, IntPtr pci,
            Byte[] input, ref UInt32 ilength);

        [DllImport(Winscard.DLL_NAME, SetLastError = true)]
        public static extern WinscardReturnCode SCardControl(
            IntPtr card, UInt32 code, Byte[] output, UInt32 olength,
            Byte[] input, UInt32 ilength, out UInt32 size);

        /// <summary>
        /// Turns any result other than Ok into an ErrorInfo carrying the localized message for
        /// that code; Ok returns silently.
        /// </summary>
        public static void Assert(WinscardReturnCode code)
        {
            if (code != WinscardReturnCode.Ok)
                throw new ErrorInfo(Localizer.GetString(code));
        }
    }

    /// <summary>
    /// Sequential layout keeps the field order the native SCARD_IO_REQUEST header expects, so the
    /// struct can be passed by ref to SCardTransmit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential,
        CharSet = CharSet.Ansi, Pack = 1)]
    public struct WinscardIoRequest
    {
        public WinscardProtocol Protocol;
        public UInt32 PciLength;

        public WinscardIoRequest(WinscardProtocol protocol)
        {
            this.Protocol = protocol;
            // 8 is the byte size of this struct as laid out here: a 4-byte protocol plus the
            // 4-byte length, with Pack = 1 adding no padding.
            this.PciLength = 8;
        }
    }
}
