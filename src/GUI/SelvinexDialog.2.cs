using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Selvinex.Common;

namespace Selvinex.GUI
{
	/// <summary>
	/// Modal message box with localized buttons and an optional drawn icon; built only through the
	/// static Create and Show helpers.
	/// </summary>
	public class SelvinexDialog : SelvinexForm
	{
		private const int INDENT = 12;
		private const int PICTURE = 48;

		private string text;
		private SelvinexDialogPicture picture;
		private SelvinexButton[] buttons;
		
		/// <summary>
		/// button is the index of the button that gets TabIndex 0 and so the initial focus; it is
		/// taken modulo the button count, so any byte value is accepted. buttons must hold at least
		/// one button, and all are assumed to share the first one's size.
		/// </summary>
		private SelvinexDialog(string text, string caption, Control control, byte button, SelvinexDialogPicture picture, SelvinexButton[] buttons)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			
			Text = caption;
			this.text = text;
			this.picture = picture;
			
			// Without an owner control, the dialog sizes and centres itself on the screen that
			// holds the mouse cursor.
			var screen = control == null ? Screen.FromPoint(Cursor.Position) : Screen.FromControl(control);
			// Text is first wrapped at 60% of the screen width; for example, a 1920 px screen
			// gives a 1152 px limit.
			var size = TextRenderer.MeasureText(text, SelvinexGraphics.STANDARD_FONT, new Size((int)(screen.Bounds.Width * 0.6), int.MaxValue), TextFormatFlags.WordBreak);
			// While the text block is more than 20 times wider than tall, it is wrapped again at
			// 80% of its current width, so long single-line messages become narrower and taller.
			// The Height check prevents a division by zero for empty text.
			while (size.Height > 0 && size.Width / size.Height > 20)
			{
				var narrower = TextRenderer.MeasureText(text, SelvinexGraphics.STANDARD_FONT, new Size((int)(size.Width * 0.8), int.MaxValue), TextFormatFlags.WordBreak);
				if (narrower.Width >= size.Width)
				{
					break;
				}
				size = narrower;
			}
			// Adds 12 px margins on both sides, plus the icon width and a 12 px gap when an icon
			// is shown.
			size.Width += (picture == SelvinexDialogPicture.None ? 0 : (PICTURE + 12)) + 2 * 12;
			// Height is at least 48 px so the icon fits, plus one spare font line, the button row
			// and three 12 px gaps.
			size.Height = Math.Max(48, size.Height + SelvinexGraphics.FONT_HEIGHT) + buttons[0].Height + 3 * 12;
			
			// Always leaves room for one more button than there are, so the button row never
			// touches the edges.
			ClientSize = new Size(Math.Max((buttons.Length + 1) * buttons[0].Width, size.Width), size.Height);

			// The buttons field is assigned inside the loop header; OnPaint and Dispose rely on it
			// being set.
			for (var i = 0; i < (this.buttons = buttons).Length;)
			{
				// The buttons are centred as a group with 6 px gaps. For example, two 80 px
				// buttons in a 300 px client area start at (300 - 160 - 6) / 2 = 67 and 67 + 86 =
				// 153.
				buttons[i].Location = new Point((ClientSize.Width - buttons[0].Width * buttons.Length - (buttons.Length - 1) * 6) / 2 + (buttons[i].Width + 6) * i,
					ClientSize.Height - buttons[i].Height - INDENT);
				// Tab order rotates so that buttons[button % n] comes first. For example, button =
				// 1 with Yes/No gives No TabIndex 0 and Yes TabIndex 1.
				buttons[button++ % buttons.Length].TabIndex = i;
				Controls.Add(buttons[i]);
				// Escape maps to Cancel if one exists, otherwise to No, otherwise to the first
				// button.
				if (CancelButton == null || (buttons[i].DialogResult == DialogResult.No && CancelButton.DialogResult != DialogResult.Cancel) || buttons[i].DialogResult == DialogResult.Cancel)
				{
					CancelButton = buttons[i];
				}
				++i;
			}

			// The position is set by hand because Width and Height are already final here.
			StartPosition = FormStartPosition.Manual;
			// With an owner control, the dialog centres on that control's screen rectangle instead
			// of the whole screen.
			var bounds = control == null ? screen.Bounds : new Rectangle(control.PointToScreen(Point.Empty), control.Size);
			Left = bounds.Left + (bounds.Width - Width) / 2;
			Top = bounds.Top + (bounds.Height - Height) / 2;
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			var graphics = new SelvinexGraphics(e.Graphics);
			graphics.Clear();
			
