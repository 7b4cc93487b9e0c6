/*
 * Marks a run of linked log items from Begin to End, both included, and switches selection for the
 * whole run.
 */
using Selvinex.Common;

namespace Selvinex.WPF
{
    internal class WpfLogBoxRange
    {
        public WpfLogBoxItem Begin { get; set; }
        public WpfLogBoxItem End { get; set; }

        public WpfLogBoxRange(WpfLogBoxItem begin, WpfLogBoxItem end)
        {
            Begin = begin;
            End = end;
        }

        public WpfLogBoxRange(WpfLogBoxItem item) : this(item, item) { }

        public override string ToString()
        {
            return Strings.WordSequence(Begin, End);
        }

        /// <summary>
        /// The do-while always sets Begin, then follows Next until it passes End or the chain ends;
        /// End must not be null.
        /// </summary>
        public void SetSelected(bool enable)
        {
            var item = Begin;
            do
            {
                item.IsSelected = enable;
                item = item.Next;
            }
            while (item != null && item != End.Next);
        }
    }
}
