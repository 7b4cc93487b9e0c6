namespace Selvinex.Wrapping
{
	/// <summary>
	/// 0 is success and every error is negative. Stored as short.
	/// </summary>
	public enum Cif32dllReturnCode : short
	{
        Ok                         =   0,
                                 
        DriverNotOpened            =  -1,
        InternalInitStateError     =  -2,
        InternalReadStateError     =  -3,
        CommandActive              =  -4,
        ParameterUnknown           =  -5,
        WrongDriverVersion         =  -6,
        SetConfigModeError         =  -7,
        ReadDpmLengthError         =  -8,
        SetRunModeError            =  -9,
        DpmAccessError             = -10,
        NotReady                   = -11,
        NotRunning                 = -12,
        WatchdogFailed             = -13,
        WrongOsVersion             = -14,
        DpmFlagsError              = -15,
        MailboxFull                = -16,
        PutMessageTimeout          = -17,
        GetMessageTimeout          = -18,
        NoMessageAvailable         = -19,
        ResetTimeout               = -20,
        NoComFlag                  = -21,
        DataExchangeFailed         = -22,
        DataExchangeTimeout        = -23,
        DataModeUnknown            = -24,
        FunctionCallFailed         = -25,
        DpmSizeMismatch            = -26,
        StateModeUnknown           = -27,
        /// <summary>
        /// Driver and board errors start at -30.
        /// </summary>
        OpenDriverError            = -30,
        InitError                  = -31,
        BoardNotInitialized        = -32,
        ControlError               = -33,
        DeviceNumberInvalid        = -34,
        InfoAreaInvalid            = -35,
        NumberInvalid              = -36,
        ModeInvalid                = -37,
        NullPointerAssignement     = -38,
        MessageBufferTooShort      = -39,
        SizeInvalid                = -40,
        /// <summary>
        /// The value -41 is skipped.
        /// </summary>
        SizeZero                   = -42,
        SizeTooLong                = -43,
        DeviceAddressNull          = -44,
        BufferPointerNull          = -45,
        SendSizeTooLong            = -46,
        ReceiveSizeTooLong         = -47,
        SendBufferPointerNull      = -48,
        ReceiveBufferPointerNull   = -49,
        /// <summary>
        /// File errors start at -100.
        /// </summary>
        FileOpenFailed             =-100,
        FileSizeZero               =-101,
        FileLoadNoMemory           =-102,
        FileReadFailed             =-103,
        FileTypeInvalid            =-104,
        FileNamenIvalid            =-105
    }
}
