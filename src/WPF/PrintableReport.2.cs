using Selvinex.Common;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Selvinex.WPF
{
    internal class PrintableReportPaginator : DocumentPaginator
    {
        private DocumentPage[] pages;
        private Size size;

        /// <summary>
        /// The pages are handed over already laid out, so the count is known from the start and is
        /// always reported as final.
        /// </summary>
        public override bool IsPageCountValid { get { return true; } }
        public override int PageCount { get { return pages.Length; } }
        /// <summary>
        /// The page size is fixed when the paginator is built; setting it throws, so a print dialog
        /// cannot ask for reflow to another size.
        /// </summary>
        public override Size PageSize { get { return size; } set { throw new System.NotSupportedException(); } }
        public override IDocumentPaginatorSource Source { get { return null; } }

        public PrintableReportPaginator(DocumentPage[] pages, Size size)
        {
            this.pages = pages;
            this.size = size;
        }

        /// <summary>
        /// No bounds check: an index outside the array throws.
        /// </summary>
        public override DocumentPage GetPage(int index)
        {
            return pages[index];
        }
    }

    public class PrintableReportItem : TextReportItem
    {
        /// <summary>
        /// The WPF colour is converted to an ARGB value before it reaches the base item.
        /// </summary>
        public PrintableReportItem(string text, int indent, Color color, bool bold, bool italic)
            : base(text, indent, Helpers.ColorToArgb(color), bold, italic)
        {
        }
        public PrintableReportItem(string text, int indent, Color color)
            : base(text, indent, Helpers.ColorToArgb(color))
        {
        }
        public PrintableReportItem(string text, int indent)
            : base(text, indent)
        {
        }
        public PrintableReportItem(string text)
            : base(text)
        {
        }
    }
}
