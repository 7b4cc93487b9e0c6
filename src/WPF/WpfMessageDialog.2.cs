using Selvinex.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Selvinex.WPF
{
  /// <summary>
  /// A simple message dialog
  /// </summary>
  public class WpfMessageDialog : ZoomWindow
  {
    /// <summary>
    /// Only Show creates the dialog, so every caller goes through the width calculation and owner
    /// setup there.
    /// </summary>
    private WpfMessageDialog()
    {
      Style = Helpers.LoadStyle(typeof(WpfMessageDialog));
      // Applying the template here runs OnApplyTemplate before the dialog is shown, so the button
      // clicks are wired up before the user can press anything.
      ApplyTemplate();
    }

    public override void OnApplyTemplate()
    {
      // Every WpfButton in the template closes the dialog, and its Tag is taken as the result, so
      // each button's Tag must hold a WpfMessageDialogResult.
      foreach (WpfButton button in Helpers.FindVisualChildren<WpfButton>(this))
        button.Click += OnClick;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Escape closes the dialog with None, whatever the Preselection is.
      if (e.Key == Key.Escape)
      {
        Result = WpfMessageDialogResult.None;
        Close();
      }
    }

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message),
      typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(string.Empty));

    [Description("Main message of the dialog")]
    public string Message
    {
      get { return (string)GetValue(MessageProperty); }
      private set { SetValue(MessageProperty, value); }
    }

    public static readonly DependencyProperty MessageMaxWidthProperty = DependencyProperty.Register(nameof(MessageMaxWidth),
      typeof(double), typeof(WpfMessageDialog), new PropertyMetadata(double.PositiveInfinity));

    [Description("Specifies maximum width of the main message")]
    public double MessageMaxWidth
    {
      get { return (double)GetValue(MessageMaxWidthProperty); }
      private set { SetValue(MessageMaxWidthProperty, value); }
    }

    public static readonly DependencyProperty PictureProperty = DependencyProperty.Register(nameof(Picture),
      typeof(WpfMessageDialogPicture), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogPicture.None));

    [Description("Context picture to be shown at the left edge")]
    public WpfMessageDialogPicture Picture
    {
      get { return (WpfMessageDialogPicture)GetValue(PictureProperty); }
      private set { SetValue(PictureProperty, value); }
    }

    public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(nameof(Buttons),
      typeof(WpfMessageDialogButtons), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogButtons.Ok));

    [Description("Specifies available buttons for the user interaction")]
    public WpfMessageDialogButtons Buttons
    {
      get { return (WpfMessageDialogButtons)GetValue(ButtonsProperty); }
      private set { SetValue(ButtonsProperty, value); }
    }

    public static readonly DependencyProperty PreselectionProperty = DependencyProperty.Register(nameof(Preselection),
      typeof(WpfMessageDialogResult), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogResult.None));

    [Description("Preselected result of the dialog by pressing the enter-key")]
    public WpfMessageDialogResult Preselection
    {
      get { return (WpfMessageDialogResult)GetValue(PreselectionProperty); }
      private set { SetValue(PreselectionProperty, value); }
    }

    public static readonly DependencyProperty ResultProperty = DependencyProperty.Register(nameof(Result),
      typeof(WpfMessageDialogResult), typeof(WpfMessageDialog), new PropertyMetadata(WpfMessageDialogResult.None));

    [Description("Dialog result after the window is closed")]
    public WpfMessageDialogResult Result
    {
      get { return (WpfMessageDialogResult)GetValue(ResultProperty); }
      private set { SetValue(ResultProperty, value); }
    }

    public static readonly DependencyProperty CaptionButtonOkProperty = DependencyProperty.Register(nameof(CaptionButtonOk),
      typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonOk)));

    [Description("Caption text of the button Ok")]
    public string CaptionButtonOk
    {
      get { return (string)GetValue(CaptionButtonOkProperty); }
      private set { SetValue(CaptionButtonOkProperty, value); }
    }

    public static readonly DependencyProperty CaptionButtonYesProperty = DependencyProperty.Register(nameof(CaptionButtonYes),
      typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonYes)));

    [Description("Caption text of the button Yes")]
    public string CaptionButtonYes
    {
      get { return (string)GetValue(CaptionButtonYesProperty); }
      private set { SetValue(CaptionButtonYesProperty, value); }
    }

    public static readonly DependencyProperty CaptionButtonNoProperty = DependencyProperty.Register(nameof(CaptionButtonNo),
      typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonNo)));

    [Description("Caption text of the button No")]
    public string CaptionButtonNo
    {
      get { return (string)GetValue(CaptionButtonNoProperty); }
      private set { SetValue(CaptionButtonNoProperty, value); }
    }

    public static readonly DependencyProperty CaptionButtonCancelProperty = DependencyProperty.Register(nameof(CaptionButtonCancel),
      typeof(string), typeof(WpfMessageDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonCancel)));

    [Description("Caption text of the button Cancel")]
    public string CaptionButtonCancel
    {
      get { return (string)GetValue(CaptionButtonCancelProperty); }
      private set { SetValue(CaptionButtonCancelProperty, value); }
    }

    private void OnClick(WpfButtonClick e)
    {
      // The cast throws if the Tag is null or is not a WpfMessageDialogResult.
      Result = (WpfMessageDialogResult)(e.Sender as WpfButton).Tag;
      Close();
    }

    /// <summary>
    /// Blocks until the dialog closes and returns the result. A button gives its tagged result, and
    /// Escape gives None.
    /// </summary>
    public static new WpfMessageDialogResult Show(string message, string title, WpfMessageDialogPicture picture,
      WpfMessageDialogButtons buttons, WpfMessageDialogResult preselection, ZoomWindow anchor)
    {
      var dialog = new WpfMessageDialog();

      dialog.Message = message;
      dialog.Title = title;
      dialog.Picture = picture;
      dialog.Buttons = buttons;
      dialog.Preselection = preselection;

      // Calculate optimal message text width
      FormattedText text = BrandStyle.FormatText(message);
      // The dialog takes the anchor's zoom, so the message looks the same size as the owner's
      // content.
      double factor = anchor.ContentZoom;
      // The start width is 60 % of the anchor screen width in unzoomed units. For example, a 1920
      // px screen at zoom 1.5 gives 1920 / 1.5 * 0.6 = 768.
      text.MaxTextWidth = ScreenInfo.FromWindow(anchor).Bounds.Width / (dialog.ContentZoom = factor) * 0.6;
      // The width shrinks by 20 % per pass until the text is at most 20 times wider than tall, so
      // a short message does not become one long line. The height check stops the loop on empty
      // text.
      while (text.Height > 0 && (text.Width / text.Height) > 20)
        text.MaxTextWidth = text.Width * 0.8;
      dialog.MessageMaxWidth = text.MaxTextWidth;

      // The owner must be set before ShowDialog for CenterOwner to position the dialog.
      dialog.Owner = anchor;
      dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      dialog.ShowDialog();
      return dialog.Result;
    }
  }
}
