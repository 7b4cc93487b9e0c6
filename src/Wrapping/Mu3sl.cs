/*
 * Binds MU_3SL_interface_64.dll with the default calling convention. It covers a device handle
 * from MU_Open, interface, chip revision and configuration, parameter reads and writes, Biss
 * commands and a calibration group. Handle calls return Mu3slReturnCode for Assert. The
 * calibration group works on separate IntPtr objects: MU_getCalibration yields a calibration,
 * MU_acquireRawData fills master and nonius arrays, MU_Calibration_analyzeRawData turns them into
 * an analyze result, and query or adjust calls read that result or apply it to the calibration,
 * which MU_setCalibration hands back. These calls return bool, double, int, uint or IntPtr, so
 * Assert cannot check them.
 */
namespace Selvinex.Wrapping {
	using System;
	using System.Runtime.InteropServices;

	// Wrapper for MU_3SL_interface_64.dll
	public static class Mu3sl {
		public const string DLL_NAME = "MU_3SL_interface_64.dll";

		// Basic commands
		
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetDLLVersion([In][Out] uint[] version);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_Open(out IntPtr handle);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_Close(IntPtr handle);

		/// <summary>
		/// option is marshaled as an ANSI string, whereas MU_LoadParams sends its path as UTF-16
		/// (LPWStr).
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_SetInterface(IntPtr handle, Mu3slInterfaceType type, [MarshalAs(UnmanagedType.LPStr)] string option);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetInterface(IntPtr handle, out Mu3slInterfaceType type);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetInterfaceInfo(IntPtr handle, Mu3slInterfaceInformation information, [MarshalAs(UnmanagedType.LPArray)] byte[] data);

		// Config commands

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_ReadChipRevision(IntPtr handle, out byte revision);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_UseRevision(IntPtr handle, byte revision);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_SetConfig(IntPtr handle, Mu3slConfigurationProperty property, uint value);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetConfig(IntPtr handle, Mu3slConfigurationProperty property, out uint value);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_LoadParams(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string path);

		/// <summary>
		/// available has no MarshalAs, so it is read as a four-byte BOOL, unlike the one-byte I1
		/// and U1 bools in the calibration calls.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_IsParameterAvailableInUsedRevision(IntPtr handle, Mu3slChipParameter parameter, out bool available);

		/// <summary>
		/// The value comes back through two uint outs, high and low. MU_GetPRES_POS returns its
		/// value the same way.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetParam(IntPtr handle, Mu3slChipParameter parameter, out uint high, out uint low);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_GetPRES_POS(IntPtr handle, out uint high, out uint low);

		// Bissline commands

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_SwitchToBiss(IntPtr handle, out uint a, out uint b);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_WriteSwitchCommand(IntPtr handle, uint a, uint rpl);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_Initialize(IntPtr handle);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_ReadParams(IntPtr handle);

		/// <summary>
		/// verify is sent as one byte. validation is a non-blittable bool array, so the [In][Out]
		/// attributes are what copy the driver's results back. Each element is marshaled as one
		/// byte, and SizeConst declares 6 elements.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_WriteParams(IntPtr handle, [MarshalAs(UnmanagedType.U1)][In] bool verify, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = 6)][In][Out] bool[] validation);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_WriteCmdRegister(IntPtr handle, Mu3slRegisterCommand command);

		// MU-function

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_ValueOfUsedRevision(IntPtr handle, out byte revision);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_activateCalibrationConfig(IntPtr handle);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_deactivateCalibrationConfig(IntPtr handle);

		/// <summary>
		/// master and nonius are caller-allocated ushort arrays passed in and out, and samples
		/// gives their count. MU_Calibration_analyzeRawData takes the same arrays and count.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_acquireRawData(IntPtr handle, [In][Out] ushort[] master, [In][Out] ushort[] nonius, uint samples, uint slave, double cycle, double frequency);

		/// <summary>
		/// Returns a calibration pointer with no status code. The same pointer type is taken by
		/// MU_setCalibration, MU_Calibration_delete and the calibration-side calls.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern IntPtr MU_getCalibration(IntPtr handle);

		[DllImport(DLL_NAME)]
		public static extern Mu3slReturnCode MU_setCalibration(IntPtr handle, IntPtr calibration);

		[DllImport(DLL_NAME)]
		public static extern void MU_Calibration_delete(IntPtr calibration);

