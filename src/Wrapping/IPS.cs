/*
 * Binds the cdecl entry points of iqcomm.dll for a port-based master: connecting a port range,
 * setting the operating mode, polling status and events, setting process data and its validity,
 * reading and writing object entries by index and subindex, and the dm_ start, stop and
 * send-receive calls. Every call returns a short and takes a caller-supplied errorMessage byte
 * array. Assert reads that array as text when the result is negative, and it prefers a localized
 * ISDU error when the object calls report one. Two byte-wide structs decode the raw status and
 * event qualifier bytes that the driver returns through out parameters.
 */
namespace Selvinex.Wrapping {
	using System;
	using System.Runtime.InteropServices;

	// Wrapper for iqcomm.dll
	public static class Iqcomm {
		public const string DLL_NAME = "iqcomm.dll";

		// DLL interface

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_Connect(Byte firstPort, Byte lastPort, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_Disconnect(UInt16 portNumber, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_SetOperatingMode(UInt16 portNumber, IqcommMasterOperatingMode targetMode, IqcommMasterOperatingState targetState, [Out] out IqcommMasterOperatingState resultState, Byte[] errorMessage);

		/// <summary>
		/// masterStatus comes back as one raw byte for IqcommMasterStatus to decode, and bufferSize
		/// tells the driver the capacity of inputBuffer.
		/// </summary>
		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_GetStatus(UInt16 portNumber, [Out] out IqcommMasterStatus masterStatus, Byte[] inputBuffer, UInt16 bufferSize, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_ReadEvent(UInt16 portNumber, [Out] out IqcommEventQualifier eventQualifier, [Out] out UInt16 eventCode, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_SetPDValue(UInt16 portNumber, Byte[] outputData, UInt16 dataSize, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_SetPDValidity(UInt16 portNumber, [MarshalAs(UnmanagedType.Bool)] Boolean dataValid, Byte[] errorMessage);

		/// <summary>
		/// isduError comes back beside the short result and is the value that Assert's third
		/// parameter takes. maxSize gives the capacity of responseData.
		/// </summary>
		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_ReadOD(UInt16 portNumber, UInt16 isduIndex, Byte isduSubindex, Byte[] responseData, UInt16 maxSize, [Out] out UInt16 isduError, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short mst_WriteOD(UInt16 portNumber, UInt16 isduIndex, Byte isduSubindex, Byte[] requestData, UInt16 dataSize, [Out] out UInt16 isduError, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short dm_Start(UInt16 portNumber, IqcommSpeedMode speedMode, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short dm_Stop(UInt16 portNumber, Byte[] errorMessage);

		[DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
		public static extern short dm_SendRecv(UInt16 portNumber, Byte[] sendData, Byte sendSize, Byte[] receiveData, UInt16 receiveSize, Byte[] errorMessage);

		// Convert error code to exception
		public static void Assert(short result, byte[] errorMessage, UInt16 isduError = 0) {
			// Result -5 is handled first: if isduError names a member of IqcommIsduError, the
			// localized text for that member is thrown. Otherwise, for example -5 with a value
			// outside the enum, control falls through to the next check and the driver's
			// errorMessage text is thrown. Zero and positive results return without throwing.
			if (result == -5 && Enum.IsDefined(typeof(IqcommIsduError), (IqcommIsduError) isduError)) {
				throw new Common.ErrorInfo(Common.Localizer.GetString((IqcommIsduError) isduError));
			}
			if (result < 0) {
				throw new Common.ErrorInfo(Common.Strings.FromNullTerminated(errorMessage));
			}
		}
	}

	// Structs

	public struct IqcommMasterStatus {
		/// <summary>
		/// Holds the single raw byte returned by mst_GetStatus, and the properties read bit fields
		/// from it. Example: Data 0x2B gives OperatingState 3 from bits 0–2, makes
		/// ProcessDataOutputInvalid (0x8) and EventAvailable (0x20) true, and leaves the other
		/// flags false.
		/// </summary>
		public Byte Data;

		public IqcommMasterOperatingState OperatingState => (IqcommMasterOperatingState) (Data & 0x7);
		public Boolean ProcessDataOutputInvalid => (Data & 0x8) != 0;
		public Boolean ProcessDataInputInvalid => (Data & 0x10) != 0;
		public Boolean EventAvailable => (Data & 0x20) != 0;
		public Boolean RequestProcessing => (Data & 0x40) != 0;
		public Boolean ProcessDataOutputSet => (Data & 0x80) != 0;
	}

	public struct IqcommEventQualifier {
		/// <summary>
		/// Instance is bits 0–2, Source is bit 3, Type is bits 4–5 and Mode is bits 6–7. Example:
		/// Data 0xD4 gives Instance 4, Source 0, Type 1 and Mode 3.
		/// </summary>
		public Byte Data;

		public IqcommEventInstance Instance => (IqcommEventInstance) (Data & 0x7);
		public IqcommEventSource Source => (IqcommEventSource) ((Data >> 3) & 0x1);
		public IqcommEventType Type => (IqcommEventType) ((Data >> 4) & 0x3);
		public IqcommEventMode Mode => (IqcommEventMode) ((Data >> 6) & 0x3);
	}
}
