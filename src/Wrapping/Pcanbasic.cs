using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// PCANBasic.dll is loaded on the first call, so a missing DLL surfaces then as a
    /// DllNotFoundException, not at startup.
    /// </summary>
    public static class Pcanbasic
    {
        public const string DLL_NAME = "PCANBasic.dll";

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_Initialize(PcanbasicCanDevice handle, PcanbasicBitrateCode bitrate,
            byte hardware, uint io, UInt16 interrupt);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_Uninitialize(PcanbasicCanDevice handle);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_Reset(PcanbasicCanDevice handle);

        /// <summary>
        /// length is the size of value in bytes, which is 4 for this uint.
        /// </summary>
        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_GetValue(PcanbasicCanDevice handle, PcanbasicParameterType parameter,
            out uint value, uint length);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_SetValue(PcanbasicCanDevice handle, PcanbasicParameterType parameter,
            ref uint value, uint length);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_FilterMessages(PcanbasicCanDevice handle, uint first, uint last,
            byte mode);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_GetStatus(PcanbasicCanDevice handle);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_Write(PcanbasicCanDevice handle, ref PcanbasicCanMessage message);

        [DllImport(DLL_NAME)]
        public static extern PcanbasicReturnCode CAN_Read(PcanbasicCanDevice handle, out PcanbasicCanMessage message,
            out PcanbasicCanTimestamp timestamp);

        /// <summary>
        /// Any result other than Ok becomes an ErrorInfo carrying the localized text for that code.
        /// </summary>
        public static void Assert(PcanbasicReturnCode code)
        {
            if (code != PcanbasicReturnCode.Ok)
                throw new ErrorInfo(Localizer.GetString(code));
        }
    }
}
