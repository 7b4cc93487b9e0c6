/*
 * Click event record that passes the clicked WpfButton to the TimeEvent base constructor.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Selvinex.WPF
{
    public class WpfButtonClick : Selvinex.Common.TimeEvent
    {
        /// <summary>
        /// Internal, so only code in this assembly can create one.
        /// </summary>
        internal WpfButtonClick(WpfButton sender) : base(sender)
        {
        }
    }
}
