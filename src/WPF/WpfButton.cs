/*
 * Push button whose caption is Text and whose click is raised as WpfButtonClick. It wraps a WPF
 * Button, so the Click event can take an Action<WpfButtonClick> handler, from XAML as well as
 * from code. Tag and IsEnabled are those of the control itself; IsDefault is passed to the Button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Push button with a caption
    /// </summary>
    public class WpfButton : UserControl
    {
        private readonly Button button = new Button();

        public WpfButton()
        {
            button.Click += (sender, e) => Click?.Invoke(new WpfButtonClick(this));
            Content = button;
        }

        [Description("Displayed caption of the button")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(WpfButton), new PropertyMetadata(null, (d, e) => ((WpfButton)d).button.Content = e.NewValue));

        [Description("Indicates whether the enter-key clicks the button")]
        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultProperty); }
            set { SetValue(IsDefaultProperty, value); }
        }
        public static readonly DependencyProperty IsDefaultProperty =
            DependencyProperty.Register("IsDefault", typeof(bool), typeof(WpfButton), new PropertyMetadata(false, (d, e) => ((WpfButton)d).button.IsDefault = (bool)e.NewValue));

        /// <summary>
        /// Occurs when the button is clicked
        /// </summary>
        public event Action<WpfButtonClick> Click;
    }
}
