namespace Selvinex.WPF
{
    using Selvinex.Common;

    /// <summary>
    /// Event carrying the text box's new text; constructors are internal, so only this assembly
    /// raises it.
    /// </summary>
    public class WpfTextBoxTextChanged : TimeEvent
    {
        // instance properties

        public string Text { get; private set; }

        // constructor

        internal WpfTextBoxTextChanged(WpfTextBox sender, string text)
            : base(sender)
        {
            Text = text;
        }

        // public methods

        public override string ToString() { return Strings.WordSequence(base.ToString(), Text); }
    }
}
