namespace Selvinex.SMP.Legacy {
    /// <summary>
    /// Members take implicit values from 0 upward; reordering them changes any stored or compared
    /// code.
    /// </summary>
    internal enum ProtocolModuleErrorCode
    {
        NoResponse,
        ErrorResponse,
        NotProtocolCompliant,
        WrongLength,
        NotSupported,
        WrongIdentification,
        NoMessage
    }
}
