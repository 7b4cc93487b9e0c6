/*
 * Device-reported DFU status codes, one for each failure condition, with Ok as zero.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Values run without gaps from 0x00 to 0x0f and all fit in one byte, although the underlying
    /// type is int. An int outside that range still casts to this enum, but it has no name and
    /// prints as a number. Only Ok is zero, so a nonzero test catches every listed condition.
    /// Renaming a member such as VedorError changes its ToString text and breaks Enum.Parse on
    /// stored names, while the numbers stay fixed.
    /// </summary>
    public enum LmdfuDfuStatus : int
    {
        /// <summary>
        ///No error condition is present.
        /// </summary>
        Ok = 0x00,
        /// <summary>
        ///File is not targeted for use by this device.
        /// </summary>
        WrongTarget = 0x01,
        /// <summary>
        ///File is for this device but fails some vendor-specific verification test.
        /// </summary>
        WrongVendor = 0x02,
        /// <summary>
        ///Device is unable to write memory.
        /// </summary>
        WriteFailed = 0x03,
        /// <summary>
        ///Memory erase function failed.
        /// </summary>
        EraseFailed = 0x04,
        /// <summary>
        ///Memory erase check failed.
        /// </summary>
        MemoryCheckFailed = 0x05,
        /// <summary>
        ///Program memory function failed.
        /// </summary>
        ProgramFailed = 0x06,
        /// <summary>
        ///Programmed memory failed verification.
        /// </summary>
        VerifyFailed = 0x07,
        /// <summary>
        ///Cannot program memory due to received address that is out of range.
        /// </summary>
        AddressOutOfRange = 0x08,
        /// <summary>
        ///Received DFU_DNLOAD with wLength = 0, but device does not think it has all the data yet.
        /// </summary>
        DownloadNotDone = 0x09,
        /// <summary>
        /// Firmware is corrupt.
        /// </summary>
        FirmwareCorrupted = 0x0a,
        ///<summary>
        ///Vendor-specific error
        ///</summary>
        VedorError = 0x0b,
        /// <summary>
        ///Device detected unexpected USB reset signaling.
        ///</summary>
        UnexpectedUsbReset = 0x0c,
        ///<summary>
        ///Device detected unexpected power on reset.
        ///</summary>
        UnexpectedPowerOnReset = 0x0d,
        ///<summary>
        ///Something went wrong, but the device does not know what it was.
        ///</summary>
        UnspecifiedError = 0x0e,
        /// <summary>
        /// Device ignored last control transfer's setup command.
        /// </summary>
        DeviceStalled = 0x0f
    }
}
