using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using Selvinex.Foreign.PdfFileWriter;
using PdfFileWriter = Selvinex.Foreign.PdfFileWriter;

namespace Selvinex.Common
{
    /// <summary>
    /// Represents a text based report, which can be transformed into file.
    /// </summary>
    public class TextReport
    {
        #region Constants

        /// <summary>
        /// Font family of report text.
        /// </summary>
        private const string FONT_FAMILY = "Microsoft Sans Serif";

        /// <summary>
        /// Font size of report text in point units.
        /// </summary>
        private const float FONT_SIZE = 8.25f;

        #endregion
        #region Properties

        /// <summary>
        /// Get or set user tag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Get count of rows.
        /// </summary>
        public int Count
        {
            get
            {
                // This counts header rows as well as body rows.
                return rows.Count;
            }
        }

        #endregion
        #region Protected

        /// <summary>
        /// Rows of report.
        /// </summary>
        protected List<TextReportRow> rows = new List<TextReportRow>();

        #endregion
        #region Public

        /// <summary>
        /// Instance TextReport.
        /// </summary>
        public TextReport()
        {
        }

        /// <summary>
        /// Add new header row with font attributes.
        /// </summary>
        /// <param name="items">Table columns of text and font attributes.</param>
        public void AddHeader(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.Header, items));
        }

        /// <summary>
        /// Add new header row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        /// <param name="bold">Bold style.</param>
        /// <param name="italic">Italic style.</param>
        public void AddHeader(string text, int indent, int argb, bool bold, bool italic)
        {
            AddHeader(new TextReportItem(text, indent, argb, bold, italic));
        }

        /// <summary>
        /// Add new header row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        public void AddHeader(string text, int indent, int argb)
        {
            AddHeader(new TextReportItem(text, indent, argb));
        }

        /// <summary>
        /// Add new header row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        public void AddHeader(string text, int indent)
        {
            AddHeader(new TextReportItem(text, indent));
        }

        /// <summary>
        /// Add new header row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        public void AddHeader(string text)
        {
            AddHeader(new TextReportItem(text));
        }

        /// <summary>
        /// Add new first row with font attributes.
        /// </summary>
        /// <param name="items">Table columns of text and font attributes</param>
        public void AddFirst(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.First, items));
        }

        /// <summary>
        /// Add new first row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        /// <param name="bold">Bold style.</param>
        /// <param name="italic">Italic style.</param>
        public void AddFirst(string text, int indent, int argb, bool bold, bool italic)
        {
            AddFirst(new TextReportItem(text, indent, argb, bold, italic));
        }

        /// <summary>
        /// Add new first row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        public void AddFirst(string text, int indent, int argb)
        {
            AddFirst(new TextReportItem(text, indent, argb));
        }

        /// <summary>
        /// Add new first row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        public void AddFirst(string text, int indent)
        {
            AddFirst(new TextReportItem(text, indent));
        }

        /// <summary>
        /// Add new first row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        public void AddFirst(string text)
        {
            AddFirst(new TextReportItem(text));
        }

        /// <summary>
        /// Add new subsequent row with font attributes.
        /// </summary>
        /// <param name="items">Table columns of text and font attributes</param>
        public void AddNext(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.Next, items));
        }

        /// <summary>
        /// Add new subsequent row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        /// <param name="bold">Bold style.</param>
        /// <param name="italic">Italic style.</param>
        public void AddNext(string text, int indent, int argb, bool bold, bool italic)
        {
            AddNext(new TextReportItem(text, indent, argb, bold, italic));
        }

        /// <summary>
        /// Add new subsequent row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        public void AddNext(string text, int indent, int argb)
        {
            AddNext(new TextReportItem(text, indent, argb));
        }

        /// <summary>
        /// Add new subsequent row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        public void AddNext(string text, int indent)
        {
            AddNext(new TextReportItem(text, indent));
        }

        /// <summary>
        /// Add new subsequent row with font attributes.
        /// </summary>
        /// <param name="text">Text.</param>
        public void AddNext(string text)
        {
            AddNext(new TextReportItem(text));
        }

        /// <summary>
        /// Returns report text items.
        /// </summary>
        /// <returns>Returns array of table columns and font attributes.</returns>
        public TextReportItem[][] GetItems()
        {
            List<TextReportItem[]> items = new List<TextReportItem[]>();
            foreach (TextReportRow row in rows)
            {
                // ToArray copies each row's list, so changing the returned arrays leaves the
                // report unchanged. The items themselves are shared.
                items.Add(row.GetItems());
            }
            return items.ToArray();
        }

        /// <summary>
        /// Removes report rows.
        /// </summary>
        /// <param name="header">Remove header rows.</param>
        /// <param name="body">Remove body rows.</param>
        public void RemoveRows(bool header, bool body)
        {
            // Equality binds tighter than ?:, so header rows are removed when header is true and
            // First/Next rows when body is true.
            rows.RemoveAll(i => i.Type ==
                                TextReportRow.RowType.Header ? header : body);
        }

        /// <summary>
        /// Removes all report rows.
        /// </summary>
        public void RemoveRows()
        {
            rows.Clear();
        }

        #endregion
        #region Extra functions

        /// <summary>
        /// Saves report to PDF file.
        /// </summary>
        /// <param name="file">PDF file path.</param>
        public void SaveToPdf(string file)
        {
            // Initialize
            PdfFileWriter.PdfDocument document =
                new PdfFileWriter.PdfDocument(
                    595,
                    842,
                    UnitOfMeasure.Point);

            // Setup the 4 used fonts
            PdfFileWriter.PdfFont[] fonts =
            {
                // Regular, bold, italic and bold & italic
                new PdfFileWriter.PdfFont(
                    document,
                    FONT_FAMILY,
                    System.Drawing.FontStyle.Regular,
                    false),
                new PdfFileWriter.PdfFont(
                    document,
                    FONT_FAMILY,
                    System.Drawing.FontStyle.Bold,
                    false),
                new PdfFileWriter.PdfFont(
                    document,
                    FONT_FAMILY,
                    System.Drawing.FontStyle.Italic,
                    false),
                new PdfFileWriter.PdfFont(
                    document,
                    FONT_FAMILY,
                    System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic,
                    false),
            };

            // Get content rectangle
            System.Drawing.Rectangle content = new System.Drawing.Rectangle(
                50,
                50,
                (int)document.PageSize.Width - 100,
                (int)document.PageSize.Height - 100);

            // Setup headers
            List<TextReportRow> headers = rows.FindAll(i => i.Type ==
                                                            TextReportRow.RowType.Header);

            // Setup data
            List<TextReportRow> datas = rows.FindAll(i => i.Type !=
                                                          TextReportRow.RowType.Header);

            // Get amount of text lines per pdf page
            double span = fonts[0].LineSpacing(FONT_SIZE) * 1.4;

            // Get index of pages
            List<int> covers = new List<int>();

            // The covers list collects the index of the last data row on each page, with span
            // being 1.4 times the regular font's line spacing. A page ends before any First row,
            // or when one more line would exceed the content height minus the header block. That
            // block is (header items + 4) spans with headers and 2 spans without. For example, height
            // 742, span 13 and 2 header items leave 664 points.
            double cover = 0;
            for (int i = 0; i < datas.Count - 1; i++)
            {
                if (datas[i + 1].Type == TextReportRow.RowType.First ||
                    cover + span >
                    content.Height -
                    (headers.Count > 0 ?
                    (headers.Sum(h => h.Items.Count) + 4) * span :
                    2 * span))
                {
                    covers.Add(i);
                    cover = 0;
                    continue;
                }
                cover = cover + span;
            }
            // The last row always closes the final page. With no data rows this adds -1, which
            // still yields one page with headers and footer but no body rows.
            covers.Add(datas.Count - 1);

            // Create pdf pages:
            int from = 0;
            for (int i = 0; i < covers.Count; i++)
            {
                // Create pdf page
                PdfFileWriter.PdfPage page = new PdfFileWriter.PdfPage(document);
                PdfFileWriter.PdfContents writer = new PdfFileWriter.PdfContents(page);
                PdfFileWriter.PdfFont font;
                writer.SetColorStroking(System.Drawing.Color.Black);

                // Write headers on each page
                cover = 0;
                // Headers repeat on every page. PDF y grows upward, so content.Bottom (792 on an
                // A4 page with 50-point margins) is the top of the text area, and cover measures
                // down from it. Each header item moves down one span, so the items of one header
                // row land on separate lines.
                foreach (TextReportRow header in headers)
                {
                    foreach (TextReportItem item in header.Items)
                    {
                        // Get font
                        font = fonts[0];
                        // The font order matters here: 0 is regular, 1 bold, 2 italic and 3 bold
                        // italic.
                        if (item.Bold && item.Italic)
                        {
                            font = fonts[3];
                        }
                        else if (item.Italic)
                        {
                            font = fonts[2];
                        }
                        else if (item.Bold)
                        {
                            font = fonts[1];
                        }

                        // Write header
                        writer.DrawText(
                            font,
                            FONT_SIZE,
                            content.X + content.Width * item.Indent / 100,
                            content.Bottom - (cover += span),
                            System.Drawing.Color.FromArgb(item.Argb),
                            ValidatePdfText(item.Text, font));
                    }
                }
                // A blank span, the separator line, then another span precede the body. These two
                // spans are part of the extra spans the pagination reserves for pages with
                // headers.
                if (headers.Count > 0)
                {
                    cover += span;
                    writer.DrawLine(content.X, content.Bottom - cover, content.X + content.Width, content.Bottom - cover);
                    cover += span;
                }

                // Write datas
                for (int j = from; j <= covers[i]; j++)
                {
                    cover += span;
                    // Unlike headers, all items of one data row share a line, because cover
                    // advances once per row before drawing. Indent is a percentage of content
                    // width using integer division. For example, indent 50 on A4 gives 50 + 495 *
                    // 50 / 100 = 297 points.
                    for (int k = 0; k < datas[j].Items.Count; k++)
                    {
                        // Get font
                        font = fonts[0];
                        if (datas[j].Items[k].Bold &&
                            datas[j].Items[k].Italic)
                        {
                            font = fonts[3];
                        }
                        else if (datas[j].Items[k].Italic)
                        {
                            font = fonts[2];
                        }
                        else if (datas[j].Items[k].Bold)
                        {
                            font = fonts[1];
                        }

                        // Write column
                        writer.DrawText(
                            font,
                            FONT_SIZE,
                            content.X + content.Width * datas[j].Items[k].Indent / 100,
                            content.Bottom - cover,
                            System.Drawing.Color.FromArgb(datas[j].Items[k].Argb),
                            ValidatePdfText(datas[j].Items[k].Text, font));
                    }
                }

                // Write footer line of pdf page
                writer.DrawLine(
                    content.X,
                    content.Y,
                    content.X + content.Width,
                    content.Y);

                // Write company text in footer
                writer.DrawText(
                    fonts[0],
                    FONT_SIZE,
                    content.X,
                    content.Y - span,
                    System.Drawing.Color.Black,
                    Utils.GetAppCompany());
                // The page counter, such as 2/5, is right-aligned at the right margin one span
                // below content.Y. The company text and footer line sit at the bottom margin as
                // well.
                writer.DrawText(
                    fonts[0],
                    FONT_SIZE,
                    content.Right,
                    content.Y - span,
                    TextJustify.Right,
                    DrawStyle.Normal,
                    System.Drawing.Color.Black,
                    string.Format("{0}/{1}", i + 1, covers.Count));

                // Index for next
                from = covers[i] + 1;
            }

            // Create file
            document.CreateFile(file);
        }

        /// <summary>
        /// Validates the text on the set font.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="font">Pfd font.</param>
        /// <returns>Validated text.</returns>
        private string ValidatePdfText(string text, PdfFileWriter.PdfFont font)
        {
            // A null text yields an empty string. Any character whose ValidateChar call throws
            // becomes a space, so the text keeps its length.
            StringBuilder builder = new StringBuilder(text);
            for (int i = 0; i < builder.Length; i++)
            {
                try
                {
                    font.ValidateChar(builder[i]);
                }
                catch
                {
                    builder[i] = ' ';
                }
            }
            return builder.ToString();
        }

        #endregion
    }
}
