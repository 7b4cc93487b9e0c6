namespace Selvinex.Wrapping
{
    /// <summary>
    /// uint, so values with the top bit set can be stored. Codes with the high nibble 0xA are
    /// warnings, codes with 0xE are errors, and 0 means success.
    /// </summary>
    public enum BiodaqReturnCode : uint
    {
		Ok                             = 0x00000000,
        /// <summary>
        /// Warnings start at 0xA0000000. A caller that tests only for Ok treats a warning as a
        /// failure.
        /// </summary>
        WarningIntrNotAvailable        = 0xA0000000,
        WarningParameterOutOfRange     = 0xA0000001,
        WarningPropertyOutOfRange      = 0xA0000002,
        WarningPropertyValueNotSupported = 0xA0000003,
        WarningPropertyValueConflict   = 0xA0000004,
        /// <summary>
        /// Errors start at 0xE0000000 and count upward from there.
        /// </summary>
        ErrorHandleNotValid             = 0xE0000000,
        ErrorParameterOutOfRange        = 0xE0000001,
        ErrorParameterNotSupported      = 0xE0000002,
        ErrorParameterFormatInvalid     = 0xE0000003,
        ErrorMemoryNotEnough            = 0xE0000004,
        ErrorBufferIsNull               = 0xE0000005,
        ErrorBufferTooSmall             = 0xE0000006,
        ErrorDataLengthExceedLimit      = 0xE0000007,
        ErrorFunctionNotSupported       = 0xE0000008,
        ErrorEventNotSupported          = 0xE0000009,
        ErrorPropertyNotSupported       = 0xE000000A,
        ErrorPropertyReadOnly           = 0xE000000B,
        ErrorPropertyValueConflict      = 0xE000000C,
        ErrorPropertyOutOfRange         = 0xE000000D,
        ErrorPropertyValueNotSupported  = 0xE000000E,
        ErrorPrivilegeNotHeld           = 0xE000000F,
        ErrorPrivilegeNotAvailable      = 0xE0000010,
        ErrorDriverNotFound             = 0xE0000011,
        ErrorDriverVersionMismatch      = 0xE0000012,
        ErrorDriverCountExceedLimit     = 0xE0000013,
        ErrorDeviceNotOpened            = 0xE0000014,
        ErrorDeviceNotExist             = 0xE0000015,
        ErrorDeviceUnrecognized         = 0xE0000016,
        ErrorConfigurationDataLost      = 0xE0000017,
        ErrorFunctionNotInitialized     = 0xE0000018,
        ErrorFunctionBusy               = 0xE0000019,
        ErrorInterruptNotAvailable      = 0xE000001A,
        ErrorDmaNotAvailable            = 0xE000001B,
        ErrorDeviceIoTimeout            = 0xE000001C,
        ErrorSignatureNotMatch          = 0xE000001D,
        /// <summary>
        /// Catch-all value, well above the numbered errors.
        /// </summary>
        ErrorUndefined                  = 0xE000FFFF
    }
}
