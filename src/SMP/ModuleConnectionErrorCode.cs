namespace Selvinex.SMP
{
    /// <summary>
    /// Ordinals 0 to 11 follow declaration order; code that stores or compares them depends on that
    /// order.
    /// </summary>
    internal enum ModuleConnectionErrorCode
    {
        NoResponse,
        ErrorResponse,
        WrongLength,
        WrongCode,
        WrongUser,
        WrongPassword,
        ReadWithError,
        WriteWithError,
        ReadNotProtocolCompliant,
        WriteNotProtocolCompliant,
        ResponseWithAnother,
        WrongDataType
    }
}
