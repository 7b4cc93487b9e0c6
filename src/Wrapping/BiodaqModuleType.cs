namespace Selvinex.Wrapping
{
    /// <summary>
    /// Any is -1 so that it stays outside the range of real module kinds, which start at 1. No
    /// member has the value 0.
    /// </summary>
    public enum BiodaqModuleType
    {
        Any      = -1,
        Group    = 1,
        Device   = 2,
        Ai       = 3,
        Ao       = 4,
        Dio      = 5,
        Counter  = 6
    }
}
