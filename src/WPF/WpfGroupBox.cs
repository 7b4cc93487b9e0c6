/*
 * Group box whose header is the text Text.
 */
using System.Windows.Controls;

namespace Selvinex.WPF
{
    /// <summary>
    /// Group box with a caption
    /// </summary>
    public class WpfGroupBox : GroupBox
    {
        /// <summary>
        /// Caption shown in the header
        /// </summary>
        public string Text
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }
}
