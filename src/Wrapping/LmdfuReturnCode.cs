/*
 * Result codes of the DFU library calls: zero on success and a distinct negative number for each
 * failure.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Failures run without gaps from -1 to -14 and no value is positive, so result &lt; 0 and
    /// result != Ok pick out the same cases. These results are separate from the non-negative
    /// LmdfuDfuStatus values. The two enums share names such as Ok, UnspecifiedError and
    /// VerifyFailed but give them different numbers (VerifyFailed is 0x07 there and -14 here), so a
    /// code must not be cast from one enum to the other. An unlisted negative value still casts
    /// without error and prints as a plain number.
    /// </summary>
    public enum LmdfuReturnCode : int
    {
        /// <summary>
        /// Process finished successfully.
        /// </summary>
        Ok = 0,
        /// <summary>
        /// Passed handle not valid.
        /// </summary>
        WrongHandle = -1,
        /// <summary>
        /// Internal memory allocation issue.
        /// </summary>
        MemoryAllocationError = -2,
        /// <summary>
        /// Passed device not found
        /// </summary>
        DeviceNotFound = -3,
        /// <summary>
        /// Unspecified error occured
        /// </summary>
        UnspecifiedError = -4,
        /// <summary>
        /// Device is not supported due to wrong DFU characteristics.
        /// </summary>
        UnsupportedDevice = -5,
        /// <summary>
        /// Binary image file has invalid format.
        /// </summary>
        InvalidFormat = -6,
        /// <summary>
        /// Parameter not specified / supported by DFU.
        /// For example, an alternate setting needs to be specified, since Lm DFU is not able to download to all alternate images at once.
        /// </summary>
        InvalidParameter = -7,
        /// <summary>
        /// Parameter not specified /supported by DFU. For example, wLength of command to smal.
        /// </summary>
        InvalidSize = -8,
        /// <summary>
        /// Device was disconnected during file transfer.
        /// </summary>
        DeviceDisconnected = -9,
        /// <summary>
        /// Timeout during transfer. Transfer has been performed successfully, but operation took too long.
        /// .</summary>
        TransactionTimeout = -10,
        /// <summary>
        /// The device no longer exits on the bus, or the request in progress was terminated.
        /// .</summary>
        EndpointStalled = -11,
        /// <summary>
        /// An error occured during either erase or program operation.         
        /// </summary>
        DownloadFailed = -12,
        /// <summary>
        /// Verification of programmed image is not possible, currently no alternate setting is selected.
        /// </summary>
        VerifyNotPossible = -13,
        /// <summary>
        /// An error occured during verification. The programmed image is invalid!
        /// </summary>
        VerifyFailed = -14
    }
}
