/*
 * Binds the FTDI D2XX functions used to count and list USB-serial adapters, open one by index, set
 * baud rate, data format and timeouts, move bytes, query identity, queue and versions, and read or
 * program the adapter EEPROM. FT_Open yields the IntPtr handle that every per-device call takes,
 * and FT_Close is given that same handle. Every call returns an Ftd2xxReturnCode, and Assert is
 * the single place that turns a non-zero code into an exception. FT_GetLibraryVersion and the list
 * calls take no handle, so they work before any device is opened.
 */
namespace Selvinex.Wrapping {
	using System;
	using System.Runtime.InteropServices;

	// Wrapper for FTD2XX.dll
	public static class Ftd2xx {
		public const string DLL_NAME = "ftd2xx.dll";

		[DllImport(DLL_NAME, EntryPoint = "FT_CreateDeviceInfoList", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_CreateDeviceInfoList(out uint count);

		[DllImport(DLL_NAME, EntryPoint = "FT_GetDeviceInfoList", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetDeviceInfoList(out Ftd2xxDeviceList list, out uint count);

		[DllImport(DLL_NAME, EntryPoint = "FT_Open", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_Open(uint index, out IntPtr handle);

		[DllImport(DLL_NAME, EntryPoint = "FT_Close", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_Close(IntPtr handle);

		[DllImport(DLL_NAME, EntryPoint = "FT_SetBaudRate", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_SetBaudRate(IntPtr handle, uint baud);

		[DllImport(DLL_NAME, EntryPoint = "FT_SetDataCharacteristics", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_SetDataCharacteristics(IntPtr handle, byte bits, byte stop, byte parity);

		[DllImport(DLL_NAME, EntryPoint = "FT_SetTimeouts", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_SetTimeouts(IntPtr handle, uint read, uint write);

		[DllImport(DLL_NAME, EntryPoint = "FT_Purge", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_Purge(IntPtr handle, uint buffers);

		/// <summary>
		/// serial and description are caller-allocated byte arrays that the driver writes into, so
		/// they must be sized before the call. The last parameter is a raw IntPtr that the caller
		/// supplies as it is.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "FT_GetDeviceInfo", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetDeviceInfo(IntPtr handle, out Ftd2xxChipType chip, out uint id, [MarshalAs(UnmanagedType.LPArray)] byte[] serial, [MarshalAs(UnmanagedType.LPArray)] byte[] description, IntPtr dummy);

		[DllImport(DLL_NAME, EntryPoint = "FT_GetQueueStatus", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetQueueStatus(IntPtr handle, out uint count);

		[DllImport(DLL_NAME, EntryPoint = "FT_GetDriverVersion", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetDriverVersion(IntPtr handle, out uint version);

		[DllImport(DLL_NAME, EntryPoint = "FT_GetLibraryVersion", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetLibraryVersion(out uint version);

		[DllImport(DLL_NAME, EntryPoint = "FT_GetComPortNumber", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_GetComPortNumber(IntPtr handle, out int com);

		/// <summary>
		/// FT_Write takes its length as int and FT_Read takes it as uint. In both calls, count
		/// returns the number of bytes the driver reports as transferred, and a caller compares it
		/// with length.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "FT_Write", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_Write(IntPtr handle, byte[] data, int length, out uint count);

		[DllImport(DLL_NAME, EntryPoint = "FT_Read", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_Read(IntPtr handle, byte[] data, uint length, out uint count);

		/// <summary>
		/// Both EEPROM calls pass Ftd2xxEepromData by ref, so one instance carries the values in
		/// for programming and receives the values on a read.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "FT_EE_Program", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_EE_Program(IntPtr handle, ref Ftd2xxEepromData data);

		[DllImport(DLL_NAME, EntryPoint = "FT_EE_Read", CallingConvention = CallingConvention.StdCall)]
		public static extern Ftd2xxReturnCode FT_EE_Read(IntPtr handle, ref Ftd2xxEepromData data);

		// Convert error code to exception
		public static void Assert(Ftd2xxReturnCode code) {
			// Zero is the only success value. Any other code, including a value with no named
			// member, goes to Common.Localizer.GetString, and the result is thrown as
			// Common.ErrorInfo.
			if (code != 0) {
				throw new Common.ErrorInfo(Common.Localizer.GetString(code));
			}
		}
	}
}
