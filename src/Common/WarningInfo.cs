namespace Selvinex.Common
{
    /// <summary>
    /// A non-fatal issue that a task reports through its WarningEvent.
    /// </summary>
    public class WarningInfo
    {
        public string Message { get; private set; }

        public WarningInfo(string message)
        {
            Message = message;
        }
    }
}
