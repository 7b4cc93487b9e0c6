using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// Base of the branded windows: azure background and dark text, which the controls placed on it
    /// take over. The embedded font is drawn where a form paints its own text (SelvinexGraphics).
    /// </summary>
    public class SelvinexForm : Form
    {
        public SelvinexForm()
        {
            BackColor = new SelvinexColor(SelvinexColor.BACKGROUND_DYE).Color;
            ForeColor = SelvinexColor.TextColor(true, false).Color;
        }
    }
}
