using System.Windows.Controls;

using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Event indicating that the current value of a WPF-progress bar has been changed.
    /// </summary>
    public class WpfProgressBarValueChanged : TimeEvent
    {
        /// <summary>
        /// New current value of the WPF-progress bar.
        /// </summary>
        public double Value { get; private set; }

        //Not available to anyone.
        internal WpfProgressBarValueChanged(WpfProgressBar sender, double value) : base(sender)
        {
            Value = value;
        }

        public override string ToString()
        {
            // Prefixes the value with the base event text, so the progress value always appears
            // after the sender and time.
            return Strings.WordSequence(base.ToString(), Value);
        }
    }
}
