using System;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    /// <summary>
    /// Thin Platform Invoke layer over the native master library. Each call returns a status code
    /// and fills a caller-supplied error message buffer.
    /// </summary>
    public static class Iqcomm
    {
        public const String DLL_NAME = "iqcomm.dll";

        /// <summary>
        /// The error message buffer must be allocated by the caller and large enough for the native
        /// text, or the library may write past it.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_Connect(Byte firstPort, Byte lastPort, Byte[] errorMessage);
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_Disconnect(UInt16 portNumber, Byte[] errorMessage);
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_SetOperatingMode(UInt16 portNumber, IqcommMasterOperatingMode targetMode, IqcommMasterOperatingState targetState, out IqcommMasterOperatingState resultState, Byte[] errorMessage);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_GetStatus(UInt16 portNumber, out IqcommMasterStatus masterStatus, Byte[] inputBuffer, UInt16 bufferSize, Byte[] errorMessage);
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_ReadEvent(UInt16 portNumber, out IqcommEventQualifier eventQualifier, out UInt16 eventCode, Byte[] errorMessage);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_SetPDValue(UInt16 portNumber, Byte[] outputData, UInt16 dataSize, Byte[] errorMessage);
        /// <summary>
        /// Boolean is marshalled as a 4-byte Win32 BOOL by default, which the native signature must
        /// match.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_SetPDValidity(UInt16 portNumber, Boolean dataValid, Byte[] errorMessage);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_ReadOD(UInt16 portNumber, UInt16 isduIndex, Byte isduSubindex, Byte[] responseData, UInt16 maxSize, out UInt16 isduError, Byte[] errorMessage);
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 mst_WriteOD(UInt16 portNumber, UInt16 isduIndex, Byte isduSubindex, Byte[] requestData, UInt16 dataSize, out UInt16 isduError, Byte[] errorMessage);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 dm_Start(UInt16 portNumber, IqcommSpeedMode speedMode, Byte[] errorMessage);
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 dm_Stop(UInt16 portNumber, Byte[] errorMessage);
        /// <summary>
        /// sendSize is a Byte, so one send is limited to 255 bytes.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 dm_SendRecv(UInt16 portNumber, Byte[] sendData, Byte sendSize, Byte[] receiveData, UInt16 receiveSize, Byte[] errorMessage);

        /// <summary>
        /// Throws for any negative result and returns silently for zero or positive ones.
        /// </summary>
        public static void Assert(Int16 result, Byte[] errorMessage, UInt16 isduError = 0)
        {
            // Result -5 carries a device-side ISDU error; a known code is reported through its
            // localized text instead of the library message.
            if ((result == -5) && Enum.IsDefined(typeof(IqcommIsduError), (IqcommIsduError)isduError))
                throw new ErrorInfo(Localizer.GetString((IqcommIsduError)isduError));
            // Any other negative result, including -5 with an unknown ISDU code, falls back to the
            // library's message text.
            if (result < 0)
                throw new ErrorInfo(Strings.FromNullTerminated(errorMessage));
        }
    }
}
