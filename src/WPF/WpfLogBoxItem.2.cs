using System.ComponentModel;
using System.Windows.Media;

namespace Selvinex.WPF
{
    internal class WpfLogBoxItem : INotifyPropertyChanged
    {
        #region Field(s)

        /// <summary>
        /// Shared counter across all items, so each new item takes the next running number; not
        /// synchronized between threads.
        /// </summary>
        static ulong index;

        bool selected;
        bool focused;

        #endregion

        #region Event(s)

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Propertie(s)

        public ulong            Index   { get; private set; }

        public string           Text    { get; private set; }
        public SolidColorBrush  Brush   { get; private set; }

        public WpfLogBoxItem    Previous{ get; set; }
        public WpfLogBoxItem    Next    { get; set; }

        public bool             IsSelected
        {
            get { return selected; }
            set
            {
                // Raises PropertyChanged only on a real change, so bindings are not refreshed for
                // repeated equal assignments.
                if (selected != value)
                {
                    selected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public bool             IsFocused
        {
            get { return focused; }
            set
            {
                if (focused != value)
                {
                    focused = value;
                    OnPropertyChanged("IsFocused");
                }
            }
        }
        #endregion

        #region Contructor(s) & Destructor

        public WpfLogBoxItem(string text, SolidColorBrush brush)
        {
            // Post-increment: the first item gets 0, the next 1, and so on.
            Index       = index++;

            Text        = text;
            Brush       = brush;
        }

        #endregion

        #region Method(s) Override

        /// <summary>
        /// Shows the running number rather than the text, so a range description lists numbers.
        /// </summary>
        public override string ToString()
        {
            return (Index.ToString());
        }
        #endregion

        #region Method(s) Publication

        #endregion

        #region Method(s) Implementation

        private void OnPropertyChanged(string property)
        {
            // No handler attached means no bindings listen, so the notification is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
