namespace Selvinex.Wrapping
{
    /// <summary>
    /// Read is 0, the default access.
    /// </summary>
    public enum BiodaqAccessMode
    {
        Read,
        Write,
        WriteWithReset
    }
}
