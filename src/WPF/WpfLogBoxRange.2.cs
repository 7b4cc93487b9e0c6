using Selvinex.Common;

namespace Selvinex.WPF
{
    internal class WpfLogBoxRange
    {
        #region Field(s)

        #endregion

        #region Event(s)

        #endregion

        #region Propertie(s)

        public WpfLogBoxItem Begin { get; set; }
        public WpfLogBoxItem End   { get; set; }

        #endregion

        #region Contructor(s) & Destructor

        public WpfLogBoxRange(WpfLogBoxItem begin, WpfLogBoxItem end)
        {
            Begin       = begin;
            End         = end;
        }

        public WpfLogBoxRange(WpfLogBoxItem item) :
            this(item, item)
        { }
        #endregion

        #region Method(s) Override

        public override string ToString()
        {
            return (Strings.WordSequence(Begin, End));
        }
        #endregion

        #region Method(s) Publication

        /// <summary>
        /// Walks Next links from Begin through End inclusive. Begin must not be null; End must
        /// follow Begin in the chain, otherwise the walk runs to the chain's tail.
        /// </summary>
        public void SetSelected(bool enable)
        {
            var iterator = Begin;

            // Do-while sets Begin even when Begin equals End, covering a single-item range.
            do
            {
                iterator.IsSelected = enable;
                iterator            = iterator.Next;
            } while (iterator != null && iterator != (End.Next));
        }
        #endregion

        #region Method(s) Implementation

        #endregion
    }
}
