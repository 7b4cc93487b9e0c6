/*
 * Shows a modal dialog that reports one or more exceptions, one at a time. Show creates the dialog
 * through the private constructor, which loads the style and applies the template, so
 * OnApplyTemplate has hooked every WpfButton's Click and set the localized captions before Show
 * continues. Show then measures every summary to fix one common width and, when there are several
 * exceptions, one common height, and displays the first. OnClick tells buttons apart by comparing
 * their Text with those captions, and Back and Next move the shared index before DisplaySummary
 * rebuilds the text and the enable flags for the new position.
 */
using Selvinex.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Selvinex.WPF
{
   /// <summary>
   /// Displays a pop-up window to report one or more exceptions
   /// </summary>
   public class WpfExceptionDialog : ZoomWindow
   {
      #region Construction

      /// <summary>
      /// Constructor
      /// </summary>
      private WpfExceptionDialog()
      {
         // Define appearance of the window
         Style = Helpers.LoadStyle(typeof(WpfExceptionDialog));
         
         // Implements application of template
         ApplyTemplate();
      }

      /// <summary>
      /// Occurs when the template is applied
      /// </summary>
      public override void OnApplyTemplate()
      {
         // Do for all push buttons
         foreach (WpfButton button in Helpers.FindVisualChildren<WpfButton>(this))
         {
            // Establish button click event handler
            button.Click += OnClick;
         }

         // Translate texts to the current culture
         CaptionButtonOk   = Localizer.GetString(Localizer.TEXT_BUTTON_OK);
         // The captions also identify the buttons in OnClick, so the Ok, Back and Next texts must
         // all differ; if two were equal, the earlier branch in OnClick would always win.
         CaptionButtonBack = Localizer.GetString(Localizer.TEXT_BUTTON_BACK);
         CaptionButtonNext = Localizer.GetString(Localizer.TEXT_BUTTON_NEXT);
      }

      #endregion

      #region Properties

      // Summary property
      [Description("Summary of the current displayed exception")]
      public string Summary
      {
         get { return (string)GetValue(SummaryProperty); }
         private set { SetValue(SummaryProperty, value); }
      }
      /// <summary>
      /// The default is an empty string because DisplaySummary never runs for an empty exception
      /// list, and the dialog then opens with no text.
      /// </summary>
      public static readonly DependencyProperty SummaryProperty =
         DependencyProperty.Register("Summary",
            typeof(string),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(string.Empty));

      // SummaryWidth property
      [Description("Width of the summary text")]
      public double SummaryWidth
      {
         get { return (double)GetValue(SummaryWidthProperty); }
         private set { SetValue(SummaryWidthProperty, value); }
      }
      /// <summary>
      /// NaN marks "not measured yet"; Show replaces it with the widest requirement, and it stays
      /// NaN (automatic size) when no exceptions are given.
      /// </summary>
      public static readonly DependencyProperty SummaryWidthProperty =
         DependencyProperty.Register("SummaryWidth",
            typeof(double),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(double.NaN));

      // SummaryHeight property
      [Description("Height of the summary text")]
      public double SummaryHeight
      {
         get { return (double)GetValue(SummaryHeightProperty); }
         private set { SetValue(SummaryHeightProperty, value); }
      }
      /// <summary>
      /// This stays NaN for a single exception because the height pass runs only for two or more;
      /// with several, it holds the tallest summary so every page uses the same height.
      /// </summary>
      public static readonly DependencyProperty SummaryHeightProperty =
         DependencyProperty.Register("SummaryHeight",
            typeof(double),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(double.NaN));

      // CaptionButtonOk property
      [Description("Caption text of the button Ok")]
      public string CaptionButtonOk
      {
         get { return (string)GetValue(CaptionButtonOkProperty); }
         private set { SetValue(CaptionButtonOkProperty, value); }
      }
      /// <summary>
      /// There is no default caption, so these properties stay null until OnApplyTemplate fills
      /// them from the Localizer.
      /// </summary>
      public static readonly DependencyProperty CaptionButtonOkProperty =
         DependencyProperty.Register("CaptionButtonOk",
            typeof(string),
            typeof(WpfExceptionDialog));

      // CaptionButtonBack property
      [Description("Caption text of the button Back")]
      public string CaptionButtonBack
      {
         get { return (string)GetValue(CaptionButtonBackProperty); }
         private set { SetValue(CaptionButtonBackProperty, value); }
      }
      public static readonly DependencyProperty CaptionButtonBackProperty =
         DependencyProperty.Register("CaptionButtonBack",
            typeof(string),
            typeof(WpfExceptionDialog));

      // CaptionButtonNext property
      [Description("Caption text of the button Next")]
      public string CaptionButtonNext
      {
         get { return (string)GetValue(CaptionButtonNextProperty); }
         private set { SetValue(CaptionButtonNextProperty, value); }
      }
      public static readonly DependencyProperty CaptionButtonNextProperty =
         DependencyProperty.Register("CaptionButtonNext",
            typeof(string),
            typeof(WpfExceptionDialog));

      // NavigationVisibility property
      [Description("Visibility setting of the navigation buttons")]
      public Visibility NavigationVisibility
      {
         get { return (Visibility)GetValue(NavigationVisibilityProperty); }
         private set { SetValue(NavigationVisibilityProperty, value); }
      }
      /// <summary>
      /// The default is Collapsed, so navigation appears only after Show finds more than one
      /// exception.
      /// </summary>
      public static readonly DependencyProperty NavigationVisibilityProperty =
         DependencyProperty.Register("NavigationVisibility",
            typeof(Visibility),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(Visibility.Collapsed));

      // IsButtonBackEnabled property
      [Description("Indicates whether the button Back is enabled")]
      public bool IsButtonBackEnabled
      {
         get { return (bool)GetValue(IsButtonBackEnabledProperty); }
         private set { SetValue(IsButtonBackEnabledProperty, value); }
      }
      public static readonly DependencyProperty IsButtonBackEnabledProperty =
         DependencyProperty.Register("IsButtonBackEnabled",
            typeof(bool),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(false));

      // IsButtonNextEnabled property
      [Description("Indicates whether the button Next is enabled")]
      public bool IsButtonNextEnabled
      {
         get { return (bool)GetValue(IsButtonNextEnabledProperty); }
         private set { SetValue(IsButtonNextEnabledProperty, value); }
      }
      public static readonly DependencyProperty IsButtonNextEnabledProperty =
         DependencyProperty.Register("IsButtonNextEnabled",
            typeof(bool),
            typeof(WpfExceptionDialog),
            new PropertyMetadata(false));

      #endregion

      #region Events and Methods

      // Handles a click event
      private void OnClick(WpfButtonClick e)
      {
         // Identify caption
         if ((e.Sender as WpfButton).Text == CaptionButtonOk)
         {
            // Close this window
            Close();
         }
         else if ((e.Sender as WpfButton).Text == CaptionButtonBack)
         {
            // Display previous exception
            DisplaySummary(--index);
         }
         else if ((e.Sender as WpfButton).Text == CaptionButtonNext)
         {
            // Display next exception
            DisplaySummary(++index);
         }
      }

      // Exception list to be processed
      private Exception[] exceptions;

      // Index of the exception to be displayed
      private int index;

      // Display the summary of an single exception
      private void DisplaySummary(int index)
      {
         // Implements summary format
         Summary = BuildSummary(exceptions[index]);

         // Visibility of back/next button
         IsButtonBackEnabled = index > 0;
         // With 3 exceptions, index 0 gives Back off and Next on, index 1 gives both on, and index
         // 2 gives Back on and Next off. OnClick does no bounds check, so the index stays in range
         // only while Back and Next follow these flags.
         IsButtonNextEnabled = index < exceptions.Length - 1;
      }

      // Build the summary of an exceptions resp. a range of exceptions
      public static string BuildSummary(Exception exception)
      {
         // Initialization
         List<string> summary = new List<string>();
         // Messages and notices are kept in separate lists, so all messages come before all
         // notices, whatever level each notice came from.
         List<string> notices = new List<string>();

         // The loop walks the exception and then its InnerException chain, outermost first; the
         // argument must not be null, because its Message is read before any test.
         do
         {
            // Summarize message and notices (if available)
            summary.Add(exception.Message.Trim());
            if (exception is ErrorInfo)
            {
               Array.ForEach((exception as ErrorInfo).Notices, i => notices.Add(i.Trim()));
            }
         }
         while ((exception = exception.InnerException) != null);

         // Implements summary format for multiple messages or notices
         if (summary.Count > 1)
         {
            // Bullets are added only for two or more entries, so a lone message reads as plain
            // text; an exception with one inner exception gives "• outer" and "• inner" on two
            // lines.
            for (int i = 0; i < summary.Count; i++) summary[i] = "• " + summary[i];
         }
         if (notices.Count > 1)
         {
            // With notices, the result is the messages, a blank line, the notices, then a newline
            // and a trailing space; without notices, it is just the messages joined by newlines.
            for (int i = 0; i < notices.Count; i++) notices[i] = "• " + notices[i];
         }

         // Return composition
         return notices.Count <= 0 ?
            string.Join("\n", summary) :
            string.Format("{0}\n\n{1}\n ", string.Join("\n", summary), string.Join("\n", notices));
      }

      // Show the window
      public static void Show(string title, ZoomWindow anchor, params Exception[] exceptions)
      {
         // Initialize window
         WpfExceptionDialog window = new WpfExceptionDialog()
         {
            // Place as a sibling on top of parent window
            Title = title,
            Owner = anchor,
            ContentZoom = anchor.ContentZoom,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,

            // Give the exceptions
            exceptions = exceptions
         };

         // Implements exception viewer
         if (exceptions.Length > 0)
         {
            // Estimate summary size so all messages have the same width
            foreach (Exception exception in exceptions)
            {
               // Format text using current window
               FormattedText text = BrandStyle.FormatText(anchor, BuildSummary(exception));            
               // The first limit is 60% of the screen width under the anchor, divided by its
               // ContentZoom. For example, a 1920-wide screen at zoom 1.5 gives 1920 / 1.5 * 0.6 =
               // 768. The anchor must not be null, since its ContentZoom was already read when the
               // window was built.
               text.MaxTextWidth = ScreenInfo.FromWindow(anchor).Bounds.Width / anchor.ContentZoom * 0.6d;

               // Start with desired 60% of horizontal screen width, proceed with 80% of last measure
               // until text is adequate proportioned (aspect ratio less then 20:1)
               while (text.Height > 0d && text.Width / text.Height > 20d)
               {
                  // Each pass narrows the limit to 80% of the current text width, which wraps the
                  // text onto more lines. For example, a 700 by 20 block (35:1) gets a limit of
                  // 560, and the loop repeats until width/height is at most 20. The Height > 0
                  // test keeps the ratio from dividing by zero.
                  text.MaxTextWidth = text.Width * 0.8d;
               }

               // Remember width requirement
               if (double.IsNaN(window.SummaryWidth) || window.SummaryWidth < text.Width + text.OverhangTrailing + 1d)
               {
                  // Only the widest requirement across all exceptions is kept; OverhangTrailing
                  // covers glyph ink past the measured width, plus one unit of slack.
                  window.SummaryWidth = text.Width + text.OverhangTrailing + 1d;
               }
            }

            // Check for more than one exception
            if (exceptions.Length > 1)
            {
               // Show navigation
               window.NavigationVisibility = Visibility.Visible;

               // Estimate summary size so all messages have the same height
               foreach (Exception exception in exceptions)
               {
                  // Format text using current window
                  FormattedText text = BrandStyle.FormatText(anchor, BuildSummary(exception));
                  // Each summary is rewrapped at the common width found above, so the measured
                  // heights match the final wrapping; the tallest one wins.
                  text.MaxTextWidth = window.SummaryWidth;

                  // Check for a larger height
                  if (double.IsNaN(window.SummaryHeight) || window.SummaryHeight < text.Height)
                  {
                     // Remember height requirement
                     window.SummaryHeight = text.Height;
                  }
               }
            }

            // Show summary for the first exception
            window.DisplaySummary(window.index = 0);
         }

         // Show
         window.ShowDialog();
      }

      #endregion
   }
}
