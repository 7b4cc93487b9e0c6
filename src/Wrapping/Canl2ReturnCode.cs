namespace Selvinex.Wrapping
{
	/// <summary>
	/// 0 is success. The driver codes are negative numbers grouped by range.
	/// </summary>
	public enum Canl2ReturnCode
	{
		Ok = 0,

		/// <summary>
		/// Positive results of CANL2_read_ac: a data frame, or a change of bus state.
		/// </summary>
		DataIsAvailable = 1,
		BusStatus = 5,

		FunctionFailed = -1,
		BoardNotInitialized = -99,
		WrongParameter = -102,
		FirmwareTimeout = -104,
		HardwareError = -108,
		NoObjectDynamicBuffer = -109,
		PendingRequest = -110,
		DataFrameOverrun = -111,
		RemoteFrameOverrun = -112,
		ObjectNotActive = -113,
		TransmitAckOverrun = -114,
		ObjectNotDefined = -115,
		RequestFifoOverrun = -116,
		NotSupported = -117,

		/// <summary>
		/// USB-related codes, in the -600 range.
		/// </summary>
		OpenUsbPipeFailed = -602,
		UsbPipeBroken = -603,
		NoValidLookupEntry = -604,
		CanUsbInitFailed = -611,

		/// <summary>
		/// Channel and firmware codes, from -1000 down.
		/// </summary>
		InvalidChannelHandle = -1000,
		NoFreeChannel = -1002,
		VersionConflict = -1003,
		FirmwareDownloadError = -1004,
		UsbDllNotFound = -1005,
		FirmwareFileNotFound = -2000,
		FlashError = -2001,

		/// <summary>
		/// 32-bit codes with the high bit set are cast with unchecked so that they fit in an int;
		/// read as int, they are negative.
		/// </summary>
		InternalError = unchecked((int)0xE00A0001),
		GeneralError = unchecked((int)0xE00A0002),
		IllegalDriverCall = unchecked((int)0xE00A0006),
		DriverNotLoaded = unchecked((int)0xE00A000A),
		OutOfMemory = unchecked((int)0xE00A000B),
		InterruptError = unchecked((int)0xE00A0015),
		DeviceNotFound = unchecked((int)0xE00A001D),
		GetAddressError = unchecked((int)0xE00A001E),
		HardwareAccessError = unchecked((int)0xE00A001F),
		MemoryAccessError = unchecked((int)0xE00A0021),
		InterruptFailed = unchecked((int)0xE00A0024),
		DeviceAlreadyOpen = unchecked((int)0xE00A0026),
		IncompatibleFirmware = unchecked((int)0xE00A0028),
		ChannelNotOpened = unchecked((int)0xE00A0029)
    }
}
