/*
 * Radio button whose change of state is raised as WpfRadioButtonStateChanged with the new state.
 * A button unchecked by another of its group raises it too.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Radio button with a state changed event
    /// </summary>
    public class WpfRadioButton : RadioButton
    {
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            StateChanged?.Invoke(new WpfRadioButtonStateChanged(this, true));
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            StateChanged?.Invoke(new WpfRadioButtonStateChanged(this, false));
        }

        /// <summary>
        /// Occurs when the button is checked or unchecked
        /// </summary>
        public event Action<WpfRadioButtonStateChanged> StateChanged;
    }
}
