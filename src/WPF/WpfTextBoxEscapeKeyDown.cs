namespace Selvinex.WPF
{
    using Selvinex.Common;

    /// <summary>
    /// Raised when Escape is pressed; carries only the sender and time from TimeEvent.
    /// </summary>
    public class WpfTextBoxEscapeKeyDown : TimeEvent
    {
        // constructor

        internal WpfTextBoxEscapeKeyDown(WpfTextBox sender) : base(sender) { }
    }
}
