/*
 * Collects rows of positioned, styled text and writes them to a paginated A4 PDF. A row is a
 * header, repeated at the top of every page; a First row, which always opens a new page; or a Next
 * row, which continues the current one. SaveToPdf first finds the last body row of each page, then
 * draws every page: headers, a rule, the body rows, a bottom rule and a footer with company text
 * and page number. DrawRowToPdf places each item in a row by its percentage indent and cuts any
 * text that would reach the next item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Selvinex.Common
{
    public class TextReport
    {
        private const string FONT_FAMILY = "Microsoft Sans Serif";
        private const float FONT_SIZE = 8.25f;

        public object Tag { get; set; }

        /// <summary>
        /// Rows keep insertion order; headers may be added at any point and are still drawn above
        /// the body on every page.
        /// </summary>
        protected List<TextReportRow> rows = new List<TextReportRow>();

        public int Count
        {
            get
            {
                return rows.Count;
            }
        }

        public void AddHeader(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.Header, items));
        }

        public void AddHeader(string text, int indent, int argb, bool bold, bool italic)
        {
            AddHeader(new TextReportItem(text, indent, argb, bold, italic));
        }

        public void AddHeader(string text, int indent, int argb)
        {
            AddHeader(new TextReportItem(text, indent, argb));
        }

        public void AddHeader(string text, int indent)
        {
            AddHeader(new TextReportItem(text, indent));
        }

        public void AddHeader(string text)
        {
            AddHeader(new TextReportItem(text));
        }

        public void AddFirst(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.First, items));
        }

        public void AddFirst(string text, int indent, int argb, bool bold, bool italic)
        {
            AddFirst(new TextReportItem(text, indent, argb, bold, italic));
        }

        public void AddFirst(string text, int indent, int argb)
        {
            AddFirst(new TextReportItem(text, indent, argb));
        }

        public void AddFirst(string text, int indent)
        {
            AddFirst(new TextReportItem(text, indent));
        }

        public void AddFirst(string text)
        {
            AddFirst(new TextReportItem(text));
        }

        public void AddNext(params TextReportItem[] items)
        {
            rows.Add(new TextReportRow(TextReportRow.RowType.Next, items));
        }

        public void AddNext(string text, int indent, int argb, bool bold, bool italic)
        {
            AddNext(new TextReportItem(text, indent, argb, bold, italic));
        }

        public void AddNext(string text, int indent, int argb)
        {
            AddNext(new TextReportItem(text, indent, argb));
        }

        public void AddNext(string text, int indent)
        {
            AddNext(new TextReportItem(text, indent));
        }

        public void AddNext(string text)
        {
            AddNext(new TextReportItem(text));
        }

        public TextReportItem[][] GetItems()
        {
            var items = new List<TextReportItem[]>();

            foreach (var row in rows)
                items.Add(row.GetItems());

            return items.ToArray();
        }

        public void RemoveRows(bool header, bool body)
        {
            // Header rows are removed when header is true and all other rows when body is true;
            // passing both as false removes nothing.
            rows.RemoveAll(i => i.Type == TextReportRow.RowType.Header ? header : body);
        }

        public void RemoveRows()
        {
            rows.Clear();
        }

        public void SaveToPdf(string file)
        {
            using (var document = new Foreign.PdfFileWriter.PdfDocument(Foreign.PdfFileWriter.PaperType.A4, false, Foreign.PdfFileWriter.UnitOfMeasure.Point, file))
            {
                // DrawRowToPdf looks these fonts up by FontStyle, so each of the four styles must
                // be present.
                var fonts = new Foreign.PdfFileWriter.PdfFont[]
                {
                    Foreign.PdfFileWriter.PdfFont.CreatePdfFont(document, FONT_FAMILY, FontStyle.Regular, false),
                    Foreign.PdfFileWriter.PdfFont.CreatePdfFont(document, FONT_FAMILY, FontStyle.Bold, false),
                    Foreign.PdfFileWriter.PdfFont.CreatePdfFont(document, FONT_FAMILY, FontStyle.Italic, false),
                    Foreign.PdfFileWriter.PdfFont.CreatePdfFont(document, FONT_FAMILY, FontStyle.Bold | FontStyle.Italic, false)
                };

                // A margin of 50 points on each side, since the document's unit is the point.
                var page = new Rectangle(50, 50, (int)document.PageSize.Width - 100, (int)document.PageSize.Height - 100);

                var headers = rows.FindAll(i => i.Type == TextReportRow.RowType.Header);
                var bodies = rows.FindAll(i => i.Type != TextReportRow.RowType.Header);

                var height = fonts[0].LineSpacing(FONT_SIZE) * 1.4; // got trial and error, 1.4 ~ line spacing

                // collect breakpoints

                var breaks = new List<int>();
                // space is the offset of row i below the page's first body line; starting at
                // -height makes the first row count as zero.
                var space = -height;

                for (var i = 0; i < bodies.Count - 1; i++)
                {
                    // Break after row i when the next row is a First row, or when one more line
                    // would exceed the room left after reserving the headers plus four lines (two
                    // lines without headers); e.g. 3 headers reserve 7 line heights.
                    if (bodies[i + 1].Type == TextReportRow.RowType.First || space + height > page.Height - ((headers.Count > 0 ? headers.Count + 4 : 2) * height))
                    {
                        breaks.Add(i);
                        space = -height;
                    }
                    else
                        space += height;
                }

                // The last body row always ends the last page; with no body rows this adds -1,
                // giving one page with only headers and footer.
                breaks.Add(bodies.Count - 1);

                // create pdf

                var first = 0;

                for (var b = 0; b < breaks.Count; b++)
                {
                    var content = new Foreign.PdfFileWriter.PdfContents(new Foreign.PdfFileWriter.PdfPage(document));

                    content.SetColorStroking(Color.Black);

                    space = -height;

                    // Each assignment advances space by one line before drawing, so the first
                    // header sits at offset 0 from the rectangle's Bottom edge and later rows move
                    // toward page.Y.
                    foreach (var row in headers)
                        DrawRowToPdf(row, fonts, page, content, space += height);

                    if (headers.Count > 0)
                    {
                        // A blank line, then the separating rule, then another blank line before
                        // the first body row.
                        space += height;
                        content.DrawLine(page.X, page.Bottom - space, page.X + page.Width, page.Bottom - space);
                        space += height;
                    }

                    for (var i = first; i <= breaks[b]; i++)
                        DrawRowToPdf(bodies[i], fonts, page, content, space += height);

                    content.DrawLine(page.X, page.Y, page.X + page.Width, page.Y);

                    // The footer text sits one line below the bottom rule at page.Y; the page
                    // number is right-aligned as current/total, e.g. "2/5".
                    content.DrawText(fonts[0], FONT_SIZE, page.X, page.Y - height, Color.Black, Utils.GetAppCompany());
                    content.DrawText(fonts[0], FONT_SIZE, page.Right, page.Y - height, Foreign.PdfFileWriter.TextJustify.Right, Foreign.PdfFileWriter.DrawStyle.Normal, Color.Black, string.Format("{0}/{1}", b + 1, breaks.Count));

                    // The next page starts just after this page's last row.
                    first = breaks[b] + 1;
                }

                document.CreateFile();
            }
        }

        private void DrawRowToPdf(TextReportRow row, Foreign.PdfFileWriter.PdfFont[] fonts, Rectangle bounds, Foreign.PdfFileWriter.PdfContents contents, double y)
        {
            for (var i = 0; i < row.Items.Count; i++)
            {
                // Plain items use fonts[0]; the other three fonts are chosen by matching
                // FontStyle.
                var font = fonts[0];

                if (row.Items[i].Bold && row.Items[i].Italic)
                    font = Array.Find(fonts, j => j.FontStyle == (FontStyle.Bold | FontStyle.Italic));
                else if (row.Items[i].Italic)
                    font = Array.Find(fonts, j => j.FontStyle == FontStyle.Italic);
                else if (row.Items[i].Bold)
                    font = Array.Find(fonts, j => j.FontStyle == FontStyle.Bold);

                // Indent is a percentage of the width; e.g. a width of 495 and indents 0 and 50
                // give x values of 0 and 247. The first item may then use 247 - 5 = 242 points,
                // and the last item runs to the right edge.
                var x = bounds.Width * row.Items[i].Indent / 100;
                var width = (i + 1 < row.Items.Count ? bounds.Width * row.Items[i + 1].Indent / 100 - 5 : bounds.Width) - x;

                var text = new StringBuilder(row.Items[i].Text);
                var lastIndex = 0;

                for (var j = 0; j < text.Length; j++)
                {
                    try
                    {
                        // GetCharInfo throws for a character the font cannot draw; such characters
                        // are drawn as spaces, and the change also affects the widths measured
                        // below.
                        font.GetCharInfo(text[j]); // check if char is in font
                    }
                    catch
                    {
                        text[j] = ' '; // replace invalid character
                    }

                    // lastIndex keeps the last prefix length that fits with "..." appended.
                    if (font.TextWidth(FONT_SIZE, text.ToString(0, j + 1) + "...") <= width)
                        lastIndex = j + 1;
                }

                // Text that fits whole is drawn as it is; otherwise it is cut to that prefix plus
                // "...", or left empty when even one character with "..." is too wide.
                if (text.Length > 0 && font.TextWidth(FONT_SIZE, text.ToString()) > width)
                {
                    if (lastIndex > 0)
                        text.Remove(lastIndex, text.Length - lastIndex).Append("...");
                    else
                        text.Clear();
                }

                // The y offset counts down from the rectangle's Bottom edge, matching the running
                // space in SaveToPdf.
                contents.DrawText(font, FONT_SIZE, bounds.X + x, bounds.Bottom - y, Color.FromArgb(row.Items[i].Argb), text.ToString());
            }
        }
    }

    public class TextReportRow
    {
        public enum RowType
        {
            Header, First, Next
        }

        public RowType Type { get; private set; }
        public List<TextReportItem> Items { get; private set; }

        public TextReportRow(RowType type, params TextReportItem[] items)
        {
            Type = type;
            (Items = new List<TextReportItem>()).AddRange(items);
        }

        public TextReportItem[] GetItems()
        {
            return Items.ToArray();
        }
    }

    /// <summary>
    /// Indent is a percent of the text width; the shorter constructors default to opaque black, no
    /// bold or italic, and an indent of 0.
    /// </summary>
    public class TextReportItem
    {
        public string Text { get; private set; }
        public int Indent { get; private set; }
        public int Argb { get; private set; }
        public bool Bold { get; private set; }
        public bool Italic { get; private set; }

        public TextReportItem(string text, int indent, int argb, bool bold, bool italic)
        {
            Text = text;
            Indent = indent;
            Argb = argb;
            Bold = bold;
            Italic = italic;
        }

        public TextReportItem(string text, int indent, int argb)
            : this(text, indent, argb, false, false)
        {
        }

        public TextReportItem(string text, int indent)
            : this(text, indent, unchecked((int)0xff000000))
        {
        }

        public TextReportItem(string text)
            : this(text, 0)
        {
        }
    }
}
