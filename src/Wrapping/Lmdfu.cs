/*
 * Binds lmdfu.dll for flash access over a device handle. The sequence is to initialise the
 * library, open a device by index to get a handle and an LmdfuDeviceInfo, switch mode and read
 * status, flash parameters or strings, then upload, blank-check, erase or download images. The
 * handle from LMDFUDeviceOpen is passed to every later call and finally to LMDFUDeviceClose. Every
 * call returns an LmdfuReturnCode, and Assert throws on anything other than zero.
 */
namespace Selvinex.Wrapping {
	using System;
	using System.Runtime.InteropServices;

	public static class Lmdfu {
		public const string DLL_NAME = "lmdfu.dll";

		[DllImport(DLL_NAME, EntryPoint = "LMDFUInit", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUInit();

		[DllImport(DLL_NAME, EntryPoint = "LMDFUDeviceOpen", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUDeviceOpen(int index, out LmdfuDeviceInfo info, out IntPtr handle);

		/// <summary>
		/// bool parameters in this class have no MarshalAs, so default interop marshals them as a
		/// four-byte Win32 BOOL.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "LMDFUDeviceClose", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUDeviceClose(IntPtr handle, bool reset);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUModeSwitch", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUModeSwitch(IntPtr handle);

		/// <summary>
		/// length is passed by ref with In and Out, so the driver reads the buffer capacity from it
		/// and can write a new value back.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "LMDFUDeviceASCIIStringGet", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUDeviceASCIIStringGet(IntPtr handle, byte index, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] buffer, [In, Out] ref ushort length);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUStatusGet", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUStatusGet(IntPtr handle, out LmdfuDfuStatus status);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUParamsGet", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUParamsGet(IntPtr handle, out LmdfuFlashMemory memory);

		/// <summary>
		/// SizeParamIndex = 3 counts handle as 0, so it points at length, and the marshaler takes
		/// the array's element count from that argument. notify is a raw IntPtr that the caller
		/// supplies.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "LMDFUUpload", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUUpload(IntPtr handle, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] buffer, uint address, uint length, bool raw, IntPtr notify);

		/// <summary>
		/// SizeParamIndex = 2 selects length in the same way. stellaris is an out flag that the
		/// driver sets alongside the return code.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "LMDFUIsValidImage", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUIsValidImage(IntPtr handle, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] buffer, uint length, out bool stellaris);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUBlankCheck", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUBlankCheck(IntPtr handle, uint address, uint length);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUErase", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUErase(IntPtr handle, uint address, uint length, bool verify, IntPtr notify);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUDownloadBin", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUDownloadBin(IntPtr handle, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, uint length, uint address, bool verify, IntPtr notify);

		[DllImport(DLL_NAME, EntryPoint = "LMDFUDownload", CallingConvention = CallingConvention.StdCall)]
		public static extern LmdfuReturnCode LMDFUDownload(IntPtr handle, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, uint length, bool verify, bool ignore, IntPtr notify);


		// Convert error code to exception
		public static void Assert(LmdfuReturnCode code) {
			if (code != 0) {
				throw new Common.ErrorInfo(Common.Localizer.GetString(code));
			}
		}
	}
}
