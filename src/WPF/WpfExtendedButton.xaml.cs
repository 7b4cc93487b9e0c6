/*
 * Extends a Button with a caption, two geometry symbols, a color scheme, a highlight flag and a
 * keyboard focus cue, all as dependency properties, plus a sideways shake. The XAML part gives the
 * button a TranslateTransform as its RenderTransform, hooks the two keyboard focus handlers and
 * styles it: Symbol1, Caption and Symbol2 in a row on the scheme's colour, a gold border while
 * highlighted and a dashed rectangle while IsFocusVisible.
 * IsFocusVisible turns on only when focus arrives while a navigation key is held, and turns off on
 * any loss of focus. Shake animates the X offset of that transform, swaps in a temporary color
 * scheme, and puts the previous scheme back when the animation completes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfExtendedButtonColorScheme = Selvinex.WPF.WpfButtonColorScheme;

namespace Selvinex.WPF
{
   /// <summary>
   /// Graphical push button with optional caption and symbols with flexible design options
   /// </summary>
   public partial class WpfExtendedButton
   {
      #region Construction

      /// <summary>
      /// Constructor
      /// </summary>
      public WpfExtendedButton()
      {
         // Setup design
         InitializeComponent();
      }

      #endregion

      #region Properties

      // Caption property
      [Description("Displayed caption of the button")]
      public string Caption
      {
         get { return (string)GetValue(CaptionProperty); }
         set { SetValue(CaptionProperty, value); }
      }
      public static readonly DependencyProperty CaptionProperty =
         DependencyProperty.Register("Caption",
            typeof(string),
            typeof(WpfExtendedButton));

      // Symbol1 property
      [Description("Geometry data for the displayed symbol arranged to the left side of the optional caption")]
      public Geometry Symbol1
      {
         get { return (Geometry)GetValue(Symbol1Property); }
         set { SetValue(Symbol1Property, value); }
      }
      public static readonly DependencyProperty Symbol1Property =
         DependencyProperty.Register("Symbol1",
            typeof(Geometry),
            typeof(WpfExtendedButton));

      // Symbol2 property
      [Description("Geometry data for the displayed symbol arranged to the right side of the optional caption")]
      public Geometry Symbol2
      {
         get { return (Geometry)GetValue(Symbol2Property); }
         set { SetValue(Symbol2Property, value); }
      }
      public static readonly DependencyProperty Symbol2Property =
         DependencyProperty.Register("Symbol2",
            typeof(Geometry),
            typeof(WpfExtendedButton));

      // ColorScheme property
      [Description("Color scheme of the button")]
      public WpfExtendedButtonColorScheme ColorScheme
      {
         get { return (WpfExtendedButtonColorScheme)GetValue(ColorSchemeProperty); }
         set { SetValue(ColorSchemeProperty, value); }
      }
      /// <summary>
      /// Azure is the default, so a button whose scheme was never set returns to Azure after a
      /// shake in another scheme.
      /// </summary>
      public static readonly DependencyProperty ColorSchemeProperty =
         DependencyProperty.Register("ColorScheme",
            typeof(WpfExtendedButtonColorScheme),
            typeof(WpfExtendedButton),
            new PropertyMetadata(WpfExtendedButtonColorScheme.Azure));

      // IsHighlighted property
      [Description("Indicates whether the button is flashing")]
      public bool IsHighlighted
      {
         get { return (bool)GetValue(IsHighlightedProperty); }
         set { SetValue(IsHighlightedProperty, value); }
      }
      public static readonly DependencyProperty IsHighlightedProperty =
         DependencyProperty.Register("IsHighlighted",
            typeof(bool),
            typeof(WpfExtendedButton),
            new PropertyMetadata(false));

      // IsFocusVisible property
      [Description("Indicates whether the focus rectangle is visible")]
      public bool IsFocusVisible
      {
         get { return (bool)GetValue(IsFocusVisibleProperty); }
         private set { SetValue(IsFocusVisibleProperty, value); }
      }
      /// <summary>
      /// The setter is private, so only the two focus handlers change this value.
      /// </summary>
      public static readonly DependencyProperty IsFocusVisibleProperty =
         DependencyProperty.Register("IsFocusVisible",
            typeof(bool),
            typeof(WpfExtendedButton),
            new PropertyMetadata(false));

      #endregion

      #region Events and Methods

      // Handles getting keyboard focus to this button
      private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
      {
         // Implement visual focus for keyboard navigation
         if
            (
               Keyboard.IsKeyDown(Key.Tab) ||
               Keyboard.IsKeyDown(Key.Left) ||
               Keyboard.IsKeyDown(Key.Right) ||
               Keyboard.IsKeyDown(Key.Up) ||
               Keyboard.IsKeyDown(Key.Down)
            )
         {
            // Focus gained by a mouse click or set from code leaves the cue off, because no Tab or
            // arrow key is down at that moment; tabbing onto the button shows it.
            IsFocusVisible = true;
         }
      }

      // Handles releasing keyboard focus from this button
      private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
      {
         // No visual focus after keyboard navigation
         IsFocusVisible = false;
      }

      // Perform a shake animation with flexible settings
      public void Shake(byte swing, byte duration, byte count, WpfExtendedButtonColorScheme scheme)
      {
         // Check if this is the first call
         if (shaking == null)
         {
            // Initialize animation
            shaking = new DoubleAnimation()
            {
               From = -swing,
               To = swing,
               Duration = TimeSpan.FromMilliseconds(duration),
               AutoReverse = true,
               RepeatBehavior = new RepeatBehavior(count),
               FillBehavior = FillBehavior.Stop
            };

            // Determine current color scheme
            WpfExtendedButtonColorScheme restore = ColorScheme;

            // Establish new color scheme for the shake animation
            ColorScheme = scheme;

            // Register completion event handler
            shaking.Completed += (object sender, EventArgs e) =>
            {
               // Restore original color scheme
               ColorScheme = restore;
               // The scheme in `restore` was captured before the swap, so the pre-shake scheme
               // returns, and any ColorScheme change made during the shake is overwritten.
               // Clearing the field lets Shake run again.
               shaking = null;
            };

            // Launch animation
            RenderTransform.BeginAnimation(TranslateTransform.XProperty, shaking);
         }
      }
      /// <summary>
      /// The field is null when idle and holds the running animation otherwise, so it doubles as
      /// Shake's busy flag: calls made during a shake are ignored, not queued. For example,
      /// Shake(8, 40, 3) moves X from -8 to 8 in 40 ms and back, three times, about 240 ms in all.
      /// FillBehavior.Stop then drops the animated value, so X returns to its base.
      /// </summary>
      private DoubleAnimation shaking = null;

      // Perform a shake animation with the current color scheme
      public void Shake(byte swing, byte duration, byte count)
      {
         // Just do it
         Shake(swing, duration, count, ColorScheme);
      }

      #endregion
   }
}
