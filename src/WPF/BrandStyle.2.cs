using System;
using System.Windows;
using System.Windows.Media;

namespace Selvinex.WPF
{
    /// <summary>
    /// Static class exposing brand brushes, colours, fonts, sizes, dash patterns, the logo and a
    /// claim string, all read once from a resource dictionary named after this class.
    /// </summary>
    public static class BrandStyle
    {
        /// <summary>
        /// Must stay the first static field: static initializers run in text order, so every field
        /// below that calls GetResource needs this dictionary loaded already.
        /// </summary>
        private static readonly ResourceDictionary resources = Helpers.LoadDictionary(typeof(BrandStyle).Name);





        #region Colors

        /// <summary>
        /// Any missing key throws from the type initializer, so the first touch of any BrandStyle
        /// member fails with a TypeInitializationException instead of one missing brush.
        /// </summary>
        public static readonly SolidColorBrush BRUSH_AZURE                          = (SolidColorBrush)GetResource("BrandStyleBrushAzure");
        public static readonly SolidColorBrush BRUSH_AZURE_DARKER_1                 = (SolidColorBrush)GetResource("BrandStyleBrushAzureDarker1");
        public static readonly SolidColorBrush BRUSH_AZURE_DARKER_2                 = (SolidColorBrush)GetResource("BrandStyleBrushAzureDarker2");
        public static readonly SolidColorBrush BRUSH_BRIGHT_TEXT                    = (SolidColorBrush)GetResource("BrandStyleBrushBrightText");
        public static readonly SolidColorBrush BRUSH_CYAN_50                        = (SolidColorBrush)GetResource("BrandStyleBrushCyan50");
        public static readonly SolidColorBrush BRUSH_CYAN                           = (SolidColorBrush)GetResource("BrandStyleBrushCyan");
        public static readonly SolidColorBrush BRUSH_CYAN_BRIGHTER_1                = (SolidColorBrush)GetResource("BrandStyleBrushCyanBrighter1");
        public static readonly SolidColorBrush BRUSH_CYAN_BRIGHTER_2                = (SolidColorBrush)GetResource("BrandStyleBrushCyanBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE                      = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlue");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE_BRIGHTER_1           = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlueBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE_BRIGHTER_2           = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlueBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN                     = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrown");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN_BRIGHTER_1          = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrownBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN_BRIGHTER_2          = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrownBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY                      = (SolidColorBrush)GetResource("BrandStyleBrushDarkGray");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY_BRIGHTER_1           = (SolidColorBrush)GetResource("BrandStyleBrushDarkGrayBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY_BRIGHTER_2           = (SolidColorBrush)GetResource("BrandStyleBrushDarkGrayBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE                    = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrange");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE_BRIGHTER_1         = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrangeBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE_BRIGHTER_2         = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrangeBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_TEXT                      = (SolidColorBrush)GetResource("BrandStyleBrushDarkText");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN                     = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreen");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN_BRIGHTER_1          = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreenBrighter1");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN_BRIGHTER_2          = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreenBrighter2");
        public static readonly SolidColorBrush BRUSH_DEEP_PINK                      = (SolidColorBrush)GetResource("BrandStyleBrushDeepPink");
        public static readonly SolidColorBrush BRUSH_GOLD                           = (SolidColorBrush)GetResource("BrandStyleBrushGold");
        public static readonly SolidColorBrush BRUSH_GRAY                           = (SolidColorBrush)GetResource("BrandStyleBrushGray");
        public static readonly SolidColorBrush BRUSH_GREEN                          = (SolidColorBrush)GetResource("BrandStyleBrushGreen");
        public static readonly SolidColorBrush BRUSH_LAVENDER                       = (SolidColorBrush)GetResource("BrandStyleBrushLavender");
        public static readonly SolidColorBrush BRUSH_LAVENDER_DARKER_1              = (SolidColorBrush)GetResource("BrandStyleBrushLavenderDarker1");
        public static readonly SolidColorBrush BRUSH_LAVENDER_DARKER_2              = (SolidColorBrush)GetResource("BrandStyleBrushLavenderDarker2");
        public static readonly SolidColorBrush BRUSH_MAROON                         = (SolidColorBrush)GetResource("BrandStyleBrushMaroon");
        public static readonly SolidColorBrush BRUSH_MAROON_BRIGHTER_1              = (SolidColorBrush)GetResource("BrandStyleBrushMaroonBrighter1");
        public static readonly SolidColorBrush BRUSH_MAROON_BRIGHTER_2              = (SolidColorBrush)GetResource("BrandStyleBrushMaroonBrighter2");
        public static readonly SolidColorBrush BRUSH_PURPLE                         = (SolidColorBrush)GetResource("BrandStyleBrushPurple");
        public static readonly SolidColorBrush BRUSH_PURPLE_BRIGHTER_1              = (SolidColorBrush)GetResource("BrandStyleBrushPurpleBrighter1");
        public static readonly SolidColorBrush BRUSH_PURPLE_BRIGHTER_2              = (SolidColorBrush)GetResource("BrandStyleBrushPurpleBrighter2");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR                     = (SolidColorBrush)GetResource("BrandStyleBrushScrollBar");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR_DARKER_1            = (SolidColorBrush)GetResource("BrandStyleBrushScrollBarDarker1");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR_DARKER_2            = (SolidColorBrush)GetResource("BrandStyleBrushScrollBarDarker2");

