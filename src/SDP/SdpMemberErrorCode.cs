namespace Selvinex.SDP
{
    /// <summary>
    /// Ordinals 0 to 6 follow declaration order; appending new members leaves the existing values
    /// unchanged.
    /// </summary>
    internal enum SdpMemberErrorCode
    {
        ReadInputFailed,
        WriteOutputFailed,
        ReadParameterFailed,
        WriteParameterFailed,
        ChangeUserFailed,
        UnexpectedDataType,
        UnexpectedUserType
    }
}
