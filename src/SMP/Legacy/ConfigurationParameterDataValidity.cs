namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Ok is 0, so a default-initialised field reads as valid.
    /// </summary>
    public enum ConfigurationParameterDataValidity {
        Ok,
        NoData,
        WrongLength,
        InvalidValue
    }
}