        /// <summary>
        /// Colour fields copy the Color out of the brush fields above, so they must stay below
        /// them; moved above, they would read a null brush during initialization.
        /// </summary>
        public static readonly Color           COLOR_AZURE                          = BRUSH_AZURE.Color;
        public static readonly Color           COLOR_AZURE_DARKER_1                 = BRUSH_AZURE_DARKER_1.Color;
        public static readonly Color           COLOR_AZURE_DARKER_2                 = BRUSH_AZURE_DARKER_2.Color;
        public static readonly Color           COLOR_BRIGHT_TEXT                    = BRUSH_BRIGHT_TEXT.Color;
        public static readonly Color           COLOR_CYAN_50                        = BRUSH_CYAN_50.Color;
        public static readonly Color           COLOR_CYAN                           = BRUSH_CYAN.Color;
        public static readonly Color           COLOR_CYAN_BRIGHTER_1                = BRUSH_CYAN_BRIGHTER_1.Color;
        public static readonly Color           COLOR_CYAN_BRIGHTER_2                = BRUSH_CYAN_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DARK_BLUE                      = BRUSH_DARK_BLUE.Color;
        public static readonly Color           COLOR_DARK_BLUE_BRIGHTER_1           = BRUSH_DARK_BLUE_BRIGHTER_1.Color;
        public static readonly Color           COLOR_DARK_BLUE_BRIGHTER_2           = BRUSH_DARK_BLUE_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DARK_BROWN                     = BRUSH_DARK_BROWN.Color;
        public static readonly Color           COLOR_DARK_BROWN_BRIGHTER_1          = BRUSH_DARK_BROWN_BRIGHTER_1.Color;
        public static readonly Color           COLOR_DARK_BROWN_BRIGHTER_2          = BRUSH_DARK_BROWN_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DARK_GRAY                      = BRUSH_DARK_GRAY.Color;
        public static readonly Color           COLOR_DARK_GRAY_BRIGHTER_1           = BRUSH_DARK_GRAY_BRIGHTER_1.Color;
        public static readonly Color           COLOR_DARK_GRAY_BRIGHTER_2           = BRUSH_DARK_GRAY_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DARK_ORANGE                    = BRUSH_DARK_ORANGE.Color;
        public static readonly Color           COLOR_DARK_ORANGE_BRIGHTER_1         = BRUSH_DARK_ORANGE_BRIGHTER_1.Color;
        public static readonly Color           COLOR_DARK_ORANGE_BRIGHTER_2         = BRUSH_DARK_ORANGE_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DARK_TEXT                      = BRUSH_DARK_TEXT.Color;
        public static readonly Color           COLOR_DEEP_GREEN                     = BRUSH_DEEP_GREEN.Color;
        public static readonly Color           COLOR_DEEP_GREEN_BRIGHTER_1          = BRUSH_DEEP_GREEN_BRIGHTER_1.Color;
        public static readonly Color           COLOR_DEEP_GREEN_BRIGHTER_2          = BRUSH_DEEP_GREEN_BRIGHTER_2.Color;
        public static readonly Color           COLOR_DEEP_PINK                      = BRUSH_DEEP_PINK.Color;
        public static readonly Color           COLOR_GOLD                           = BRUSH_GOLD.Color;
        public static readonly Color           COLOR_GRAY                           = BRUSH_GRAY.Color;
        public static readonly Color           COLOR_GREEN                          = BRUSH_GREEN.Color;
        public static readonly Color           COLOR_LAVENDER                       = BRUSH_LAVENDER.Color;
        public static readonly Color           COLOR_LAVENDER_DARKER_1              = BRUSH_LAVENDER_DARKER_1.Color;
        public static readonly Color           COLOR_LAVENDER_DARKER_2              = BRUSH_LAVENDER_DARKER_2.Color;
        public static readonly Color           COLOR_MAROON                         = BRUSH_MAROON.Color;
        public static readonly Color           COLOR_MAROON_BRIGHTER_1              = BRUSH_MAROON_BRIGHTER_1.Color;
        public static readonly Color           COLOR_MAROON_BRIGHTER_2              = BRUSH_MAROON_BRIGHTER_2.Color;
        public static readonly Color           COLOR_PURPLE                         = BRUSH_PURPLE.Color;
        public static readonly Color           COLOR_PURPLE_BRIGHTER_1              = BRUSH_PURPLE_BRIGHTER_1.Color;
        public static readonly Color           COLOR_PURPLE_BRIGHTER_2              = BRUSH_PURPLE_BRIGHTER_2.Color;
        public static readonly Color           COLOR_SCROLL_BAR                     = BRUSH_SCROLL_BAR.Color;
        public static readonly Color           COLOR_SCROLL_BAR_DARKER_1            = BRUSH_SCROLL_BAR_DARKER_1.Color;
        public static readonly Color           COLOR_SCROLL_BAR_DARKER_2            = BRUSH_SCROLL_BAR_DARKER_2.Color;

