/*
 * Shows a modal message box and returns the user's choice. The static Show is the only way to
 * create one: it fills the dependency properties, fits the message to the anchor window's screen
 * and zoom, centers the dialog over the anchor and blocks until it closes. Applying the style and
 * template hooks up every button and sets the localized captions. A button click or the Escape key
 * then writes Result and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Selvinex.Common;

namespace Selvinex.WPF
{
	/// <summary>
	/// Defines a WPF window allowing for message dialogs
	/// </summary>
	public class WpfMessageDialog : ZoomWindow
	{
		/// <summary>
		/// Private so that instances come only from Show; ApplyTemplate runs here so the buttons
		/// are wired and captioned before the window appears.
		/// </summary>
		private WpfMessageDialog()
		{
			Style = Helpers.LoadStyle(typeof(WpfMessageDialog));
			ApplyTemplate();
		}

		public override void OnApplyTemplate()
		{
			// Every WpfButton in the visual tree gets the same handler, and OnClick tells the
			// buttons apart by their Tag.
			foreach (var button in Helpers.FindVisualChildren<WpfButton>(this)) button.Click += OnClick;

			CaptionButtonOk = Localizer.GetString(Localizer.TEXT_BUTTON_OK);
			CaptionButtonYes = Localizer.GetString(Localizer.TEXT_BUTTON_YES);
			CaptionButtonNo = Localizer.GetString(Localizer.TEXT_BUTTON_NO);
			CaptionButtonRetry = Localizer.GetString(Localizer.TEXT_BUTTON_RETRY);
			CaptionButtonCancel = Localizer.GetString(Localizer.TEXT_BUTTON_CANCEL);
		}

		/// <summary>
		/// Escape counts as a dismissal: Result becomes None, the same value it keeps when the
		/// window is closed without a button.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Result = WpfMessageDialogResult.None;
				Close();
			}
		}

		[Description("Main message of the dialog")]
		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			private set { SetValue(MessageProperty, value); }
		}
		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(string.Empty));

		[Description("Specifies maximum width of the main message")]
		public double MessageMaxWidth
		{
			get { return (double)GetValue(MessageMaxWidthProperty); }
			private set { SetValue(MessageMaxWidthProperty, value); }
		}
		/// <summary>
		/// Positive infinity leaves the message width unbounded until Show sets the computed limit.
		/// </summary>
		public static readonly DependencyProperty MessageMaxWidthProperty = DependencyProperty.Register("MessageMaxWidth", typeof(double), typeof(WpfMessageDialog), new PropertyMetadata(double.PositiveInfinity));

		[Description("Context picture to be shown at the left edge")]
		public WpfMessageDialogPicture Picture
		{
			get { return (WpfMessageDialogPicture)GetValue(PictureProperty); }
			private set { SetValue(PictureProperty, value);  }
		}
		public static readonly DependencyProperty PictureProperty = DependencyProperty.Register("Picture", typeof(WpfMessageDialogPicture), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogPicture.None));

		[Description("Specifies available buttons for the user interaction")]
		public WpfMessageDialogButtons Buttons
		{
			get { return (WpfMessageDialogButtons)GetValue(ButtonsProperty); }
			private set { SetValue(ButtonsProperty, value); }
		}
		public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(WpfMessageDialogButtons), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogButtons.Ok));

		[Description("Preselected result of the dialog by pressing the enter-key")]
		public WpfMessageDialogResult Preselection
		{
			get { return (WpfMessageDialogResult)GetValue(PreselectionProperty); }
			private set { SetValue(PreselectionProperty, value); }
		}
		public static readonly DependencyProperty PreselectionProperty = DependencyProperty.Register("Preselection", typeof(WpfMessageDialogResult), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogResult.None));

		[Description("Dialog result after the window is closed")]
		public WpfMessageDialogResult Result
		{
			get { return (WpfMessageDialogResult)GetValue(ResultProperty); }
			private set { SetValue(ResultProperty, value); }
		}
		public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(WpfMessageDialogResult), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogResult.None));

		[Description("Caption text of the button Ok")]
		public string CaptionButtonOk
		{
			get { return (string)GetValue(CaptionButtonOkProperty); }
			private set { SetValue(CaptionButtonOkProperty, value); }
		}
		/// <summary>
		/// Registered without default metadata, so the caption stays null until OnApplyTemplate
		/// assigns the localized text.
		/// </summary>
		public static readonly DependencyProperty CaptionButtonOkProperty = DependencyProperty.Register("CaptionButtonOk", typeof(string), typeof(WpfMessageDialog));

		[Description("Caption text of the button Yes")]
		public string CaptionButtonYes
		{
			get { return (string)GetValue(CaptionButtonYesProperty); }
			private set { SetValue(CaptionButtonYesProperty, value); }
		}
		public static readonly DependencyProperty CaptionButtonYesProperty = DependencyProperty.Register("CaptionButtonYes", typeof(string), typeof(WpfMessageDialog));

		[Description("Caption text of the button No")]
		public string CaptionButtonNo
		{
			get { return (string)GetValue(CaptionButtonNoProperty); }
			private set { SetValue(CaptionButtonNoProperty, value); }
		}
		public static readonly DependencyProperty CaptionButtonNoProperty = DependencyProperty.Register("CaptionButtonNo", typeof(string), typeof(WpfMessageDialog));

		[Description("Caption text of the button Retry")]
		public string CaptionButtonRetry
		{
			get { return (string)GetValue(CaptionButtonRetryProperty); }
			private set { SetValue(CaptionButtonRetryProperty, value); }
		}
		public static readonly DependencyProperty CaptionButtonRetryProperty = DependencyProperty.Register("CaptionButtonRetry", typeof(string), typeof(WpfMessageDialog));

		[Description("Caption text of the button Cancel")]
		public string CaptionButtonCancel
		{
			get { return (string)GetValue(CaptionButtonCancelProperty); }
			private set { SetValue(CaptionButtonCancelProperty, value); }
		}
		public static readonly DependencyProperty CaptionButtonCancelProperty = DependencyProperty.Register("CaptionButtonCancel", typeof(string), typeof(WpfMessageDialog));

		private void OnClick(WpfButtonClick e)
		{
			// The cast needs the clicked button's Tag to hold a WpfMessageDialogResult value, and
			// that value becomes the dialog's answer.
			Result = (WpfMessageDialogResult)(e.Sender as WpfButton).Tag;
			Close();
		}

		/// <summary>
		/// Shows a modal message dialog and returns the chosen result
		/// </summary>

		public static WpfMessageDialogResult Show(string message, string title, WpfMessageDialogPicture picture, WpfMessageDialogButtons buttons, WpfMessageDialogResult preselection, ZoomWindow anchor)
		{
			var dialog = new WpfMessageDialog { Message = message, Title = title, Picture = picture, Buttons = buttons, Preselection = preselection };

			var format = BrandStyle.FormatText(anchor, message);

			// Takes the width of the screen under the anchor, divides it by the anchor's zoom,
			// which the same expression copies to the dialog, and keeps 60 percent of that. A
			// 1920-wide screen at zoom 1.5 gives 1920 / 1.5 * 0.6 = 768.
			format.MaxTextWidth = ScreenInfo.FromWindow(anchor).Bounds.Width / (dialog.ContentZoom = anchor.ContentZoom) * 0.6;

			while (format.Height > 0 && format.Width / format.Height > 20) format.MaxTextWidth = format.Width * 0.8;

			// Before this line, each pass of the loop cuts the limit to 80 percent of the current
			// text width while the text is more than 20 times wider than it is tall. A one-line
			// text 700 wide and 20 high (ratio 35) gets a limit of 560. If it then wraps to 560 by
			// 40 (ratio 14), the loop stops. The Height check skips the loop for text with no
			// height, which avoids a division by zero.
			dialog.MessageMaxWidth = format.MaxTextWidth;

			dialog.Owner = anchor;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			// ShowDialog blocks until the window closes, and Result is read from the closed dialog
			// afterwards.
			dialog.ShowDialog();

			return dialog.Result;
		}
    }
}