		[DllImport(DLL_NAME)]
		[return: MarshalAsAttribute(UnmanagedType.I1)]
		public static extern bool MU_Calibration_preconfigureNumberOfMasterPeriods(IntPtr calibration, uint periods);

		/// <summary>
		/// Returns the analyze result pointer that the query calls below and
		/// MU_CalibrationAnalyzeResult_delete take.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern IntPtr MU_Calibration_analyzeRawData(IntPtr calibration, [In][Out] ushort[] master, [In][Out] ushort[] nonius, uint samples);

		[DllImport(DLL_NAME)]
		[return: MarshalAsAttribute(UnmanagedType.I1)]
		public static extern bool MU_Calibration_setCurrentAnalogTrackAdjustments(IntPtr calibration, Mu3slAnalogAdjustments master, Mu3slAnalogAdjustments nonius);

		[DllImport(DLL_NAME)]
		public static extern void MU_CalibrationAnalyzeResult_delete(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern double MU_Calibration_numberOfAcquiredMasterPeriods(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern int MU_Calibration_numberOfCalculatedMasterPeriods(IntPtr analyze);

		/// <summary>
		/// These out-struct getters return void, so no status comes back from them.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern void MU_Calibration_getRelativeMasterTrackAdjustments(IntPtr analyze, out Mu3slRelativeAdjustments adjustments);

		[DllImport(DLL_NAME)]
		public static extern void MU_Calibration_getRelativeNoniusTrackAdjustments(IntPtr analyze, out Mu3slRelativeAdjustments adjustments);

		[DllImport(DLL_NAME)]
		public static extern double MU_Calibration_numberOfRevolutions(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern uint MU_Calibration_numberOfNoniusCurveSamples(IntPtr analyze);

		/// <summary>
		/// values is a caller-sized double array with count as its length. The uint result is not a
		/// Mu3slReturnCode.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern uint MU_Calibration_calculateNoniusPosition(IntPtr analyze, [In][Out] double[] values, uint count, Mu3slPositionUnit unit, [MarshalAs(UnmanagedType.I1)]bool continuous);

		[DllImport(DLL_NAME)]
		public static extern int MU_Calibration_noniusPhaseMarginMin(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern int MU_Calibration_noniusPhaseMarginMax(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern IntPtr MU_Calibration_noniusTrackOffsetCurve(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern IntPtr MU_Calibration_noniusPhaseError(IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern IntPtr MU_Calibration_noniusPhaseMargin(IntPtr analyze);

		/// <summary>
		/// buffer is input only, with its size in length. The bool result is read as one byte.
		/// </summary>
		[DllImport(DLL_NAME)]
		[return: MarshalAsAttribute(UnmanagedType.I1)]
		public static extern bool MU_Calibration_isAnalogAnalyzeResultAdjustable(IntPtr calibration, IntPtr analyze, [MarshalAs(UnmanagedType.LPArray), In] byte[] buffer, uint length, Mu3slLogLevel level);

		[DllImport(DLL_NAME)]
		[return: MarshalAsAttribute(UnmanagedType.I1)]
		public static extern bool MU_Calibration_adjustAnalogByAnalyzeResult(IntPtr calibration, IntPtr analyze);

		[DllImport(DLL_NAME)]
		public static extern void MU_Calibration_getOptimizedNoniusTrackOffsetTable(IntPtr analyze, out Mu3slOffsetTable table);

		[DllImport(DLL_NAME)]
		[return: MarshalAsAttribute(UnmanagedType.I1)]
		public static extern bool MU_Calibration_setCurrentNoniusTrackOffsetTable(IntPtr calibration, Mu3slOffsetTable table);

		/// <summary>
		/// Needs no device handle: takes an interface type and a requested cycle and returns a
		/// double of the kind MU_acquireRawData takes as cycle. The next call does the same for
		/// frequency.
		/// </summary>
		[DllImport(DLL_NAME)]
		public static extern double MU_Interface_nearestPossibleFrameCycleTime(Mu3slInterfaceType type, double cycle);

		[DllImport(DLL_NAME)]
		public static extern double MU_Interface_nearestPossibleClockFreq(Mu3slInterfaceType type, double frequency);


		// Convert error code to exception
		public static void Assert(Mu3slReturnCode code) {
			if (code != 0) {
				throw new Common.ErrorInfo(Common.Localizer.GetString(code));
			}
		}
	}
}
