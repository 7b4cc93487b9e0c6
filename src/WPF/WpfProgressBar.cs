/*
 * Progress bar whose change of value is raised as WpfProgressBarValueChanged with the new value.
 * It wraps a WPF ProgressBar (range 0 to 100), so the ValueChanged event can take an
 * Action<WpfProgressBarValueChanged> handler from XAML.
 */
using System;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Progress bar with a value changed event
    /// </summary>
    public class WpfProgressBar : UserControl
    {
        private readonly ProgressBar progressBar = new ProgressBar();

        public WpfProgressBar()
        {
            progressBar.ValueChanged += (sender, e) => ValueChanged?.Invoke(new WpfProgressBarValueChanged(this, e.NewValue));
            Content = progressBar;
        }

        /// <summary>
        /// Current value, from 0 to 100
        /// </summary>
        public double Value
        {
            get { return progressBar.Value; }
            set { progressBar.Value = value; }
        }

        /// <summary>
        /// Occurs when the value changes
        /// </summary>
        public event Action<WpfProgressBarValueChanged> ValueChanged;
    }
}
