namespace Selvinex.IO
{
    /// <summary>
    /// Starts at 1, so 0 is not a valid event type and marks an unset value.
    /// </summary>
    public enum IolinkPortEventType
    {
        Notification = 1,
        Warning = 2,
        Error = 3
    }
}
