/*
 * Status codes returned by the encoder library, 0 to 49 with no gaps.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Only Ok is zero, so a != Ok test also flags members that read like warnings or states, such
    /// as UsbHighSpeedWarning, FastRotation or GainLimit. Telling those apart from hard errors
    /// needs a check of the exact value.
    /// </summary>
    public enum Mu3slReturnCode : int
    {
        Ok = 0,
        InvalidHandle = 1,
        InterfaceDriverNotFound = 2,
        InterfaceNotFound = 3,
        InvalidInterface = 4,
        NoInterfaceSelected = 5,
        InvalidParameter = 6,
        InvalidAddress = 7,
        InvalidValue = 8,
        UsbError = 9,
        FileNotFound = 10,
        InvalidFile = 11,
        SpiError = 12,
        SpiDismiss = 13,
        SpiFail = 14,
        SpiBusyTimeout = 15,
        VerifyFailed = 16,
        MasterCommFailed = 17,
        BissCommFailed = 18,
        InvalidBissMaster = 19,
        /// <summary>
        /// From 20 onward the values mix warnings, calibration limits and revision errors, and each
        /// keeps its written number.
        /// </summary>
        UsbHighSpeedWarning = 20,
        FastRotation = 21,
        SlowRotation = 22,
        FileAccessDenied = 23,
        ReadParamSsi = 24,
        SsiRingError = 25,
        SemiRotation = 26,
        BissRegError = 27,
        InternalCalibError = 28,
        InvalidConfiguration = 29,
        CalibrationFailed = 30,
        AcquisitionFailed = 31,
        GainLimit = 32,
        OffsetLimit = 33,
        PhaseLimit = 34,
        BadCalData = 35,
        I2cCommFailed = 36,
        UsbDataLoss = 37,
        MtSyncFailed = 38,
        UnknownError = 39,
        UnknownRevision = 40,
        UnsupportedRevision = 41,
        UnknownParameter = 42,
        ParameterNotInRevision = 43,
        RevisionNotSet = 44,
        UnsupportedChip = 45,
        ContradictoryRevisions = 46,
        FrameRateNotSupported = 47,
        ClockFrequencyNotSupported = 48,
        FrameCycleTimeTooShort = 49
    }
}
