using System;
using System.Text;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// Wrapper for vcinpl.dll
    /// </summary>
    public static class Vcinpl
    {
        /// <summary>
        /// The enumeration handle received here is needed by the next, reset and close calls and
        /// should be given back through vciEnumDeviceClose when listing is done.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciEnumDeviceOpen(out IntPtr handleEnumeration);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciEnumDeviceClose(IntPtr handleEnumeration);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciEnumDeviceReset(IntPtr handleEnumeration);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciEnumDeviceNext(IntPtr handleEnumeration, out VcinplDeviceInfo info);


        /// <summary>
        /// The id is passed by reference, so the native side receives a pointer to the 64-bit value
        /// rather than a copy.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciDeviceOpen(ref Int64 id, out IntPtr handleDevice);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciDeviceClose(IntPtr handleDevice);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciDeviceGetInfo(IntPtr handleDevice, out VcinplDeviceInfo info);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode vciDeviceGetCaps(IntPtr handleDevice, out VcinplDeviceHardware hardware);


        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlOpen(IntPtr handleDevice, UInt32 connection, out IntPtr handleController);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlClose(IntPtr handleController);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlGetStatus(IntPtr handleController, out VcinplControllerStatus status);

        /// <summary>
        /// btr0 and btr1 are passed unchanged as the two bit timing bytes; this wrapper does not
        /// check them.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlInitialize(IntPtr handleController, byte mode, byte btr0, byte btr1);

        /// <summary>
        /// The bool marshals by default as a four-byte Win32 BOOL, which sets what the native side
        /// sees for the extended flag.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlSetAccFilter(IntPtr handleController, bool extended, UInt32 code, UInt32 mask);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlAddFilterIds(IntPtr handleController, bool extended, UInt32 code, UInt32 mask);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlRemFilterIds(IntPtr handleController, bool extended, UInt32 code, UInt32 mask);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canControlStart(IntPtr handleController, bool start);



        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelOpen(IntPtr handleDevice, UInt32 connection, bool exclusive, out IntPtr handleChannel);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelClose(IntPtr handleChannel);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelGetStatus(IntPtr handleChannel, out VcinplChannelStatus status);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelInitialize(IntPtr handleChannel, UInt16 readQueue, UInt16 readEvent, UInt16 writeQueue, UInt16 writeEvent);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelActivate(IntPtr handleChannel, bool activate);

        /// <summary>
        /// The message goes by reference, so the struct layout of VcinplCanMessage has to match
        /// what the native library expects.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelSendMessage(IntPtr handleChannel, UInt32 timeout, ref VcinplCanMessage message);

        [DllImport(DLL_NAME)]
        public static extern VcinplReturnCode canChannelPeekMessage(IntPtr handleChannel, out VcinplCanMessage message);


        /// <summary>
        /// Wirf eine Exception bei erfolglosem Aufruf
        /// </summary>
        /// <param name="code">Rückgabewert des Aufrufs</param>
        public static void Assert(VcinplReturnCode code)
        {
            // Any return code other than Ok is treated as failure and thrown as an ErrorInfo
            // carrying the localized text for that code, so callers can wrap every native call in
            // Assert instead of checking codes by hand.
            if (VcinplReturnCode.Ok != code)
                throw new ErrorInfo(Localizer.GetString(code));
        }


        /// <summary>
        /// Name of the vcinpl.dll
        /// </summary>
        public const string DLL_NAME = "vcinpl.dll";
    }
}
