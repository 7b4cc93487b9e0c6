using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// lmdfu.dll is likewise resolved on the first call. Plain bool parameters marshal as 4-byte
    /// Win32 BOOL values.
    /// </summary>
    public static class Lmdfu
    {
        public const string DLL_NAME = "lmdfu.dll";

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUInit();

        /// <summary>
        /// index picks which attached device to open; the returned handle is what LMDFUDeviceClose
        /// takes.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUDeviceOpen(int index, out LmdfuDeviceInfo info, out IntPtr handle);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUDeviceClose(IntPtr handle, bool reset);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUModeSwitch(IntPtr handle);

        /// <summary>
        /// length is passed by reference, so it goes in and may come back changed.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUDeviceASCIIStringGet(IntPtr handle, byte index, byte[] buffer,
            ref UInt16 length);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUStatusGet(IntPtr handle, out LmdfuDfuStatus status);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUParamsGet(IntPtr handle, out LmdfuFlashMemory memory);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUUpload(IntPtr handle, byte[] buffer, uint address, uint length,
            bool raw, IntPtr notify);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUIsValidImage(IntPtr handle, byte[] buffer, uint length, out bool stellaris);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUBlankCheck(IntPtr handle, uint address, uint length);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUErase(IntPtr handle, uint address, uint length, bool verify,
            IntPtr notify);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUDownloadBin(IntPtr handle, byte[] buffer, uint length,
            uint address, bool verify, IntPtr notify);

        [DllImport(DLL_NAME)]
        public static extern LmdfuReturnCode LMDFUDownload(IntPtr handle, byte[] buffer, uint length, bool verify,
            bool ignore, IntPtr notify);

        /// <summary>
        /// Every code except OK throws ErrorInfo, so callers see a single exception type for all
        /// library failures.
        /// </summary>
        public static void Assert(LmdfuReturnCode code)
        {
            if (code != LmdfuReturnCode.OK)
                throw new ErrorInfo(Localizer.GetString(code), new string[0]);
        }
    }
}
