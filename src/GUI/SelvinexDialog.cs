/*
 * Builds and shows modal message dialogs whose text, painted icon and button row are laid out in
 * the private constructor. Private Create* helpers build the button array for OK, OK/Cancel or
 * Yes/No. Show* helpers wrap creation in a using block around ShowDialog and return the
 * DialogResult where there is a choice. The constructor sizes the client area from the measured
 * text, sets tab order and the cancel button, and centres the window on the parent control or on
 * the screen under the cursor. OnPaint draws from the stored text, picture and buttons, and
 * Dispose disposes the buttons.
 */
using Selvinex.Common;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Selvinex.GUI
{
	/// <summary>
	/// Represents some <see cref="SelvinexForm"/> dialog.
	/// </summary>
	public class SelvinexDialog : SelvinexForm
	{
		/// <summary>
		/// This is the margin around the text, the icon and the button row; OnPaint uses the same
		/// value, so painting and layout agree.
		/// </summary>
		private const int INDENT	= 12;
		/// <summary>
		/// This is the side length of the square icon, and also the minimum height reserved for the
		/// content above the buttons.
		/// </summary>
		private const int PICTURE	= 48;

		/// <summary>
		/// The message is kept here because OnPaint draws it directly rather than through a label
		/// control.
		/// </summary>
		private readonly string					text;
		private readonly SelvinexDialogPicture	picture;
		/// <summary>
		/// The layout sizes the row from buttons[0], so the array must not be empty; OnPaint and
		/// Dispose also read this field.
		/// </summary>
		private readonly SelvinexButton[]			buttons;

		/// <summary>
		/// button chooses which entry gets TabIndex 0. control chooses both the screen used to cap
		/// the text width and the rectangle the dialog is centred on.
		/// </summary>
		private SelvinexDialog(string text, string caption, Control control, byte button, SelvinexDialogPicture picture, SelvinexButton[] buttons)
		{
			// set up the window:
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			// The caption becomes the window title, while the message goes to the field and is
			// painted later.
			Text = caption;
			this.text = text;
			this.picture = picture;
			// decide whether to display on the primary screen or the screen the control belongs to:
			Screen screen = control == null ? Screen.FromPoint(Cursor.Position) : Screen.FromControl(control);
			// measure text rectangle:
			Size size = TextRenderer.MeasureText(text, SelvinexGraphics.STANDARD_FONT, new Size((int)(screen.Bounds.Width * 0.6), int.MaxValue), TextFormatFlags.WordBreak);
			// constrain the width so not every single wors stands alone in its story:
			while (size.Height > 0 && size.Width / size.Height > 20)
			{
				// While the text block is more than 20 times as wide as tall (integer division),
				// it is measured again at 80% of its current width. For example a 1000 × 20 block
				// is tried at 800, and if it wraps to about 800 × 40 the ratio falls to 20 and the
				// loop ends. The first measure caps the width at 60% of the chosen screen. The
				// Height > 0 test keeps an empty measurement from dividing by zero.
				Size narrower = TextRenderer.MeasureText(text, SelvinexGraphics.STANDARD_FONT, new Size((int)(size.Width * 0.8), int.MaxValue), TextFormatFlags.WordBreak);
				if (narrower.Width >= size.Width)
				{
					// Without this exit, text that cannot wrap any narrower, such as one long
					// word, would repeat the loop for ever.
					break;
				}
				size = narrower;
			}
			// extend the size for the buttons and the picture:
			size.Width += (picture == SelvinexDialogPicture.None ? 0 : 60) + INDENT * 2;
			// Content height is the text plus one extra font line, but never less than the
			// 48-pixel icon. Below it come the button row and three margins. The 60 added to the
			// width above matches OnPaint's text offset of 72 = 12 + 60.
			size.Height = Math.Max(PICTURE, size.Height + SelvinexGraphics.FONT_HEIGHT) + buttons[0].Height + INDENT * 3;
			// set up the client size in relation to the location of the buttons:
			ClientSize = new Size(Math.Max(((1 + buttons.Length) * buttons[0].Width), size.Width), size.Height);
			// add the buttons to the client area:
			for (int i = 0; i < (this.buttons = buttons).Length; ++i)
			{
				// The button group is centred horizontally with 6-pixel gaps and placed one margin
				// above the bottom edge. For example, a client width of 400 with two 100-pixel
				// buttons gives (400 - 200 - 6) / 2 = 97, so the buttons start at 97 and 203. The
				// buttons field is assigned in the loop condition.
				buttons[i].Location = new Point((ClientSize.Width - buttons[0].Width * buttons.Length - (buttons.Length - 1) * 6) / 2 + (buttons[i].Width + 6) * i, ClientSize.Height - buttons[i].Height - INDENT);
				// Buttons at index button, button + 1, and so on (modulo the count) receive
				// TabIndex 0, 1, and so on. With two buttons and button = 1, the second button
				// gets TabIndex 0 and the first gets 1.
				buttons[button++ % buttons.Length].TabIndex = i; // putting the accept button first
				Controls.Add(buttons[i]);
				// assign cancel button in case of no button, else in case of no button or the cancel button:
				if (CancelButton == null || ((buttons[i].DialogResult == DialogResult.No && CancelButton.DialogResult != DialogResult.Cancel) || (buttons[i].DialogResult == DialogResult.Cancel)))
				{
					// The first button becomes the cancel button by default. A Cancel button
					// always replaces it, and a No button replaces it unless the current one is
					// Cancel. So Escape yields OK for the OK dialog, Cancel for OK/Cancel and No
					// for Yes/No.
					CancelButton = buttons[i];
				}
			}
			// set the location to the center of the parent control:
			StartPosition = FormStartPosition.Manual;
			// Without a control, the dialog is centred on the full bounds of the screen under the
			// cursor chosen above. With a control, it is centred on that control's rectangle in
			// screen coordinates.
			Rectangle rectangle = control == null ? screen.Bounds : new Rectangle(control.PointToScreen(new Point(0, 0)), control.Size);
			Left = rectangle.Left + (rectangle.Width - Width) / 2;
			// Width and Height already include the border from the ClientSize set above. There is
			// no clamping, so a dialog larger than the control extends past its edges equally on
			// both sides.
			Top = rectangle.Top + (rectangle.Height - Height) / 2;
		}

		/// <inheritdoc cref="Control.OnPaint(PaintEventArgs)"/>
		protected override void OnPaint(PaintEventArgs e)
		{
			SelvinexGraphics graphics = new SelvinexGraphics(e.Graphics);

			// draw background:
			graphics.Clear();

			// draw text:
			Point location = picture == SelvinexDialogPicture.None ? new Point(INDENT, INDENT) : new Point(72, INDENT);
			// The text fills the area right of the icon (or from the margin when there is none)
			// down to one margin above the button row.
			Rectangle rectangle = new Rectangle(location, new Size(ClientSize.Width - location.X - INDENT, ClientSize.Height - location.Y - buttons[0].Height - INDENT * 2));
			graphics.DrawText(text, SelvinexColor.TextColor(true, false), ContentAlignment.MiddleLeft, rectangle, true);

			// draw icon:
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			// The icon square sits at the left margin, centred vertically within the text area.
			// For example, a 100-pixel-high text area puts its top at 12 + (100 - 48) / 2 = 38. It
			// is computed even without a picture but is then never drawn.
			rectangle = new Rectangle(INDENT, INDENT + (rectangle.Height - PICTURE) / 2, PICTURE, PICTURE);
			// Glyph coordinates below are offsets inside the 48-pixel square, drawn with an
			// 8-pixel pen in the inverted text colour.
			if (picture == SelvinexDialogPicture.Info)
			{
				// draw the blue circle:
				using (SolidBrush brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.PrimaryDarkBlue).Color))
				{
					e.Graphics.FillEllipse(brush, rectangle);
				}
				// draw the white, thick exclamation mark:
				using (Pen pen = new Pen(SelvinexColor.TextColor(true, true).Color, 8))
				{
					// This short stroke near the top is the dot of the sign.
					e.Graphics.DrawLine(pen, rectangle.X + (rectangle.Width / 2), rectangle.Y + 6, rectangle.X + (rectangle.Width / 2), rectangle.Y + 14);
					// A closed polyline runs from 20 down to an 8-pixel-wide base 13 above the
					// bottom and back, forming a tapering stem below the dot.
					e.Graphics.DrawLines
					(
						pen,
						new Point[]
						{
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + 18),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + 20),
							new Point(rectangle.X + (rectangle.Width / 2) - 4, rectangle.Y + rectangle.Height - 13),
							new Point(rectangle.X + (rectangle.Width / 2) + 4, rectangle.Y + rectangle.Height - 13),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + 20)
						}

					);
				}
			}
			else if (picture == SelvinexDialogPicture.Question)
			{
				// draw the green circle:
				using (SolidBrush brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryDeepGreen).Color))
				{
					e.Graphics.FillEllipse(brush, rectangle);
				}
				// draw the white, thick question mark:
				using (Pen pen = new Pen(SelvinexColor.TextColor(true, true).Color, 8))
				{
					// The hook starts lower left, rises to the top at 14, crosses right, slants
					// down to the centre and drops vertically. The separate line below is the dot.
					e.Graphics.DrawLines
					(
						pen,
						new Point[]
						{
							new Point(rectangle.X + (rectangle.Width / 2) - 6, rectangle.Y + 22),
							new Point(rectangle.X + (rectangle.Width / 2) - 9, rectangle.Y + 14),
							new Point(rectangle.X + (rectangle.Width / 2) + 8, rectangle.Y + 14),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 22),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 18)
						}
					);
					e.Graphics.DrawLine(pen, rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 14, rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 6);
				}
			}
			else if (picture == SelvinexDialogPicture.Warning)
			{
				// draw the orange circle:
				using (SolidBrush brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkOrange).Color))
				{
					e.Graphics.FillEllipse(brush, rectangle);
				}
				// draw the white, thick exclamation mark:
				using (Pen pen = new Pen(SelvinexColor.TextColor(true, true).Color, 8))
				{
					// This is the stem shape inverted: from 20 above the bottom up to an
					// 8-pixel-wide top at 13 and back, ending in a short stub. The line below is
					// the dot.
					e.Graphics.DrawLines
					(
						pen,
						new Point[]
						{
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 20),
							new Point(rectangle.X + (rectangle.Width / 2) - 4, rectangle.Y + 13),
							new Point(rectangle.X + (rectangle.Width / 2) + 4, rectangle.Y + 13),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 20),
							new Point(rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 18)
						}
					);
					e.Graphics.DrawLine(pen, rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 14, rectangle.X + (rectangle.Width / 2), rectangle.Y + rectangle.Height - 6);
				}
			}
			else if (picture == SelvinexDialogPicture.Error)
			{
				// draw the red circle:
				using (SolidBrush brush = new SolidBrush(new SelvinexColor(SelvinexColorBrandDye.SecondaryMaroon).Color))
				{
					e.Graphics.FillEllipse(brush, rectangle);
				}
				// draw the white, thick cross:
				using (Pen pen = new Pen(SelvinexColor.TextColor(true, true).Color, 8))
				{
					// Two diagonals, inset by the margin value from each corner, form the cross.
					e.Graphics.DrawLine(pen, rectangle.X + INDENT, rectangle.Y + INDENT, rectangle.X + rectangle.Width - INDENT, rectangle.Y + rectangle.Height - INDENT);
					e.Graphics.DrawLine(pen, rectangle.X + INDENT, rectangle.Y + rectangle.Height - INDENT, rectangle.X + rectangle.Width - INDENT, rectangle.Y + INDENT);
				}
			}
			// Every drawn icon gets a thin dark grey outline over its filled circle.
			if (picture != SelvinexDialogPicture.None)
			{
				using (Pen pen = new Pen(new SelvinexColor(SelvinexColorBrandDye.SecondaryDarkGray).Color))
				{
					e.Graphics.DrawEllipse(pen, rectangle);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The buttons are disposed explicitly before the base form's own cleanup runs.
				Array.ForEach(buttons, i => i.Dispose());
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Creates a dialog with just an OK button.
		/// </summary>
		private static SelvinexDialog CreateOk(string text, string caption, Control control, SelvinexDialogPicture picture)
		{
			// Index 0 puts the single OK button first in tab order, and it also becomes the cancel
			// button.
			return new SelvinexDialog
			(
				text,
				caption,
				control,
				0,
				picture,
				new SelvinexButton[]
				{
					new SelvinexButton(Localizer.GetString(Localizer.TEXT_BUTTON_OK), DialogResult.OK, SelvinexButtonColorScheme.Azure)
				}
			);
		}
		/// <summary>
		/// Shows a dialog with a certain picture and an OK button above all other application instances.
		/// </summary>
		/// <param name="picture">The none, signaling, info, question or warning picture to be drawn.</param>
		/// <param name="control">The parent control on which to center this form on. If none is assigned, the form is centered on the primary screen.</param>
		private static void ShowOk(string text, string caption, Control control, SelvinexDialogPicture picture)
		{
			// The using block disposes the dialog, and with it the buttons, once the modal loop
			// returns; the result is not read because there is only one choice.
			using (SelvinexDialog dialog = CreateOk(text, caption, control, picture))
			{
				dialog.ShowDialog();
			}
		}
		/// <summary>
		/// Shows a dialog containing a message with an OK button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		public static void ShowOk(string text, string caption, Control control) => ShowOk(text, caption, control, SelvinexDialogPicture.None);
		/// <summary>
		/// Shows a dialog containing an information with an OK button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		public static void ShowOkInfo(string text, string caption, Control control) => ShowOk(text, caption, control, SelvinexDialogPicture.Info);
		/// <summary>
		/// Shows a dialog containing an information with an OK button on the screen under the cursor.
		/// </summary>
		public static void ShowOkInfo(string text, string caption) => ShowOkInfo(text, caption, null);
		/// <summary>
		/// Shows a dialog containing a warning sign with an OK button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		public static void ShowOkWarning(string text, string caption, Control control) => ShowOk(text, caption, control, SelvinexDialogPicture.Warning);
		/// <summary>
		/// Shows a dialog containing a warning sign with an OK button on the screen under the cursor.
		/// </summary>
		public static void ShowOkWarning(string text, string caption) => ShowOkWarning(text, caption, null);
		/// <summary>
		/// Shows a dialog containing an error sign with an OK button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		public static void ShowOkError(string text, string caption, Control control) => ShowOk(text, caption, control, SelvinexDialogPicture.Error);
		/// <summary>
		/// Shows a dialog containing an error sign with an OK button on the screen under the cursor.
		/// </summary>
		public static void ShowOkError(string text, string caption) => ShowOkError(text, caption, null);


		/// <summary>
		/// Creates an Ok/Cancel dialog with either none picture or an information/question/warning picture.
		/// </summary>
		private static SelvinexDialog CreateOkCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			// OK is index 0 and Cancel is index 1, so button 0 puts OK first in tab order and
			// button 1 puts Cancel first. CreateOkCancelWarning hands this instance to its caller
			// undisposed, so the caller must dispose it.
			return new SelvinexDialog
			(
				text,
				caption,
				control,
				button,
				picture,
				new SelvinexButton[]
				{
					new SelvinexButton(Localizer.GetString(Localizer.TEXT_BUTTON_OK), DialogResult.OK, SelvinexButtonColorScheme.Azure),
					new SelvinexButton(Localizer.GetString(Localizer.TEXT_BUTTON_CANCEL), DialogResult.Cancel, SelvinexButtonColorScheme.Azure)
				}
			);
		}
		/// <summary>
		/// Creates a dialog with an warning picture and an Ok/Cancel button.
		/// </summary>
		public static SelvinexDialog CreateOkCancelWarning(string text, string caption, Control control, byte button) => CreateOkCancel(text, caption, control, button, SelvinexDialogPicture.Warning);
		/// <summary>
		/// Shows a dialog with a certain picture and an Ok/Cancel button above all other application instances.
		/// </summary>
		/// <param name="control">The parent control on which to center this form on. If none is assigned, the form is centered on the primary screen.</param>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		/// <param name="button">Assigns the button with the given value in focus. This value wraps around.</param>
		/// <param name="picture">The none, signaling, info, question or warning picture to be drawn.</param>
		private static DialogResult ShowOkCancel(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			DialogResult result;
			using (SelvinexDialog dialog = CreateOkCancel(text, caption, control, button, picture))
			{
				// The result is copied out before the using block disposes the dialog, then
				// returned.
				result = dialog.ShowDialog();
			}
			return result;
		}
		/// <summary>
		/// Shows a dialog for warning purposes with an Ok/Cancel button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		/// <param name="control">Is applied to the <see cref="SelvinexDialog"/> constructor. If none is assigned, an instance of this dialog will be shown on the primary screen.</param>
		/// <param name="button">Is applied to the <see cref="SelvinexDialog"/> constructor. Assigns the button with the given value in focus. This value wraps around.</param>
		public static DialogResult ShowOkCancelWarning(string text, string caption, Control control, byte button) => ShowOkCancel(text, caption, control, button, SelvinexDialogPicture.Warning);



		/// <summary>
		/// Creates a Yes/No dialog with either none picture or an information/question/warning picture.
		/// </summary>
		private static SelvinexDialog CreateYesNo(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			// Yes is index 0 and No is index 1, and No becomes the cancel button, so Escape
			// answers No. The public CreateYesNo* helpers return this instance undisposed to the
			// caller.
			return new SelvinexDialog
			(
				text,
				caption,
				control,
				button,
				picture,
				new SelvinexButton[]
				{
					new SelvinexButton(Localizer.GetString(Localizer.TEXT_BUTTON_YES), DialogResult.Yes, SelvinexButtonColorScheme.Azure),
					new SelvinexButton(Localizer.GetString(Localizer.TEXT_BUTTON_NO), DialogResult.No, SelvinexButtonColorScheme.Azure)
				}
			);
		}
		/// <summary>
		/// Creates a dialog with an question picture and an Yes/No button.
		/// </summary>
		public static SelvinexDialog CreateYesNoQuestion(string text, string caption, Control control, byte button) => CreateYesNo(text, caption, control, button, SelvinexDialogPicture.Question);
		/// <summary>
		/// Creates a dialog with an warning picture and an Yes/No button.
		/// </summary>
		public static SelvinexDialog CreateYesNoWarning(string text, string caption, Control control, byte button) => CreateYesNo(text, caption, control, button, SelvinexDialogPicture.Warning);
		/// <summary>
		/// Shows a dialog with a certain picture and an Yes/No button above all other application instances.
		/// </summary>
		/// <param name="control">The parent control on which to center this form on. If none is assigned, the form is centered on the primary screen.</param>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		/// <param name="button">Assigns the button with the given value in focus. This value wraps around.</param>
		/// <param name="picture">The none, signaling, info, question or warning picture to be drawn.</param>
		private static DialogResult ShowYesNo(string text, string caption, Control control, byte button, SelvinexDialogPicture picture)
		{
			DialogResult result;
			// This follows the same pattern as ShowOkCancel: the result survives the disposal of
			// the dialog.
			using (SelvinexDialog dialog = CreateYesNo(text, caption, control, button, picture))
			{
				result = dialog.ShowDialog();
			}
			return result;
		}
		/// <summary>
		/// Shows a dialog for question purposes with an Yes/No button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		/// <param name="control">Is applied to the <see cref="SelvinexDialog"/> constructor. If none is assigned, an instance of this dialog will be shown on the primary screen.</param>
		/// <param name="button">Is applied to the <see cref="SelvinexDialog"/> constructor. Assigns the button with the given value in focus. This value wraps around.</param>
		public static DialogResult ShowYesNoQuestion(string text, string caption, Control control, byte button) => ShowYesNo(text, caption, control, button, SelvinexDialogPicture.Question);
		/// <summary>
		/// Shows a dialog for warning purposes with an Yes/No button above all other application instances.
		/// Parameter <paramref name="control"/> gets applied then creating the parent for this dialog (when <paramref name="control"/> is <c>null</c>, a dialog will be shown on the primary screen).
		/// </summary>
		/// <param name="text">The text to be displayed.</param>
		/// <param name="caption">The caption of the dialog window.</param>
		/// <param name="control">Is applied to the <see cref="SelvinexDialog"/> constructor. If none is assigned, an instance of this dialog will be shown on the primary screen.</param>
		/// <param name="button">Is applied to the <see cref="SelvinexDialog"/> constructor. Assigns the button with the given value in focus. This value wraps around.</param>
		public static DialogResult ShowYesNoWarning(string text, string caption, Control control, byte button) => ShowYesNo(text, caption, control, button, SelvinexDialogPicture.Warning);
	}
}
