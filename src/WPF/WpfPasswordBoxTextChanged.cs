/*
 * Carries the new password when a WpfPasswordBox's text changes, on top of the sender and time
 * kept by TimeEvent. The constructor is internal, so only code in this assembly creates these
 * events.
 */
using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Provides data for WpfPasswordBox text changed event.
    /// </summary>
    public class WpfPasswordBoxTextChanged : TimeEvent
    {
        /// <summary>
        /// Gets the password of the WpfPasswordBox.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Constructs an instance of WpfPasswordBoxTextChanged.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="password">The password in text format.</param>
        internal WpfPasswordBoxTextChanged(WpfPasswordBox sender, string password) : base(sender)
        {
            // Password is assigned only here, and its private setter keeps outside code from
            // changing it later.
            Password = password;
        }

        /// <summary>
        /// Gets the string representation of the event data.
        /// </summary>
        /// <returns>The string representation of the event data.</returns>
        public override string ToString()
        {
            // Strings.WordSequence joins the base event text with a placeholder in place of the password.
            return Strings.WordSequence(base.ToString(), "********");
        }
    }
}
