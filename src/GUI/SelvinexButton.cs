using System.Drawing;
using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// A flat button of fixed size in one of the brand colours that closes its form with the given
    /// result. Dark schemes get white text, the light ones (Azure, Lavender) dark text.
    /// </summary>
    public class SelvinexButton : Button
    {
        public const int WIDTH = 96;
        public const int HEIGHT = 28;

        public SelvinexButton(string text, DialogResult result, SelvinexButtonColorScheme scheme)
        {
            var color = new SelvinexColor((SelvinexColorBrandDye)scheme).Color;

            Text = text;
            DialogResult = result;
            Size = new Size(WIDTH, HEIGHT);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = new SelvinexColor(SelvinexColor.BORDER_DYE).Color;
            BackColor = color;
            ForeColor = SelvinexColor.TextColor(true, color.GetBrightness() < 0.5f).Color;
        }
    }
}
