namespace Selvinex.SMP
{
    /// <summary>
    /// Ok is 0, so a default value reads as valid; the other members name why a parameter was
    /// rejected.
    /// </summary>
    public enum ModuleParameterValidity
    {
        Ok,
        NoData,
        WrongLength,
        InvalidValue,
        OutOfRange,

    }
}
