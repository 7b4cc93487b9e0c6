using System.Drawing;
using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// Base for wizard dialogs: paints a lavender band at a fixed offset from the top and one flush
    /// with the bottom, each with a dark gray line on its inner edge.
    /// </summary>
    public class WizardForm : SelvinexForm
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            const int ARIB_TOP_VERTICAL_POSITION = 100;
            // Bands are 56 pixels tall; the top band spans y 100 to 155, and its line sits at y
            // 156.
            const int ARIB_BAR_HEIGHT = 56;
            #region lavender top bar
            // Passing Enabled lets the colours dim while the window is disabled.
            SolidBrush barBrush = new SolidBrush(
                new SelvinexColor(SelvinexColorBrandDye.LayoutLavender, Enabled).Color);
            try {
                // draw arib top bar
                e.Graphics.FillRectangle(barBrush,
                    0,
                    ARIB_TOP_VERTICAL_POSITION,
                    ClientRectangle.Width - 1,
                    ARIB_BAR_HEIGHT);

                // draw arib bottom bar
                e.Graphics.FillRectangle(barBrush,
                    0,
                    ClientRectangle.Height - 1 - ARIB_BAR_HEIGHT,
                    ClientRectangle.Width - 1,
                    ARIB_BAR_HEIGHT);
            }
            finally {
                // GDI brushes and pens hold native handles, so they are disposed even if drawing
                // throws.
                barBrush.Dispose();
            }
            #endregion
            #region top border line
            // The lines share the bands' offsets, so changing either constant moves both lines
            // too.
            Pen linePen = new Pen(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkGray, Enabled).Color);
            try {
                // top line
                e.Graphics.DrawLine(linePen,
                    0,
                    ARIB_TOP_VERTICAL_POSITION + ARIB_BAR_HEIGHT,
                    ClientRectangle.Width - 1,
                    ARIB_TOP_VERTICAL_POSITION + ARIB_BAR_HEIGHT);

                // bottom line
                e.Graphics.DrawLine(linePen,
                    0,
                    ClientRectangle.Height - 1 - ARIB_BAR_HEIGHT,
                    ClientRectangle.Width - 1,
                    ClientRectangle.Height - 1 - ARIB_BAR_HEIGHT);
            }
            finally {
                linePen.Dispose();
            }
            #endregion
        }
    }
}
