using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Selvinex.Common;


namespace Selvinex.WPF
{
   /// <summary>
   /// Shows one or more exceptions, one page per exception. Back and Next appear only when there is
   /// more than one.
   /// </summary>
   public class WpfExceptionDialog : ZoomWindow
   {
      public static readonly DependencyProperty SummaryProperty            = DependencyProperty.Register("Summary", typeof(String), typeof(WpfExceptionDialog), new PropertyMetadata(String.Empty));
      public static readonly DependencyProperty SummaryWidthProperty       = DependencyProperty.Register("SummaryWidth", typeof(Double), typeof(WpfExceptionDialog), new PropertyMetadata(Double.NaN));
      public static readonly DependencyProperty SummaryHeightProperty      = DependencyProperty.Register("SummaryHeight", typeof(Double), typeof(WpfExceptionDialog), new PropertyMetadata(Double.NaN));
      public static readonly DependencyProperty CaptionButtonOkProperty    = DependencyProperty.Register("CaptionButtonOk", typeof(String), typeof(WpfExceptionDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonOk)));
      public static readonly DependencyProperty CaptionButtonBackProperty  = DependencyProperty.Register("CaptionButtonBack", typeof(String), typeof(WpfExceptionDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonBack)));
      public static readonly DependencyProperty CaptionButtonNextProperty  = DependencyProperty.Register("CaptionButtonNext", typeof(String), typeof(WpfExceptionDialog), new PropertyMetadata(Localizer.GetString(LocalizerCaption.ButtonNext)));
      public static readonly DependencyProperty NavigationVisibilityProperty  = DependencyProperty.Register("NavigationVisibility", typeof(Visibility), typeof(WpfExceptionDialog), new PropertyMetadata(Visibility.Collapsed));
      public static readonly DependencyProperty IsButtonBackEnabledProperty      = DependencyProperty.Register("IsButtonBackEnabled", typeof(Boolean), typeof(WpfExceptionDialog), new PropertyMetadata(false));
      public static readonly DependencyProperty IsButtonNextEnabledProperty      = DependencyProperty.Register("IsButtonNextEnabled", typeof(Boolean), typeof(WpfExceptionDialog), new PropertyMetadata(false));

      private Exception[] exceptions;

      private int index;

      /// <summary>
      /// The constructor is private, so Show is the only way to create and set up the dialog.
      /// </summary>
      private WpfExceptionDialog()
      {
         Style              = Helpers.LoadStyle(typeof(WpfExceptionDialog));

         // Applying the template here runs OnApplyTemplate, which wires up the button handlers
         // before Show uses the dialog.
         ApplyTemplate();
      }

      public override void OnApplyTemplate()
      {
         foreach (WpfButton button in Helpers.FindVisualChildren<WpfButton>(this))
         {
            button.Click += OnClick;
         }
      }

      #region Dependency Property Wrapper

      [Description("Summary of the current displayed exception")]
      public String Summary
      {
         get { return (String)GetValue(SummaryProperty); }
         private set { SetValue(SummaryProperty, value); }
      }

      [Description("Width of the summary text")]
      public double SummaryWidth
      {
         get { return (double)GetValue(SummaryWidthProperty); }
         private set { SetValue(SummaryWidthProperty, value); }
      }

      [Description("Height of the summary text")]
      public double SummaryHeight
      {
         get { return (double)GetValue(SummaryHeightProperty); }
         private set { SetValue(SummaryHeightProperty, value); }
      }

      [Description("Caption text of the button Ok")]
      public String CaptionButtonOk
      {
         get { return (String)GetValue(CaptionButtonOkProperty); }
         private set { SetValue(CaptionButtonOkProperty, value); }
      }

      [Description("Caption text of the button Back")]
      public String CaptionButtonBack
      {
         get { return (String)GetValue(CaptionButtonBackProperty); }
         private set { SetValue(CaptionButtonBackProperty, value); }
      }

      [Description("Caption text of the button Next")]
      public String CaptionButtonNext
      {
         get { return (String)GetValue(CaptionButtonNextProperty); }
         private set { SetValue(CaptionButtonNextProperty, value); }
      }

      [Description("Visibility setting of the navigation buttons")]
      public Visibility NavigationVisibility
      {
         get { return (Visibility)GetValue(NavigationVisibilityProperty); }
         private set { SetValue(NavigationVisibilityProperty, value); }
      }

      [Description("Indicates whether the button Back is enabled")]
      public Boolean IsButtonBackEnabled
      {
         get { return (Boolean)GetValue(IsButtonBackEnabledProperty); }
         private set { SetValue(IsButtonBackEnabledProperty, value); }
      }

      [Description("Indicates whether the button Next is enabled")]
      public Boolean IsButtonNextEnabled
      {
         get { return (Boolean)GetValue(IsButtonNextEnabledProperty); }
         private set { SetValue(IsButtonNextEnabledProperty, value); }
      }

      #endregion

      private void OnClick(WpfButtonClick e)
      {
         // Buttons are told apart by their displayed text, so the OK, Back and Next captions must
         // all differ.
         if ((e.Sender as WpfButton).Text == CaptionButtonOk)
         {
            Close();
         }
         else if ((e.Sender as WpfButton).Text == CaptionButtonBack)
         {
            // The index changes before it is displayed. The enabled states set in DisplaySummary
            // keep it within 0..exceptions.Length-1.
            DisplaySummary(--index);
         }
         else if ((e.Sender as WpfButton).Text == CaptionButtonNext)
         {
            DisplaySummary(++index);
         }
      } // OnClick

      private void DisplaySummary(int index)
      {
         // This parameter hides the index field, and only the parameter is read here.
         Summary              = BuildSummary(exceptions[index]);
         IsButtonBackEnabled  = index > 0;
         IsButtonNextEnabled  = index < exceptions.Length - 1;
            
      } // DisplaySummary

      private string BuildSummary(Exception exception)
      {
         List<string> errors   = new List<string>();
         List<string> notices  = new List<string>();

         // Walks the InnerException chain from the outermost exception inward. It collects one
         // message per level, plus the notices of every ErrorInfo in the chain.
         do
         {
            errors.Add(exception.Message.Trim());
            if (exception is ErrorInfo)
            {
               Array.ForEach((exception as ErrorInfo).Notices, delegate(string i)
               {
                  notices.Add(i.Trim());
               });
            }
            exception = exception.InnerException;
         }
         while (exception != null);

         // Bullets are added only when there are two or more lines, so a single message is shown
         // without a bullet.
         if (errors.Count > 1)
         {
            for (int i = 0; i < errors.Count; i++)
            {
               errors[i] = "• " + errors[i];
            }
         }

         if (notices.Count > 1)
         {
            for (int i = 0; i < notices.Count; i++)
            {
               notices[i] = "• " + notices[i];
            }
         }

         // A blank line separates errors from notices, and the text then ends with a newline and a
         // space. For example, errors A and B with notice n give "• A\n• B\n\nn\n ".
         return notices.Count > 0 ? string.Format("{0}\n\n{1}\n ", string.Join("\n", errors), string.Join("\n", notices)) : string.Join("\n", errors);
      }

      /// <summary>
      /// The anchor must not be null, because its ContentZoom is read. With no exceptions, the
      /// dialog opens with an empty summary and no navigation.
      /// </summary>
      public static void Show(string title, ZoomWindow anchor, params Exception[] exceptions)
      {
         WpfExceptionDialog dialog  = new WpfExceptionDialog();
         dialog.Title               = title;
         dialog.Owner               = anchor;

         dialog.ContentZoom         = anchor.ContentZoom;
         dialog.WindowStartupLocation  = WindowStartupLocation.CenterOwner;

         dialog.exceptions          = exceptions;
         if (exceptions.Length > 0)
         {
            foreach (Exception item in exceptions)
            {
               FormattedText summaryFormat   = BrandStyle.FormatText(dialog.BuildSummary(item));
               // The first wrap limit is 60% of the screen width in unzoomed units. For example, a
               // 1920 px screen at zoom 1.5 gives 768.
               summaryFormat.MaxTextWidth    = ScreenInfo.FromWindow(anchor).Bounds.Width / anchor.ContentZoom * 0.6;
               // The text is narrowed while it is more than 20 times wider than it is tall, each
               // time to 80% of its measured width. For example, 700x20 has a ratio of 35, so the
               // limit becomes 560 and the text wraps onto more lines. The Height > 0 check avoids
               // dividing by zero.
               while (summaryFormat.Height > 0 && (summaryFormat.Width / summaryFormat.Height) > 20)
               {
                  summaryFormat.MaxTextWidth = summaryFormat.Width * 0.8;
               }
               // SummaryWidth ends up as the widest result over all exceptions, including the
               // trailing overhang plus 1.
               if (double.IsNaN(dialog.SummaryWidth) || dialog.SummaryWidth < (summaryFormat.Width + summaryFormat.OverhangTrailing + 1))
               {
                  dialog.SummaryWidth = summaryFormat.Width + summaryFormat.OverhangTrailing + 1;
               }
            }
            // The height is fixed only when paging: it is the tallest summary over all pages. With
            // a single exception SummaryHeight stays NaN.
            if (exceptions.Length > 1)
            {
               dialog.NavigationVisibility   = Visibility.Visible;
               foreach (Exception item in exceptions)
               {
                  FormattedText summaryFormat   = BrandStyle.FormatText(dialog.BuildSummary(item));
                  // Heights are measured at the final shared width, so they match how the text
                  // actually wraps.
                  summaryFormat.MaxTextWidth    = dialog.SummaryWidth;
                  if (double.IsNaN(dialog.SummaryHeight) || dialog.SummaryHeight < summaryFormat.Height)
                  {
                     dialog.SummaryHeight = summaryFormat.Height;
                  }
               }
            }
            // Resets the field and shows the first exception.
            dialog.DisplaySummary(dialog.index = 0);
         }
         dialog.ShowDialog();
      } // Show

   } // WpfExceptionDialog

} // Selvinex.WPF
