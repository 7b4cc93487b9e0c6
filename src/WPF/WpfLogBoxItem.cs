/*
 * Holds one log line with its message, color brush, time, font and timestamp mode, and keeps a
 * display string in step with them. Each setter raises PropertyChanged only when the value
 * actually changes. The setters for message, time and timestamp mode also rebuild the display
 * string, which raises its own notification. Items take ascending numbers from a shared counter
 * and can be chained through neighbor links, which a range follows from one item to the next.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selvinex.WPF
{
    /// <summary>
    /// Represents elementary items in a log box
    /// </summary>
    public class WpfLogBoxItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and incremented once per construction, so the first item gets 0,
        /// the next 1, and so on; ToString reports this number.
        /// </summary>
        static ulong index;
        public ulong Index { get; private set; }

        /// <summary>
        /// Only code in this assembly can set these links, and a range's SetSelected follows Next
        /// from its first item to its last.
        /// </summary>
        public WpfLogBoxItem Previous { get; internal set; }
        public WpfLogBoxItem Next { get; internal set; }

        string message;
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    NotifyPropertyChanged();
                    RefreshText();
                }
            }
        }

        /// <summary>
        /// The setter compares brushes by reference, so assigning a different brush object of the
        /// same color still sends a notification.
        /// </summary>
        SolidColorBrush brush;
        public SolidColorBrush Brush
        {
            get { return brush; }
            set
            {
                if (brush != value)
                {
                    brush = value;
                    NotifyPropertyChanged();
                }
            }
        }

        DateTime time;
        public DateTime Time
        {
            get { return time; }
            set
            {
                if (time != value)
                {
                    time = value;
                    NotifyPropertyChanged();
                    RefreshText();
                }
            }
        }

        WpfLogBoxFontType font;
        public WpfLogBoxFontType Font
        {
             get { return font; }
             internal set
             {
                  if (font != value)
                  {
                      font = value;
                      NotifyPropertyChanged();
                  }
             }
        }

        WpfLogBoxTimestampType timestamp;
        public WpfLogBoxTimestampType Timestamp
        {
             get { return timestamp; }
             internal set
             {
                  if (timestamp != value)
                  {
                      timestamp = value;
                      NotifyPropertyChanged();
                      RefreshText();
                  }
             }
        }

        /// <summary>
        /// Derived display text for bound views, written only by RefreshText.
        /// </summary>
        string text;
        public string Text
        {
            get { return text; }
            private set
            {
                if (text != value)
                {
                    text = value;
                    NotifyPropertyChanged();
                }
            }
        }

        // status of the basic WPF list box item:

        bool selected;
        public bool IsSelected
        {
            get { return selected; }
            internal set
            {
                if (selected != value)
                {
                    selected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        bool focused;
        public bool IsFocused
        {
            get { return focused; }
            internal set
            {
                if (focused != value)
                {
                    focused = value;
                    NotifyPropertyChanged();
                }
            }    
        }

        /// <summary>
        /// Fields are written directly, not through the properties, so no change notifications fire
        /// during construction; RefreshText then builds the first Text.
        /// </summary>
        public WpfLogBoxItem(string message, SolidColorBrush brush, DateTime time, WpfLogBoxFontType font, WpfLogBoxTimestampType timestamp)
        {
            Index = index++;

            this.message = message;
            this.brush = brush;
            this.time = time;
            this.font = font;
            this.timestamp = timestamp;

            RefreshText();
        }

        public override string ToString()
        {
            return Index.ToString();
        }

        /// <summary>
        /// With HhMmSsFff, a time of 14:05:09.123 and the message "Ready" give "14:05:09.123
        /// Ready", with four spaces between; HhMmSs drops the milliseconds, and any other mode
        /// shows the bare message.
        /// </summary>
        private void RefreshText()
        {
            if (timestamp == WpfLogBoxTimestampType.HhMmSs) Text = string.Format("{0:HH:mm:ss}    {1}", time, message);
            else if (timestamp == WpfLogBoxTimestampType.HhMmSsFff) Text = string.Format("{0:HH:mm:ss.fff}    {1}", time, message);
            else Text = message;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself
        /// without a string literal.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string property = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
