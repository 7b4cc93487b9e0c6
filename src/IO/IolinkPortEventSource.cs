namespace Selvinex.IO
{
    /// <summary>
    /// Device is 0 and is the default, so an unset value reads as a device event.
    /// </summary>
    public enum IolinkPortEventSource
    {
        Device,
        Master
    }
}
