using Selvinex.Common;

namespace Selvinex.WPF
{
    /// <summary>
    /// Описывает аргументы события нажатия символьной кнопки и её время.
    /// </summary>
    public class WpfSymbolButtonClick : TimeEvent
    {
        /// <summary>
        /// Internal so only the symbol button itself raises this event.
        /// </summary>
        internal WpfSymbolButtonClick(WpfSymbolButton sender) : base(sender)
        {

        }
    }
}
