/*
 * List whose selection change is raised as WpfListBoxSelectionChanged with the selected index and
 * item. It wraps a WPF ListBox, so the SelectionChanged event can take an
 * Action<WpfListBoxSelectionChanged> handler from XAML.
 */
using System;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// List with a selection changed event
    /// </summary>
    public class WpfListBox : UserControl
    {
        private readonly ListBox listBox = new ListBox();

        public WpfListBox()
        {
            listBox.SelectionChanged += (sender, e) => SelectionChanged?.Invoke(new WpfListBoxSelectionChanged(this, listBox.SelectedIndex, listBox.SelectedItem));
            Content = listBox;
        }

        /// <summary>
        /// Items of the list
        /// </summary>
        public ItemCollection Items
        {
            get { return listBox.Items; }
        }

        /// <summary>
        /// Occurs when the selection changes; the index is -1 when nothing is selected
        /// </summary>
        public event Action<WpfListBoxSelectionChanged> SelectionChanged;
    }
}
