/*
 * Drop-down list whose selection change is raised as WpfComboBoxSelectionChanged. It wraps a WPF
 * ComboBox, so the SelectionChanged event can take an Action<WpfComboBoxSelectionChanged> handler
 * from XAML. While the list is empty, HintEmpty is shown in its place.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Drop-down list with a hint for the empty list
    /// </summary>
    public class WpfComboBox : UserControl
    {
        private readonly ComboBox comboBox = new ComboBox();
        private readonly TextBlock hint = new TextBlock { IsHitTestVisible = false, Margin = new Thickness(6, 0, 24, 0), VerticalAlignment = VerticalAlignment.Center, Opacity = 0.6 };

        public WpfComboBox()
        {
            var grid = new Grid();
            grid.Children.Add(comboBox);
            grid.Children.Add(hint);
            Content = grid;

            comboBox.SelectionChanged += (sender, e) => SelectionChanged?.Invoke(new WpfComboBoxSelectionChanged(this, comboBox.SelectedIndex, comboBox.SelectedItem));
            ((INotifyCollectionChanged)comboBox.Items).CollectionChanged += (sender, e) => hint.Visibility = Items.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Items of the list
        /// </summary>
        public ItemCollection Items
        {
            get { return comboBox.Items; }
        }

        /// <summary>
        /// Selected item, null if none
        /// </summary>
        public object SelectedItem
        {
            get { return comboBox.SelectedItem; }
            set { comboBox.SelectedItem = value; }
        }

        /// <summary>
        /// Hint shown while the list is empty
        /// </summary>
        public string HintEmpty
        {
            get { return hint.Text; }
            set { hint.Text = value; }
        }

        public void SelectFirst()
        {
            if (Items.Count > 0)
                comboBox.SelectedIndex = 0;
        }

        public void SelectLast()
        {
            comboBox.SelectedIndex = Items.Count - 1;
        }

        /// <summary>
        /// Occurs when the selection changes; the index is -1 when nothing is selected
        /// </summary>
        public event Action<WpfComboBoxSelectionChanged> SelectionChanged;
    }
}
