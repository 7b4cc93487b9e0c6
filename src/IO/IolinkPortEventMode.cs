namespace Selvinex.IO
{
    /// <summary>
    /// Starts at 1, so 0 is not a valid mode and marks an unset value.
    /// </summary>
    public enum IolinkPortEventMode
    {
        SingleShot = 1,
        Disappears = 2,
        Appears = 3
    }
}
