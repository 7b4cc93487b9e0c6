/*
 * Holds one ticker line, made of the text stamped with its time to the millisecond and ended by a
 * newline, together with the dye it is shown in.
 */
using System;

namespace Selvinex.GUI
{
    class SelvinexTickerEntry
    {
        #region PROPERTIES

        public string Text { get; private set; }

        public SelvinexColorBrandDye Dye { get; private set; }

        #endregion

        public SelvinexTickerEntry(string text, SelvinexColorBrandDye dye, DateTime time)
        {
            Text = string.Format("{0:HH:mm:ss.fff}        {1}\n", time, text);
            Dye = dye;
        }
    }
}
