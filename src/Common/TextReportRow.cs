using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Selvinex.Foreign.PdfFileWriter;

namespace Selvinex.Common
{
    #region TextReportRow

    /// <summary>
    /// Represents a row of text report.
    /// </summary>
    public class TextReportRow
    {
        #region Types

        /// <summary>
        /// All possible report row types.
        /// </summary>
        public enum RowType
        {
            /// <summary>
            /// Header rows repeat at the top of every PDF page. A First row always starts a new
            /// page, and Next rows continue the current one.
            /// </summary>
            Header,
            First,
            Next,
        }

        #endregion
        #region Properties

        /// <summary>
        /// Get row type.
        /// </summary>
        public RowType Type { get; private set; }

        /// <summary>
        /// Get items.
        /// </summary>
        public List<TextReportItem> Items { get; private set; }

        #endregion
        #region Public

        /// <summary>
        /// Instance TextReportRow.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="items">Columns.</param>
        public TextReportRow(RowType type, params TextReportItem[] items)
        {
            Type = type;
            // The items are copied into a new list, so later changes to the caller's array do not
            // affect the row.
            Items = new List<TextReportItem>();
            Items.AddRange(items);
        }

        /// <summary>
        /// Returns report text items.
        /// </summary>
        /// <returns>Returns array of table columns and font attributes.</returns>
        public TextReportItem[] GetItems()
        {
            // This returns a copy, while the list itself stays reachable through Items.
            return Items.ToArray();
        }

        #endregion
    }

    #endregion
    #region TextReportItem

    /// <summary>
    /// Represents report text item.
    /// </summary>
    public class TextReportItem
    {
        #region Properties

        /// <summary>
        /// Get or set text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Get or set indent in percent.
        /// </summary>
        public int Indent { get; private set; }

        /// <summary>
        /// Get or set ARGB color.
        /// </summary>
        public int Argb { get; private set; }

        /// <summary>
        /// Get or set bold style.
        /// </summary>
        public bool Bold { get; private set; }

        /// <summary>
        /// Get or set italic style.
        /// </summary>
        public bool Italic { get; private set; }

        #endregion
        #region Public

        /// <summary>
        /// Instance TextReportItem.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        /// <param name="bold">True for bold.</param>
        /// <param name="italic">True for italic.</param>
        public TextReportItem(
            string text,
            int indent,
            int argb,
            bool bold,
            bool italic)
        {
            // Nothing is validated here. Text may be null and then prints as empty in the PDF.
            // Indent is a percentage of content width. Argb includes alpha, so 0 is fully
            // transparent. The shorter constructors default to opaque black, indent 0 and regular
            // style.
            Text = text;
            Indent = indent;
            Argb = argb;
            Bold = bold;
            Italic = italic;
        }

        /// <summary>
        /// Instance TextReportItem.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        /// <param name="argb">ARGB color.</param>
        public TextReportItem(
            string text,
            int indent,
            int argb)
            : this(
                text,
                indent,
                argb,
                false,
                false)
        {
        }

        /// <summary>
        /// Instance TextReportItem.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="indent">Indent in percent.</param>
        public TextReportItem(
            string text,
            int indent)
            : this(
                text,
                indent,
                unchecked((int)0xFF000000))
        {
        }

        /// <summary>
        /// Instance TextReportItem.
        /// </summary>
        /// <param name="text">Text.</param>
        public TextReportItem(string text)
            : this(
                text,
                0)
        {
        }

        #endregion
    }

    #endregion
}
