namespace Selvinex.WPF
{
    using Selvinex.Common;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// If the user changes the selected item in the combo box, this will be used as event args.
    /// </summary>
    public class WpfComboBoxSelectionChanged : TimeEvent
    {
        public int Index { get; private set; }
        public object Item { get; private set; }
        /// <summary>
        /// Internal so only this assembly raises it; the sender must be a WpfComboBox.
        /// </summary>
        internal WpfComboBoxSelectionChanged(WpfComboBox sender, int index, object item) : base(sender) 
        {
            Index = index;
            Item = item;
        }

        public override string ToString()
        {
            // Starts with the derived type name from the base, then the position and the item.
            return Strings.WordSequence(base.ToString(), Index, Item);
        }
    }
}
