using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Event raised when a radio button's checked state changes; time and source come from
    /// TimeEvent, and only the new checked value is added here.
    /// </summary>
    public class WpfRadioButtonStateChanged : TimeEvent
    {
        #region internal WpfRadioButtonStateChanged(WpfRadioButton sender, bool check)
        public bool Check { get; private set; }
        /// <summary>
        /// Internal so that only library code can raise this event.
        /// </summary>
        internal WpfRadioButtonStateChanged(WpfRadioButton sender, bool check)
            : base(sender)
        {
            Check = check;
        } 
        #endregion

        #region public override string ToString()
        /// <summary>
        /// Returns the string representation of the event followed by the check status
        /// </summary>
        public override string ToString()
        {
            return Strings.WordSequence(base.ToString(), Check);
        } 
        #endregion
    }
}
