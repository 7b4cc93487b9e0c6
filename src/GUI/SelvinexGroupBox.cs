using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Selvinex.GUI
{
    /// <summary>
    /// A labelled frame: a lavender caption band over a white body, with rounded corners and a dark
    /// gray outline. Both dim while the box is disabled.
    /// </summary>
    public class SelvinexGroupBox : GroupBox
    {
        private const float RADIUS = 4;
        private const int CAPTION_HEIGHT = 20;

        public SelvinexGroupBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = new SelvinexColor(SelvinexColorBrandDye.PrimaryText).Color;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = new SelvinexGraphics(e.Graphics);
            var frame = new RectangleF(0, 0, Width - 1, Height - 1);

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.Clear(SelvinexColor.BACKGROUND_DYE);
            graphics.DrawBox(frame, new SelvinexColor(SelvinexColorBrandDye.PrimaryText, Enabled), new SelvinexColor(SelvinexColor.BORDER_DYE, Enabled), RADIUS);
            graphics.FillFrame(new RectangleF(1, 1, Width - 3, CAPTION_HEIGHT - 1), new SelvinexColor(SelvinexColorBrandDye.LayoutLavender, Enabled), RADIUS, RADIUS, 0, 0);
            graphics.DrawText(Text, SelvinexColor.TextColor(Enabled, false), ContentAlignment.MiddleLeft, new RectangleF(4, 1, Width - 8, CAPTION_HEIGHT - 1), false);
        }
    }
}
