using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Provides notification, that the textual content of an instance of WpfPasswordBox has been modified by the user.
    /// </summary>
    public class WpfPasswordBoxTextChanged : Common.TimeEvent
    {
        /// <summary>
        /// Returns the current textual content of the associated textbox instance.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// The password is captured when the event is raised, so later edits to the box do not
        /// change it.
        /// </summary>
        internal WpfPasswordBoxTextChanged(WpfPasswordBox sender, string password) : base(sender)
        {
            Password = password;
        }

        public override string ToString()
        {
            // A placeholder stands in for the password, so logging this event does not record the
            // entered text.
            return Common.Strings.WordSequence(base.ToString(), "********");
        }
    }

    /// <summary>
    /// Indicates that the enter key has been pressed to commit the input of the associated WpfPasswordBox instance.
    /// </summary>
    public class WpfPasswordBoxEnterKeyDown : Common.TimeEvent
    {
        /// <summary>
        /// Carries no payload; the sender identifies which box committed its input.
        /// </summary>
        internal WpfPasswordBoxEnterKeyDown(WpfPasswordBox sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// Indicates that the escape key has been pressed to cancel the input of the associated WpfPasswordBox instance.
    /// </summary>
    public class WpfPasswordBoxEscapeKeyDown : Common.TimeEvent
    {
        /// <summary>
        /// Carries no payload; the sender identifies which box cancelled its input.
        /// </summary>
        internal WpfPasswordBoxEscapeKeyDown(WpfPasswordBox sender) : base(sender)
        {
        }
    }
}
