/*
 * Text box whose text changes are raised as WpfTextBoxTextChanged with the new text, and whose
 * Enter and Escape keys are raised as WpfTextBoxEnterKeyDown and WpfTextBoxEscapeKeyDown. It wraps
 * a WPF TextBox, so the TextChanged event can take an Action<WpfTextBoxTextChanged> handler from
 * XAML.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selvinex.WPF
{
    /// <summary>
    /// Text box with text changed, enter and escape events
    /// </summary>
    public class WpfTextBox : UserControl
    {
        private readonly TextBox textBox = new TextBox();

        public WpfTextBox()
        {
            textBox.TextChanged += (sender, e) => TextChanged?.Invoke(new WpfTextBoxTextChanged(this, textBox.Text));
            textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    EnterKeyDown?.Invoke(new WpfTextBoxEnterKeyDown(this));
                else if (e.Key == Key.Escape)
                    EscapeKeyDown?.Invoke(new WpfTextBoxEscapeKeyDown(this));
            };
            Content = textBox;
        }

        /// <summary>
        /// Text of the box
        /// </summary>
        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public event Action<WpfTextBoxTextChanged> TextChanged;
        public event Action<WpfTextBoxEnterKeyDown> EnterKeyDown;
        public event Action<WpfTextBoxEscapeKeyDown> EscapeKeyDown;
    }
}
