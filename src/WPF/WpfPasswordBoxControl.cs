/*
 * The WpfPasswordBox control (WpfPasswordBox.cs holds only repeated event classes and is left out).
 * Password changes are raised as WpfPasswordBoxTextChanged with the new password, and the Enter
 * and Escape keys as WpfPasswordBoxEnterKeyDown and WpfPasswordBoxEscapeKeyDown. It wraps the
 * sealed WPF PasswordBox.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selvinex.WPF
{
    /// <summary>
    /// Password box with text changed, enter and escape events
    /// </summary>
    public class WpfPasswordBox : UserControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        public WpfPasswordBox()
        {
            passwordBox.PasswordChanged += (sender, e) => TextChanged?.Invoke(new WpfPasswordBoxTextChanged(this, passwordBox.Password));
            passwordBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    EnterKeyDown?.Invoke(new WpfPasswordBoxEnterKeyDown(this));
                else if (e.Key == Key.Escape)
                    EscapeKeyDown?.Invoke(new WpfPasswordBoxEscapeKeyDown(this));
            };
            Content = passwordBox;
        }

        /// <summary>
        /// Password in the box
        /// </summary>
        public string Password
        {
            get { return passwordBox.Password; }
            set { passwordBox.Password = value; }
        }

        public event Action<WpfPasswordBoxTextChanged> TextChanged;
        public event Action<WpfPasswordBoxEnterKeyDown> EnterKeyDown;
        public event Action<WpfPasswordBoxEscapeKeyDown> EscapeKeyDown;
    }
}
