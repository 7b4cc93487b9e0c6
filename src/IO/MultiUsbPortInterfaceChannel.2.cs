namespace Selvinex.IO
{
    /// <summary>
    /// Has a single member, 0, which is also the default.
    /// </summary>
    public enum MultiUsbPortInterfaceChannel
    {
        SELVINEX
    }
}
