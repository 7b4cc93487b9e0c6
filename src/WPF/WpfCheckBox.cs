/*
 * Check box whose change of state is raised as WpfCheckBoxStateChanged with the new state.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Check box with a state changed event
    /// </summary>
    public class WpfCheckBox : CheckBox
    {
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            StateChanged?.Invoke(new WpfCheckBoxStateChanged(this, true));
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            StateChanged?.Invoke(new WpfCheckBoxStateChanged(this, false));
        }

        /// <summary>
        /// Occurs when the box is checked or unchecked
        /// </summary>
        public event Action<WpfCheckBoxStateChanged> StateChanged;
    }
}
