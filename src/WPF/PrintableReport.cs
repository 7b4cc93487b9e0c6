/*
 * Lays out the report's rows onto fixed-size pages and prints them. Each page gets the header
 * rows, a separator line, a slice of the body rows and a footer with the company name and page
 * number. CreatePages first splits the body rows into page ranges, then draws each page into a
 * DrawingVisual. The paginator hands out those finished pages, and PrintDefault sends them to the
 * default printer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Selvinex.Common;

namespace Selvinex.WPF
{
	/// <summary>Класс отчета для печати</summary>
	public class PrintableReport : TextReport
	{
		/// <summary>
		/// Each overload converts the WPF color to an ARGB integer and passes the item on to the
		/// base report.
		/// </summary>
		public void AddHeader(string text, int indent, Color color, bool bold, bool italic)
			=> AddHeader(new TextReportItem(text, indent, Helpers.ColorToArgb(color), bold, italic));

		public void AddHeader(string text, int indent, Color color)
			=> AddHeader(new TextReportItem(text, indent, Helpers.ColorToArgb(color)));

		public void AddFirst(string text, int indent, Color color, bool bold, bool italic)
			=> AddFirst(new TextReportItem(text, indent, Helpers.ColorToArgb(color), bold, italic));

		public void AddFirst(string text, int indent, Color color)
			=> AddFirst(new TextReportItem(text, indent, Helpers.ColorToArgb(color)));

		public void AddNext(string text, int indent, Color color, bool bold, bool italic)
			=> AddNext(new TextReportItem(text, indent, Helpers.ColorToArgb(color), bold, italic));

		public void AddNext(string text, int indent, Color color)
			=> AddNext(new TextReportItem(text, indent, Helpers.ColorToArgb(color)));

		/// <summary>
		/// Text is laid out in the invariant culture at the regular brand size and cut off with an
		/// ellipsis once it exceeds the given width or height.
		/// </summary>
		private FormattedText FormatText(string text, Typeface font, Color color, double width, double height, TextAlignment alignment)
			=> new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, BrandStyle.FONT_SIZE_REGULAR, new SolidColorBrush(color), 1.0)
			{
				Trimming = TextTrimming.CharacterEllipsis,
				MaxTextWidth = width,
				MaxTextHeight = height,
				TextAlignment = alignment
			};

		private FormattedText FormatText(string text, Typeface font, int argb, double width, double height, TextAlignment alignment)
			=> FormatText(text, font, Helpers.ArgbToColor(argb), width, height, alignment);

		/// <summary>
		/// Every page is rendered eagerly, and the returned array holds them in print order.
		/// </summary>
		private DocumentPage[] CreatePages(Size size)
		{
			var pages = new List<DocumentPage>();
			var fonts = new Typeface[]
			{
				new Typeface(BrandStyle.FONT_FAMILY_CALIBRI, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
				new Typeface(BrandStyle.FONT_FAMILY_CALIBRI, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
				new Typeface(BrandStyle.FONT_FAMILY_CALIBRI, FontStyles.Italic, FontWeights.Normal, FontStretches.Normal),
				new Typeface(BrandStyle.FONT_FAMILY_CALIBRI, FontStyles.Italic, FontWeights.Bold, FontStretches.Normal)
			};

			// The margin applies to all four sides, so a 816×1056 page leaves a 686×926 text
			// rectangle.
			var margin = 65.0;
			var text = new Rect(margin, margin, size.Width - margin * 2, size.Height - margin * 2);
			var header = rows.FindAll(i => i.Type == TextReportRow.RowType.Header);
			var rowsNext = rows.FindAll(i => i.Type != TextReportRow.RowType.Header);
			// One line step is the font's line spacing times the font size, plus two units of
			// padding.
			var height = BrandStyle.FONT_SIZE_REGULAR * BrandStyle.FONT_FAMILY_CALIBRI.LineSpacing + 2;
			var breaks = new List<int>();
			var space = -height;
			// A page ends after row i when the next row is a First row or when the page is full.
			// When there is a header, header.Count plus 4 line steps are kept free for it;
			// otherwise 2 are kept. breaks stores the index of the last row on each page,
			// inclusive.
			for (var i = 0; i < rowsNext.Count - 1; i++)
			{
				if (rowsNext[i + 1].Type == TextReportRow.RowType.First || space + height > text.Height - (header.Count > 0 ? header.Count + 4 : 2) * height)
				{
					breaks.Add(i);
					space = -height;
				}
				else
					space += height;
			}
			// The final range always ends at the last body row. With no body rows this adds -1,
			// giving one page that has only the header and the footer.
			breaks.Add(rowsNext.Count - 1);

			var index = 0;
			for (var i = 0; i < breaks.Count; i++)
			{
				var visual = new DrawingVisual();
				using (var ctx = visual.RenderOpen())
				{
					space = -height;
					foreach (var row in header)
					{
						foreach (var item in row.Items)
						{
							// The fonts array is ordered regular, bold, italic, bold italic, and
							// the flags pick among them.
							var font = fonts[0];
							if (item.Bold && item.Italic)
								font = fonts[3];
							else if (item.Italic)
								font = fonts[2];
							else if (item.Bold)
								font = fonts[1];
							// Each header item takes its own line, shifted right by Indent percent
							// of the text width.
							ctx.DrawText(FormatText(item.Text, font, item.Argb, text.Width, height, TextAlignment.Left), new Point(text.X + text.Width * item.Indent / 100, text.Y + space));
							space += height;
						}
					}
					var pen = new Pen(new SolidColorBrush(Colors.Black), 1.0);
					// The separator line and the extra half line of space are drawn only when
					// header rows exist.
					if (header.Count > 0)
					{
						space += height;
						ctx.DrawLine(pen, new Point(text.X, text.Y + space), new Point(text.X + text.Width, text.Y + space));
						space += height / 2;
					}
					// Draws the body rows from the end of the previous page through breaks[i],
					// one line per row.
					for (var j = index; j <= breaks[i]; j++)
					{
						space += height;
						for (var k = 0; k < rowsNext[j].Items.Count; k++)
						{
							var font = fonts[0];
							if (rowsNext[j].Items[k].Bold && rowsNext[j].Items[k].Italic)
								font = fonts[3];
							else if (rowsNext[j].Items[k].Italic)
								font = fonts[2];
							else if (rowsNext[j].Items[k].Bold)
								font = fonts[1];
							// An item's column runs from its own indent to the next item's indent,
							// or to the right edge for the last item. With a width of 500 and
							// indents 0 and 40, the columns are 200 and 300 wide.
							var width = text.Width * ((k + 1 < rowsNext[j].Items.Count ? rowsNext[j].Items[k + 1].Indent / 100.0 : 1.0) - rowsNext[j].Items[k].Indent / 100.0);
							ctx.DrawText(FormatText(rowsNext[j].Items[k].Text, font, rowsNext[j].Items[k].Argb, width, height, TextAlignment.Left), new Point(text.X + text.Width * rowsNext[j].Items[k].Indent / 100, text.Y + space));
						}
					}
					// The footer sits just below the text rectangle: a rule, the company name in
					// the left half and "page/total" right-aligned in the right half.
					ctx.DrawLine(pen, new Point(text.X, text.Y + text.Height), new Point(text.X + text.Width, text.Y + text.Height));
					ctx.DrawText(FormatText(Utils.GetAppCompany(), fonts[0], Colors.Black, text.Width / 2, height, TextAlignment.Left), new Point(text.X, text.Y + text.Height + height / 2));
					ctx.DrawText(FormatText($"{i + 1}/{breaks.Count}", fonts[0], Colors.Black, text.Width / 2, height, TextAlignment.Right), new Point(text.X + text.Width / 2, text.Y + text.Height + height / 2));
				}
				pages.Add(new DocumentPage(visual, size, new Rect(size), new Rect(size)));
				// The next page starts right after the last row drawn on this one.
				index = breaks[i] + 1;
			}
			return pages.ToArray();
		}

		public DocumentPaginator CreatePaginator(double width, double height)
			=> new PrintableReportPaginator(CreatePages(new Size(width, height)), new Size(width, height));

		/// <summary>
		/// No dialog is shown. The page size comes from the default printer's printable area, and
		/// the application caption becomes the print job description.
		/// </summary>
		public void PrintDefault()
		{
			var dialog = new PrintDialog();
			dialog.PrintDocument(CreatePaginator(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight), Utils.GetAppCaption());
		}
	}

	/// <summary>Постраничный вывод отчета</summary>
	internal class PrintableReportPaginator : DocumentPaginator
	{
		private readonly DocumentPage[] pages;
		private Size size;

		/// <summary>
		/// The count is always valid because all pages already exist when the paginator is created.
		/// </summary>
		public override bool IsPageCountValid => true;
		public override int PageCount => pages.Length;
		/// <summary>
		/// The page size is fixed at creation, so setting it throws.
		/// </summary>
		public override Size PageSize { get => size; set => throw new NotSupportedException(); }
		public override IDocumentPaginatorSource Source => null;

		public PrintableReportPaginator(DocumentPage[] pages, Size size)
		{
			this.pages = pages;
			this.size = size;
		}

		public override DocumentPage GetPage(int index)
			=> pages[index];
	}

	/// <summary>
	/// The constructors convert a WPF color to an ARGB integer for the base item.
	/// </summary>
	public class PrintableReportItem : TextReportItem
	{
		public PrintableReportItem(string text, int indent, Color color, bool bold, bool italic)
			: base(text, indent, Helpers.ColorToArgb(color), bold, italic)
		{ }

		public PrintableReportItem(string text, int indent, Color color)
			: base (text, indent, Helpers.ColorToArgb(color))
		{ }

		public PrintableReportItem(string text, int indent)
			: base(text, indent)
		{ }

		public PrintableReportItem(string text)
			: base(text)
		{ }
	}
}
