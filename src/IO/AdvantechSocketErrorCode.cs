namespace Selvinex.IO
{
    /// <summary>
    /// Errors from the Advantech socket operations; ordinals follow declaration order, starting at
    /// 0.
    /// </summary>
    internal enum AdvantechSocketErrorCode
    {
        InitializeFailed,
        DeinitializeFailed,
        RequestFailed,
        SetDigitalFailed,
        GetDigitalFailed,
        SetAnalogFailed,
        GetAnalogFailed
    }
}