        #endregion Colors





        #region Fonts

        /// <summary>
        /// Each cast assumes the dictionary entry has exactly this type; an entry of another type
        /// throws InvalidCastException during type initialization.
        /// </summary>
        public static readonly FontFamily      FONT_FAMILY_CALIBRI                  = (FontFamily)GetResource("BrandStyleFontFamilyCalibri");
        public static readonly FontFamily      FONT_FAMILY_FAGO_PRO                 = (FontFamily)GetResource("BrandStyleFontFamilyFagoPro");
        public static readonly FontFamily      FONT_FAMILY_LUCIDA_CONSOLE           = (FontFamily)GetResource("BrandStyleFontFamilyLucidaConsole");

        /// <summary>
        /// Unboxed to Double, so the dictionary entry must hold a Double; an Int32 or a string in
        /// that slot fails the cast.
        /// </summary>
        public static readonly Double          FONT_SIZE_REGULAR                    = (Double)GetResource("BrandStyleFontSizeRegular");
        public static readonly Double          FONT_SIZE_MEDIUM                     = (Double)GetResource("BrandStyleFontSizeMedium");
        public static readonly Double          FONT_SIZE_LARGE                      = (Double)GetResource("BrandStyleFontSizeLarge");

        /// <summary>
        /// Measures text with invariant culture, left to right and a black brush, so the result is
        /// meant for sizing rather than for its colour.
        /// </summary>
        public static FormattedText FormatText(String text, Typeface font, Double size)
        {
            return new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, size, Brushes.Black);
        }

        public static FormattedText FormatText(String text, Typeface font)
        {
            return BrandStyle.FormatText(text, font, FONT_SIZE_REGULAR);
        }

        /// <summary>
        /// Defaults to normal Calibri at FONT_SIZE_REGULAR.
        /// </summary>
        public static FormattedText FormatText(String text)
        {
            return BrandStyle.FormatText(text, new Typeface(FONT_FAMILY_CALIBRI, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal));
        }

        #endregion Fonts





        #region Graphics

        public static readonly Double               INACTIVE_CONTROL_OPACITY        = (Double)GetResource("BrandStyleInactiveControlOpacity");

        /// <summary>
        /// Dash arrays are shared instances; changing one changes every shape that uses it unless
        /// the collection is frozen.
        /// </summary>
        public static readonly DoubleCollection     DASH_ARRAY_FOCUS                = (DoubleCollection)GetResource("BrandStyleDashArrayFocus");
        public static readonly DoubleCollection     DASH_ARRAY_PLACEHOLDER          = (DoubleCollection)GetResource("BrandStyleDashArrayPlaceholder");

        public static readonly ImageSource IMAGE_LOGO = (ImageSource)GetResource("BrandStyleImageLogo");

        #endregion Graphics





        #region Strings

        public static readonly String          STRING_CLAIM                         = (String)GetResource("BrandStyleStringClaim");

        #endregion Strings





        /// <summary>
        /// Returns the entry for a key, or throws when the key is absent or maps to null, so no
        /// field is ever left null.
        /// </summary>
        private static Object GetResource(String key)
        {
            var result = BrandStyle.resources[key];

            if (result != null)
                return result;

            throw new ResourceReferenceKeyNotFoundException();
        }
    }
}
