using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Provides data for WpfPasswordBox escape key down event.
    /// </summary>
    public class WpfPasswordBoxEscapeKeyDown : TimeEvent
    {
        /// <summary>
        /// Constructs an instance of WpfPasswordBoxEscapeKeyDown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        internal WpfPasswordBoxEscapeKeyDown(WpfPasswordBox sender) : base(sender)
        {
        }
    }
}
