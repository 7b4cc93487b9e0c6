/*
 * Button whose click is raised as WpfSymbolButtonClick. It wraps a WPF Button, so the Click event
 * can take an Action<WpfSymbolButtonClick> handler from XAML.
 */
using System;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Symbol button with a click event
    /// </summary>
    public class WpfSymbolButton : UserControl
    {
        public WpfSymbolButton()
        {
            var button = new Button();
            button.Click += (sender, e) => Click?.Invoke(new WpfSymbolButtonClick(this));
            Content = button;
        }

        /// <summary>
        /// Occurs when the button is clicked
        /// </summary>
        public event Action<WpfSymbolButtonClick> Click;
    }
}
