using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// A one-line text box in the brand colours.
    /// </summary>
    public class SelvinexTextBox : TextBox
    {
        /// <summary>
        /// False leaves out the frame, for a box that sits inside a frame of its own (a group box).
        /// </summary>
        public bool ShowBorder
        {
            get => BorderStyle != BorderStyle.None;
            set => BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
        }

        public SelvinexTextBox()
        {
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = new SelvinexColor(SelvinexColorBrandDye.PrimaryText).Color;
            ForeColor = SelvinexColor.TextColor(true, false).Color;
        }
    }
}
