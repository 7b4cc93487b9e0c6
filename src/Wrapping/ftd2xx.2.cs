using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    // Follows the doc:
    // http://www.ftdichip.com/Support/Documents/ProgramGuides/D2XX_Programmer's_Guide(FT_000071).pdf
    public static class Ftd2xx
    {
        /// <summary>
        /// Every entry point below binds to this one native library by name, so it must be loadable
        /// from the process search path at run time; a missing file surfaces as
        /// DllNotFoundException on the first call, not at startup.
        /// </summary>
        public const string DLL_NAME = "ftd2xx.dll";

        /// <summary>
        /// Call this before FT_GetDeviceInfoList so the driver builds the list that the index
        /// passed to FT_Open refers to.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "FT_CreateDeviceInfoList")]
        public static extern Ftd2xxReturnCode FT_CreateDeviceInfoList(out UInt32 count);

        [DllImport(DLL_NAME, EntryPoint = "FT_GetDeviceInfoList")]
        public static extern Ftd2xxReturnCode FT_GetDeviceInfoList(out Ftd2xxDeviceList list, out UInt32 count);

        [DllImport(DLL_NAME, EntryPoint = "FT_Open")]
        public static extern Ftd2xxReturnCode FT_Open(
            UInt32 index, out IntPtr handle);

        [DllImport(DLL_NAME, EntryPoint = "FT_Close")]
        public static extern Ftd2xxReturnCode FT_Close(
            IntPtr handle);

        [DllImport(DLL_NAME, EntryPoint = "FT_SetBaudRate")]
        public static extern Ftd2xxReturnCode FT_SetBaudRate(
            IntPtr handle, UInt32 baud);

        [DllImport(DLL_NAME, EntryPoint = "FT_SetDataCharacteristics")]
        public static extern Ftd2xxReturnCode FT_SetDataCharacteristics(
            IntPtr handle, byte bits, byte stop, byte parity);

        [DllImport(DLL_NAME, EntryPoint = "FT_SetTimeouts")]
        public static extern Ftd2xxReturnCode FT_SetTimeouts(
            IntPtr handle, UInt32 read, UInt32 write);

        [DllImport(DLL_NAME, EntryPoint = "FT_Purge")]
        public static extern Ftd2xxReturnCode FT_Purge(
            IntPtr handle, UInt32 buffers);

        /// <summary>
        /// The serial and description buffers are written by the driver, so the caller must
        /// allocate them large enough before the call; the last argument is passed through unused.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "FT_GetDeviceInfo")]
        public static extern Ftd2xxReturnCode FT_GetDeviceInfo(
            IntPtr handle,
            out Ftd2xxChipType chip,
            out UInt32 id,
            byte[] serial,
            byte[] description,
            IntPtr dummy);

        [DllImport(DLL_NAME, EntryPoint = "FT_GetQueueStatus")]
        public static extern Ftd2xxReturnCode FT_GetQueueStatus(
            IntPtr handle, out UInt32 count);

        [DllImport(DLL_NAME, EntryPoint = "FT_GetDriverVersion")]
        public static extern Ftd2xxReturnCode FT_GetDriverVersion(
            IntPtr handle, out UInt32 version);

        [DllImport(DLL_NAME, EntryPoint = "FT_GetLibraryVersion")]
        public static extern Ftd2xxReturnCode FT_GetLibraryVersion(
            out UInt32 version);

        [DllImport(DLL_NAME, EntryPoint = "FT_GetComPortNumber")]
        public static extern Ftd2xxReturnCode FT_GetComPortNumber(
            IntPtr handle, out Int32 com);

        /// <summary>
        /// The length is signed here while FT_Read takes an unsigned one, so a negative length
        /// reaches the driver unchanged.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "FT_Write")]
        public static extern Ftd2xxReturnCode FT_Write(
            IntPtr handle, byte[] data, Int32 length, out UInt32 count);

        [DllImport(DLL_NAME, EntryPoint = "FT_Read")]
        public static extern Ftd2xxReturnCode FT_Read(
            IntPtr handle, byte[] data, UInt32 length, out UInt32 count);

        /// <summary>
        /// The struct is passed by ref so the driver reads the caller's fields; FT_EE_Read uses the
        /// same layout to fill them.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "FT_EE_Program")]
        public static extern Ftd2xxReturnCode FT_EE_Program(
            IntPtr handle, ref Ftd2xxEepromData data);

        [DllImport(DLL_NAME, EntryPoint = "FT_EE_Read")]
        public static extern Ftd2xxReturnCode FT_EE_Read(
            IntPtr handle, ref Ftd2xxEepromData data);

        /// <summary> Check and convert the result of a D2xx call. </summary>
        public static void Assert(Ftd2xxReturnCode code)
        {
            // Any code other than OK throws, including ones that only report a condition, so
            // callers cannot continue past a non-OK result.
            if (code != Ftd2xxReturnCode.OK) {
                throw new ErrorInfo(Localizer.GetString(code));
            }
        }
    } // class Ftd2xx
} // namespace Selvinex.Wrapping
