/*
 * Slider whose change of value is raised as WpfSliderValueChanged with the new value. It wraps a
 * WPF Slider (range 0 to 10), so the ValueChanged event can take an Action<WpfSliderValueChanged>
 * handler from XAML.
 */
using System;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Slider with a value changed event
    /// </summary>
    public class WpfSlider : UserControl
    {
        private readonly Slider slider = new Slider();

        public WpfSlider()
        {
            slider.ValueChanged += (sender, e) => ValueChanged?.Invoke(new WpfSliderValueChanged(this, e.NewValue));
            Content = slider;
        }

        /// <summary>
        /// Current value, from 0 to 10
        /// </summary>
        public double Value
        {
            get { return slider.Value; }
            set { slider.Value = value; }
        }

        /// <summary>
        /// Occurs when the value changes, by the user or from code
        /// </summary>
        public event Action<WpfSliderValueChanged> ValueChanged;
    }
}
