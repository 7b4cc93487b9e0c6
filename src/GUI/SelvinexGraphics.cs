using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.GUI
{
  /// <summary>
  /// Draws branded boxes and text on a given Graphics. The font is loaded once from an embedded
  /// resource for all instances.
  /// </summary>
  public class SelvinexGraphics
  {
    /// <summary>
    /// Held for the life of the process: the family and fonts taken from it live only as long as
    /// the collection.
    /// </summary>
    private static PrivateFontCollection collection;
    public static readonly FontFamily FONT_FAMILY = LoadFont();
    public static readonly Font STANDARD_FONT = new Font(FONT_FAMILY, 13, FontStyle.Regular, GraphicsUnit.Pixel);
    /// <summary>
    /// Line height of the 13 px font, measured on the font's own name as sample text.
    /// </summary>
    public static readonly int FONT_HEIGHT = TextRenderer.MeasureText(STANDARD_FONT.Name, STANDARD_FONT).Height;

    private Graphics graphics;

    public SelvinexGraphics(Graphics graphics)
    {
      this.graphics = graphics;
    }

    public void Clear(SelvinexColorBrandDye dye)
    {
      graphics.Clear(new SelvinexColor(dye).Color);
    }

    public void Clear()
    {
      Clear(SelvinexColorBrandDye.LayoutAzure);
    }

    /// <summary>
    /// Traces clockwise from the top edge; radius1 to radius4 are the top-left, top-right,
    /// bottom-right and bottom-left corners. A zero radius skips its arc, so the straight lines
    /// meet at a square corner. Example: 100x40 at the origin with radius 8 has a top line from x 8
    /// to 92 and a top-right arc in a 16x16 square at x 84.
    /// </summary>
    private GraphicsPath CreateBox(RectangleF rectangle, float radius1, float radius2, float radius3, float radius4)
    {
      var path = new GraphicsPath();

      path.AddLine(rectangle.X + radius1, rectangle.Y, rectangle.X + rectangle.Width - radius2, rectangle.Y);
      if (radius2 != 0) path.AddArc(rectangle.X + rectangle.Width - (radius2 * 2), rectangle.Y, radius2 * 2, radius2 * 2, 270, 90);

      path.AddLine(rectangle.X + rectangle.Width, rectangle.Y + radius2, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height - radius3);
      if (radius3 != 0) path.AddArc(rectangle.X + rectangle.Width - (radius3 * 2), rectangle.Y + rectangle.Height - (radius3 * 2), radius3 * 2, radius3 * 2, 0, 90);

      path.AddLine(rectangle.X + rectangle.Width - radius3, rectangle.Y + rectangle.Height, rectangle.X + radius4, rectangle.Y + rectangle.Height);
      if (radius4 != 0) path.AddArc(rectangle.X, rectangle.Y + rectangle.Height - radius4 * 2, radius4 * 2, radius4 * 2, 90, 90);

      path.AddLine(rectangle.X, rectangle.Y + rectangle.Height - radius4, rectangle.X, rectangle.Y + radius1);
      if (radius1 != 0) path.AddArc(rectangle.X, rectangle.Y, radius1 * 2, radius1 * 2, 180, 90);

      // The last arc ends where the top line starts; closing joins them.
      path.CloseFigure();

      return path;
    }

    public void DrawBox(RectangleF rectangle, SelvinexColor background, SelvinexColor border, float radius1, float radius2, float radius3, float radius4)
    {
      using (var path = CreateBox(rectangle, radius1, radius2, radius3, radius4))
        using (var brush = new SolidBrush(background.Color))
        {
          // Fill comes before the outline so the border is drawn on top.
          graphics.FillPath(brush, path);

          using (var pen = new Pen(border.Color))
          {
            graphics.DrawPath(pen, path);
          }
        }
    }

    public void DrawBox(RectangleF rectangle, SelvinexColor background, SelvinexColor border, float radius)
    {
      DrawBox(rectangle, background, border, radius, radius, radius, radius);
    }

    public void DrawFrame(RectangleF rectangle, SelvinexColor border, DashStyle dash, float radius1, float radius2, float radius3, float radius4)
    {
      using (var path = CreateBox(rectangle, radius1, radius2, radius3, radius4))
        using (var pen = new Pen(border.Color))
        {
          pen.DashStyle = dash;
          graphics.DrawPath(pen, path);
        }
    }

    public void DrawFrame(RectangleF rectangle, SelvinexColor border, DashStyle dash, float radius)
    {
      DrawFrame(rectangle, border, dash, radius, radius, radius, radius);
    }

    public void FillFrame(RectangleF rectangle, SelvinexColor background, float radius1, float radius2, float radius3, float radius4)
    {
      using (var path = CreateBox(rectangle, radius1, radius2, radius3, radius4))
        using (var brush = new SolidBrush(background.Color))
        {
          graphics.FillPath(brush, path);
        }
    }

    public void FillFrame(RectangleF rectangle, SelvinexColor background, float radius)
    {
      FillFrame(rectangle, background, radius, radius, radius, radius);
    }

    public void DrawText(string text, SelvinexColor color, ContentAlignment alignment, PointF point)
    {
      // Measured with TextRenderer, the same renderer that draws, so alignment offsets match the
      // drawn size.
      var size = (SizeF)TextRenderer.MeasureText(text, STANDARD_FONT);

      // Left and Top need no shift. Example: MiddleCenter with 60x16 text at (100,50) starts at
      // (70,42).
      switch (alignment)
      {
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          point.X -= size.Width / 2;
          break;

        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
          point.X -= size.Width;
          break;
      }

      switch (alignment)
      {
        case ContentAlignment.MiddleLeft:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleRight:
          point.Y -= size.Height / 2;
          break;

        case ContentAlignment.BottomLeft:
        case ContentAlignment.BottomCenter:
        case ContentAlignment.BottomRight:
          point.Y -= size.Height;
          break;
      }


      // Drawn one pixel right and down from the aligned point. NoPrefix prints '&' as itself
      // instead of as a mnemonic.
      TextRenderer.DrawText(graphics, text, STANDARD_FONT, new Rectangle((int)point.X + 1, (int)point.Y + 1, (int)size.Width, (int)size.Height), color.Color, TextFormatFlags.NoPrefix);
    }

    public void DrawText(string text, SelvinexColor color, ContentAlignment alignment, RectangleF rectangle, bool wrap)
    {
      // Wrapping breaks at words; otherwise overflow ends in an ellipsis. TopLeft adds no flags
      // because left and top are the defaults.
      var format = TextFormatFlags.NoPrefix | (wrap ? TextFormatFlags.WordBreak : TextFormatFlags.EndEllipsis);

      if (alignment == ContentAlignment.TopCenter) format |= TextFormatFlags.HorizontalCenter;
      else if (alignment == ContentAlignment.TopRight) format |= TextFormatFlags.Right;
      else if (alignment == ContentAlignment.MiddleLeft) format |= TextFormatFlags.VerticalCenter;
      else if (alignment == ContentAlignment.MiddleCenter) format |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
      else if (alignment == ContentAlignment.MiddleRight) format |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
      else if (alignment == ContentAlignment.BottomLeft) format |= TextFormatFlags.Bottom;
      else if (alignment == ContentAlignment.BottomCenter) format |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
      else if (alignment == ContentAlignment.BottomRight) format |= TextFormatFlags.Bottom | TextFormatFlags.Right;

      // Only x is shifted by one pixel here, unlike the point overload.
      TextRenderer.DrawText(graphics, text, STANDARD_FONT, new Rectangle((int)rectangle.X + 1, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height), color.Color, format);
    }

    private static FontFamily LoadFont()
    {
      var type = typeof(SelvinexGraphics);
      var data = new Byte[0];

      // The font is an embedded resource in this type's namespace: "Selvinex.GUI.SelvinexGraphics"
      // becomes "Selvinex.GUI.SelvinexFont.ttf".
      using (var stream = Utils.FindResource(Assembly.GetAssembly(type), type.FullName.Replace(type.Name, "SelvinexFont.ttf")))
      {
        data = new Byte[stream.Length];
        stream.Read(data, 0, data.Length);
      }

      var ptr = Marshal.AllocCoTaskMem(data.Length);

      Marshal.Copy(data, 0, ptr, data.Length);

      collection = new PrivateFontCollection();

      var fontCount = UInt32.MinValue;

      // Registering the font with GDI as well lets TextRenderer, which draws through GDI, use it
      // along with GDI+.
      Gdi32.AddFontMemResourceEx(ptr, (UInt32)data.Length, IntPtr.Zero, ref fontCount);
      collection.AddMemoryFont(ptr, data.Length);

      // The memory is never freed: the static collection reads the font from it until the
      // collection itself is finalized, which can be after ProcessExit.

      // The first family in the font file is used; its installed copy is taken where there is one,
      // as Mono's libgdiplus cannot measure or draw a family from a private collection.
      return Array.Find(new InstalledFontCollection().Families, i => i.Name == collection.Families[0].Name) ?? collection.Families[0];
    }
  }
}
