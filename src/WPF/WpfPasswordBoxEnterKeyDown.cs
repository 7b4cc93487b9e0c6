using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Provides data for WpfPasswordBox enter key down event.
    /// </summary>
    public class WpfPasswordBoxEnterKeyDown : TimeEvent
    {
        /// <summary>
        /// Constructs an instance of WpfPasswordBoxEnterKeyDown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        internal WpfPasswordBoxEnterKeyDown(WpfPasswordBox sender) : base(sender)
        {
        }
    }
}
