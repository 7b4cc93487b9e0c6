// Replacement for the PDF File Writer library: a page of the document, holding its content streams.
using System.Collections.Generic;

namespace Selvinex.Foreign.PdfFileWriter
{
    /// <summary>
    /// Pages are added to the document in the order they are made, all of the document's paper size.
    /// </summary>
    public class PdfPage
    {
        internal PdfDocument Document { get; private set; }
        internal List<PdfContents> Contents { get; private set; }

        public PdfPage(PdfDocument Document)
        {
            this.Document = Document;
            Contents = new List<PdfContents>();
            Document.Pages.Add(this);
        }
    }
}
