// Replacement for the PDF File Writer library: the document, which writes the PDF file (PDF 1.4, uncompressed).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Collects fonts and pages and writes them all to the file at CreateFile. Objects are numbered
    /// catalog 1, page tree 2, shared resources 3, then the fonts, then each page followed by its
    /// content streams.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        private readonly string fileName;
        private readonly SizeF paper;

        internal List<PdfFont> Fonts { get; private set; }
        internal List<PdfPage> Pages { get; private set; }

        /// <summary>
        /// Points per user unit.
        /// </summary>
        internal double ScaleFactor { get; private set; }

        /// <summary>
        /// Size of the paper in user units.
        /// </summary>
        public SizeF PageSize { get; private set; }

        public PdfDocument(PaperType PaperType, bool Landscape, UnitOfMeasure UnitOfMeasure, string FileName)
        {
            // Letter 8.5 x 11 in, Legal 8.5 x 14 in, A4 210 x 297 mm, in points.
            paper = PaperType == PaperType.A4 ? new SizeF(595.28f, 841.89f) : new SizeF(612, PaperType == PaperType.Legal ? 1008 : 792);

            if (Landscape)
                paper = new SizeF(paper.Height, paper.Width);

            ScaleFactor = new[] { 1, 72, 72 / 2.54, 72 / 25.4 }[(int)UnitOfMeasure];
            PageSize = new SizeF((float)(paper.Width / ScaleFactor), (float)(paper.Height / ScaleFactor));
            fileName = FileName;
            Fonts = new List<PdfFont>();
            Pages = new List<PdfPage>();
        }

        public void CreateFile()
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, null };
            var fonts = new StringBuilder();
            var kids = new StringBuilder();

            foreach (var font in Fonts)
            {
                objects.Add(string.Format("<< /Type /Font /Subtype /Type1 /BaseFont /{0} /Encoding /WinAnsiEncoding >>", font.BaseFont));
                fonts.AppendFormat("/{0} {1} 0 R ", font.ResourceName, objects.Count);
            }

            objects[2] = "<< /Font << " + fonts + ">> >>";

            foreach (var page in Pages)
            {
                var index = objects.Count;
                var contents = new StringBuilder();

                objects.Add(null);
                kids.AppendFormat("{0} 0 R ", index + 1);

                foreach (var content in page.Contents)
                {
                    var stream = content.ToString();
                    objects.Add(string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", stream.Length, stream));
                    contents.AppendFormat("{0} 0 R ", objects.Count);
                }

                objects[index] = string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources 3 0 R /Contents [{2}] >>", Real(paper.Width), Real(paper.Height), contents);
            }

            objects[1] = string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids, Pages.Count);

            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                var xref = new StringBuilder();

                Write(file, "%PDF-1.4\n");

                for (var i = 0; i < objects.Count; i++)
                {
                    xref.AppendFormat("{0:D10} 00000 n \n", file.Position);
                    Write(file, string.Format("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]));
                }

                Write(file, string.Format("xref\n0 {0}\n0000000000 65535 f \n{1}trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{2}\n%%EOF\n", objects.Count + 1, xref, file.Position));
            }
        }

        /// <summary>
        /// Nothing is held open: CreateFile writes the whole file at once.
        /// </summary>
        public void Dispose()
        {
        }

        internal static string Real(double Value)
        {
            return Value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static void Write(Stream Stream, string Text)
        {
            var bytes = Encoding.ASCII.GetBytes(Text);
            Stream.Write(bytes, 0, bytes.Length);
        }
    }
}
