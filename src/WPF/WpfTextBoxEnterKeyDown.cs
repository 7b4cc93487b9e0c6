namespace Selvinex.WPF
{
    using Selvinex.Common;

    /// <summary>
    /// Raised when Enter is pressed; carries only the sender and time from TimeEvent.
    /// </summary>
    public class WpfTextBoxEnterKeyDown : TimeEvent
    {
        // constructor

        internal WpfTextBoxEnterKeyDown(WpfTextBox sender) : base(sender) { }
    }
}
