namespace Selvinex.IO
{
    /// <summary>
    /// Explicit numeric codes matching the driver's return values, so a raw code can be cast
    /// straight to this enum. Keep the numbers exactly as they are, and note the gaps: for example
    /// 4 to 7 are unlisted. A code with no member still casts, but no member name matches it.
    /// </summary>
    internal enum HilscherProfibusErrorCode
    {
        TimeoutRemoteStation = 1,
        ResourceUnavailable = 2,
        FunctionNotActivated = 3,
        ResponseLowTelegram = 8,
        AnswerNoData = 9,
        NoResponseOfStation = 17,
        MasterNotInTokenRing = 18,
        UnknownCommand = 19,
        DataSetNotAvailable = 20,
        ParameterFaultRequest = 21,
        NoReactionRemote = 25,
        MessageNoAcknowledge = 48,
        UnknownAreaCode = 52,
        BufferLengthError = 53,
        NegativeResponse = 54,
        FaultyParameter = 55,
        SequenceError = 57,
        DataIncomplete = 59,
        Dpv1NotActive = 129,
        Dpv1Stopped = 130,
        PreviousServiceRunning = 131,
        LengthIndicatorOverstep = 132,
        WrongParameterInRequest = 133,
        WrongCommand = 154
    }
}