			// Text starts to the right of the icon column when an icon is drawn.
			var offset = picture == SelvinexDialogPicture.None ? new Point(12, 12) : new Point(12 + PICTURE + INDENT, INDENT);
			// The text area ends above the button row and its two 12 px gaps.
			var bounds = new Rectangle(offset, new Size(ClientSize.Width - offset.X - INDENT, ClientSize.Height - offset.Y - buttons[0].Height - 2 * INDENT));
			graphics.DrawText(text, SelvinexColor.TextColor(true, false), ContentAlignment.MiddleLeft, bounds, true);

			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			
			// The icon rectangle is centred vertically against the text area, reusing the text
			// bounds height before they are replaced.
			bounds = new Rectangle(12, 12 + (bounds.Height - PICTURE) / 2, PICTURE, PICTURE);
			if (picture == SelvinexDialogPicture.Info)
			{
				using (var brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.PrimaryDarkBlue).Color))
				{
					e.Graphics.FillEllipse(brush, bounds);
				}
				
				var color = SelvinexColor.TextColor(true, true);
				using (var pen = new Pen(color.Color, 8))
				{
					// Icon strokes are 8 px wide and use offsets tuned for the 48 px PICTURE size;
					// changing PICTURE would distort the glyphs.
					e.Graphics.DrawLine(pen, bounds.X + bounds.Width / 2, bounds.Y + 6, bounds.X + bounds.Width / 2, bounds.Y + 14);
					e.Graphics.DrawLines(pen, new[] 
					{
						new Point(bounds.X + bounds.Width / 2, bounds.Y + 18), new Point(bounds.X + bounds.Width / 2, bounds.Y + 20),
						new Point(bounds.X + bounds.Width / 2 - 4, bounds.Y + bounds.Height - 13),
						new Point(bounds.X + bounds.Width / 2 + 4, bounds.Y + bounds.Height - 13), new Point(bounds.X + bounds.Width / 2, bounds.Y + 20)
					});
				}
			}
			else if (picture == SelvinexDialogPicture.Question)
			{
				using (var brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryDeepGreen).Color))
				{
					e.Graphics.FillEllipse(brush, bounds);
				}
				
				var color = SelvinexColor.TextColor(true, true);
				using (var pen = new Pen(color.Color, 8))
				{
					e.Graphics.DrawLines(pen, new[] 
					{
						new Point(bounds.X + bounds.Width / 2 - 6, bounds.Y + 22), new Point(bounds.X + bounds.Width / 2 - 9, bounds.Y + 14),
						new Point(bounds.X + bounds.Width / 2 + 8, bounds.Y + 14), new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 22),
						new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 18)
					});
					e.Graphics.DrawLine(pen, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 14, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 6);
				}
			}
			else if (picture == SelvinexDialogPicture.Warning)
			{
				using (var brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkOrange).Color))
				{
					e.Graphics.FillEllipse(brush, bounds);
				}
				
				var color = SelvinexColor.TextColor(true, true);
				using (var pen = new Pen(color.Color, 8))
				{
					e.Graphics.DrawLines(pen, new[] 
					{
						new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 20), new Point(bounds.X + bounds.Width / 2 - 4, bounds.Y + 13),
						new Point(bounds.X + bounds.Width / 2 + 4, bounds.Y + 13), new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 20),
						new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 18)
					});
					e.Graphics.DrawLine(pen, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 14, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height - 6);
				}
			}
			else if (picture == SelvinexDialogPicture.Error)
			{
				using (var brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryMaroon).Color))
				{
					e.Graphics.FillEllipse(brush, bounds);
				}
				
				var color = SelvinexColor.TextColor(true, true);
				using (var pen = new Pen(color.Color, 8))
				{
					// The cross is inset by INDENT on every side of the circle.
					e.Graphics.DrawLine(pen, bounds.X + INDENT, bounds.Y + INDENT, bounds.X + bounds.Width - INDENT, bounds.Y + bounds.Height - INDENT);
					e.Graphics.DrawLine(pen, bounds.X + INDENT, bounds.Y + bounds.Height - INDENT, bounds.X + bounds.Width - INDENT, bounds.Y + INDENT);
				}
			}
			// A thin outline is drawn around every icon after its glyph.
			if (picture != SelvinexDialogPicture.None)
			{
				using (var pen = new Pen(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkGray).Color))
				{
					e.Graphics.DrawEllipse(pen, bounds);
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The dialog owns the buttons passed to it and disposes them along with itself.
				Array.ForEach(buttons, i => i.Dispose());
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// A single OK button; with one button the button index is always 0.
		/// </summary>
		private static SelvinexDialog CreateOk(string text, string caption, Control control, SelvinexDialogPicture picture)
		{
			var buttons = new[]
			{
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonOk), DialogResult.OK, SelvinexButtonColorScheme.Azure)
			};
			
			return new SelvinexDialog(text, caption, control, 0, picture, buttons);
		}
		private static void ShowOk(string text, string caption, Control control, SelvinexDialogPicture picture)
		{
			using (var dialog = CreateOk(text, caption, control, picture))
			{
				dialog.ShowDialog();
			}
		}
		
		public static void ShowOk(string text, string caption, Control control)
		{
			ShowOk(text, caption, control, SelvinexDialogPicture.None);
		}
		public static void ShowOkInfo(string text, string caption, Control control)
		{
			ShowOk(text, caption, control, SelvinexDialogPicture.Info);
		}
		public static void ShowOkInfo(string text, string caption)
		{
			ShowOkInfo(text, caption, null);
		}
		public static void ShowOkWarning(string text, string caption, Control control)
		{
			ShowOk(text, caption, control, SelvinexDialogPicture.Warning);
		}
		public static void ShowOkWarning(string text, string caption)
		{
			ShowOkWarning(text, caption, null);
		}
		public static void ShowOkError(string text, string caption, Control control)
		{
			ShowOk(text, caption, control, SelvinexDialogPicture.Error);
		}
		public static void ShowOkError(string text, string caption)
		{
			ShowOkError(text, caption, null);
		}
		
		private static SelvinexDialog CreateOkCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			var buttons = new[]
			{
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonOk), DialogResult.OK, SelvinexButtonColorScheme.Azure),
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonCancel), DialogResult.Cancel, SelvinexButtonColorScheme.Azure)
			};
			
			return new SelvinexDialog(text, caption, control, button, picture, buttons);
		}
		/// <summary>
		/// The caller receives an undisposed dialog and must dispose it after showing it.
		/// </summary>
		public static SelvinexDialog CreateOkCancelWarning(string text, string caption, Control control, byte button)
		{
			return CreateOkCancel(text, caption, control, button, SelvinexDialogPicture.Warning);
		}
		/// <summary>
		/// Returns the DialogResult of the button pressed, or Cancel when the dialog is closed by
		/// Escape or the close box.
		/// </summary>
		private static DialogResult ShowOkCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			using (var dialog = CreateOkCancel(text, caption, control, button, picture))
			{
				return dialog.ShowDialog();
			}
		}
		public static DialogResult ShowOkCancelWarning(string text, string caption, Control control, byte button)
		{
			return ShowOkCancel(text, caption, control, button, SelvinexDialogPicture.Warning);
		}
		
		private static SelvinexDialog CreateYesNo(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			var buttons = new[]
			{
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonYes), DialogResult.Yes, SelvinexButtonColorScheme.Azure),
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonNo), DialogResult.No, SelvinexButtonColorScheme.Azure)
			};
			
			return new SelvinexDialog(text, caption, control, button, picture, buttons);
		}
		public static SelvinexDialog CreateYesNoQuestion(string text, string caption, Control control, byte button)
		{
			return CreateYesNo(text, caption, control, button, SelvinexDialogPicture.Question);
		}
		public static SelvinexDialog CreateYesNoWarning(string text, string caption, Control control, byte button)
		{
			return CreateYesNo(text, caption, control, button, SelvinexDialogPicture.Warning);
		}
		private static DialogResult ShowYesNo(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			using (var dialog = CreateYesNo(text, caption, control, button, picture))
			{
				return dialog.ShowDialog();
			}
		}
		public static DialogResult ShowYesNoQuestion(string text, string caption, Control control, byte button)
		{
			return ShowYesNo(text, caption, control, button, SelvinexDialogPicture.Question);
		}
		public static DialogResult ShowYesNoWarning(string text, string caption, Control control, byte button)
		{
			return ShowYesNo(text, caption, control, button, SelvinexDialogPicture.Warning);
		}
		
		private static SelvinexDialog CreateYesNoCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			var buttons = new[]
			{
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonYes), DialogResult.Yes, SelvinexButtonColorScheme.Azure),
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonNo), DialogResult.No, SelvinexButtonColorScheme.Azure),
				new SelvinexButton(Localizer.GetString(LocalizerCaption.ButtonCancel), DialogResult.Cancel, SelvinexButtonColorScheme.Azure)
			};
			
			return new SelvinexDialog(text, caption, control, button, picture, buttons);
		}
		private static DialogResult ShowYesNoCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			using (var dialog = CreateYesNoCancel(text, caption, control, button, picture))
			{
				return dialog.ShowDialog();
			}
		}
	}
}
