/*
 * Values are fixed at construction, because the setters are private and only code in the same
 * assembly can create the event.
 */
using System.Windows.Controls;

namespace Selvinex.WPF {
    public class WpfListBoxSelectionChanged : Common.TimeEvent {
        public int Index { get; private set; }
        public object Item { get; private set; }

        /// <summary>
        /// The sender goes only to the base constructor; this class keeps no reference to the list
        /// box itself.
        /// </summary>
        internal WpfListBoxSelectionChanged(WpfListBox sender, int index, object item) : base(sender) {
            Index = index;
            Item = item;
        }

        public override string ToString() => Common.Strings.WordSequence(base.ToString(), Index, Item);
    }
}
