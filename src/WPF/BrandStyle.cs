/*
 * Exposes the brand palette, fonts, sizes, dash patterns, logo and a string as static read-only
 * fields, each pulled once from a XAML resource dictionary when the class is first touched, and
 * offers text measurement and path shortening built on them. Static initialisation runs top to
 * bottom: the dictionary loads, each field is looked up by key and cast, and the colour fields
 * then read the brushes declared before them. ShrinkPath measures every candidate string through
 * FormatText, which defaults to Calibri at the regular size, so both depend on those fields having
 * loaded. A missing key or a wrong type fails the whole type initialiser.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Selvinex.WPF
{
    public static class BrandStyle
    {
        /// <summary>
        /// This must stay the first static field. Initialisers run in declaration order, and every
        /// GetResource call below reads this field, so moving it down would leave it null when
        /// those calls run. Helpers.LoadDictionary resolves the name to WPF/BrandStyle.xaml in the
        /// Selvinex assembly.
        /// </summary>
        private static readonly ResourceDictionary resources = Helpers.LoadDictionary(typeof(BrandStyle).Name);

        /// <summary>
        /// Each cast throws InvalidCastException if the entry under that key is not a
        /// SolidColorBrush. Like a missing key, this surfaces as a TypeInitializationException on
        /// first use of BrandStyle, and the class then stays unusable for the rest of the process.
        /// </summary>
        public static readonly SolidColorBrush BRUSH_AZURE = (SolidColorBrush)GetResource("BrandStyleBrushAzure");
        public static readonly SolidColorBrush BRUSH_AZURE_DARKER_1 = (SolidColorBrush)GetResource("BrandStyleBrushAzureDarker1");
        public static readonly SolidColorBrush BRUSH_AZURE_DARKER_2 = (SolidColorBrush)GetResource("BrandStyleBrushAzureDarker2");
        public static readonly SolidColorBrush BRUSH_BORDER = (SolidColorBrush)GetResource("BrandStyleBrushBorder");
        public static readonly SolidColorBrush BRUSH_BRIGHT_TEXT = (SolidColorBrush)GetResource("BrandStyleBrushBrightText");
        public static readonly SolidColorBrush BRUSH_CYAN_50 = (SolidColorBrush)GetResource("BrandStyleBrushCyan50");
        public static readonly SolidColorBrush BRUSH_CYAN = (SolidColorBrush)GetResource("BrandStyleBrushCyan");
        public static readonly SolidColorBrush BRUSH_CYAN_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushCyanBrighter1");
        public static readonly SolidColorBrush BRUSH_CYAN_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushCyanBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlue");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlueBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_BLUE_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushDarkBlueBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrown");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrownBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_BROWN_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushDarkBrownBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY = (SolidColorBrush)GetResource("BrandStyleBrushDarkGray");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushDarkGrayBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_GRAY_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushDarkGrayBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrange");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrangeBrighter1");
        public static readonly SolidColorBrush BRUSH_DARK_ORANGE_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushDarkOrangeBrighter2");
        public static readonly SolidColorBrush BRUSH_DARK_TEXT = (SolidColorBrush)GetResource("BrandStyleBrushDarkText");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreen");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreenBrighter1");
        public static readonly SolidColorBrush BRUSH_DEEP_GREEN_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushDeepGreenBrighter2");
        public static readonly SolidColorBrush BRUSH_DEEP_PINK = (SolidColorBrush)GetResource("BrandStyleBrushDeepPink");
        public static readonly SolidColorBrush BRUSH_GOLD = (SolidColorBrush)GetResource("BrandStyleBrushGold");
        public static readonly SolidColorBrush BRUSH_GRAY = (SolidColorBrush)GetResource("BrandStyleBrushGray");
        public static readonly SolidColorBrush BRUSH_GREEN = (SolidColorBrush)GetResource("BrandStyleBrushGreen");
        public static readonly SolidColorBrush BRUSH_LAVENDER = (SolidColorBrush)GetResource("BrandStyleBrushLavender");
        public static readonly SolidColorBrush BRUSH_LAVENDER_DARKER_1 = (SolidColorBrush)GetResource("BrandStyleBrushLavenderDarker1");
        public static readonly SolidColorBrush BRUSH_LAVENDER_DARKER_2 = (SolidColorBrush)GetResource("BrandStyleBrushLavenderDarker2");
        public static readonly SolidColorBrush BRUSH_MAROON = (SolidColorBrush)GetResource("BrandStyleBrushMaroon");
        public static readonly SolidColorBrush BRUSH_MAROON_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushMaroonBrighter1");
        public static readonly SolidColorBrush BRUSH_MAROON_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushMaroonBrighter2");
        public static readonly SolidColorBrush BRUSH_PURPLE = (SolidColorBrush)GetResource("BrandStyleBrushPurple");
        public static readonly SolidColorBrush BRUSH_PURPLE_BRIGHTER_1 = (SolidColorBrush)GetResource("BrandStyleBrushPurpleBrighter1");
        public static readonly SolidColorBrush BRUSH_PURPLE_BRIGHTER_2 = (SolidColorBrush)GetResource("BrandStyleBrushPurpleBrighter2");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR = (SolidColorBrush)GetResource("BrandStyleBrushScrollBar");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR_DARKER_1 = (SolidColorBrush)GetResource("BrandStyleBrushScrollBarDarker1");
        public static readonly SolidColorBrush BRUSH_SCROLL_BAR_DARKER_2 = (SolidColorBrush)GetResource("BrandStyleBrushScrollBarDarker2");

        /// <summary>
        /// These read the brushes above, so they must be declared after them. Each holds the Color
        /// value the brush had when the class initialised.
        /// </summary>
        public static readonly Color COLOR_AZURE = BRUSH_AZURE.Color;
        public static readonly Color COLOR_AZURE_DARKER_1 = BRUSH_AZURE_DARKER_1.Color;
        public static readonly Color COLOR_AZURE_DARKER_2 = BRUSH_AZURE_DARKER_2.Color;
        public static readonly Color COLOR_BORDER = BRUSH_BORDER.Color;
        public static readonly Color COLOR_BRIGHT_TEXT = BRUSH_BRIGHT_TEXT.Color;
        public static readonly Color COLOR_CYAN_50 = BRUSH_CYAN_50.Color;
        public static readonly Color COLOR_CYAN = BRUSH_CYAN.Color;
        public static readonly Color COLOR_CYAN_BRIGHTER_1 = BRUSH_CYAN_BRIGHTER_1.Color;
        public static readonly Color COLOR_CYAN_BRIGHTER_2 = BRUSH_CYAN_BRIGHTER_2.Color;
        public static readonly Color COLOR_DARK_BLUE = BRUSH_DARK_BLUE.Color;
        public static readonly Color COLOR_DARK_BLUE_BRIGHTER_1 = BRUSH_DARK_BLUE_BRIGHTER_1.Color;
        public static readonly Color COLOR_DARK_BLUE_BRIGHTER_2 = BRUSH_DARK_BLUE_BRIGHTER_2.Color;
        public static readonly Color COLOR_DARK_BROWN = BRUSH_DARK_BROWN.Color;
        public static readonly Color COLOR_DARK_BROWN_BRIGHTER_1 = BRUSH_DARK_BROWN_BRIGHTER_1.Color;
        public static readonly Color COLOR_DARK_BROWN_BRIGHTER_2 = BRUSH_DARK_BROWN_BRIGHTER_2.Color;
        public static readonly Color COLOR_DARK_GRAY = BRUSH_DARK_GRAY.Color;
        public static readonly Color COLOR_DARK_GRAY_BRIGHTER_1 = BRUSH_DARK_GRAY_BRIGHTER_1.Color;
        public static readonly Color COLOR_DARK_GRAY_BRIGHTER_2 = BRUSH_DARK_GRAY_BRIGHTER_2.Color;
        public static readonly Color COLOR_DARK_ORANGE = BRUSH_DARK_ORANGE.Color;
        public static readonly Color COLOR_DARK_ORANGE_BRIGHTER_1 = BRUSH_DARK_ORANGE_BRIGHTER_1.Color;
        public static readonly Color COLOR_DARK_ORANGE_BRIGHTER_2 = BRUSH_DARK_ORANGE_BRIGHTER_2.Color;
        public static readonly Color COLOR_DARK_TEXT = BRUSH_DARK_TEXT.Color;
        public static readonly Color COLOR_DEEP_GREEN = BRUSH_DEEP_GREEN.Color;
        public static readonly Color COLOR_DEEP_GREEN_BRIGHTER_1 = BRUSH_DEEP_GREEN_BRIGHTER_1.Color;
        public static readonly Color COLOR_DEEP_GREEN_BRIGHTER_2 = BRUSH_DEEP_GREEN_BRIGHTER_2.Color;
        public static readonly Color COLOR_DEEP_PINK = BRUSH_DEEP_PINK.Color;
        public static readonly Color COLOR_GOLD = BRUSH_GOLD.Color;
        public static readonly Color COLOR_GRAY = BRUSH_GRAY.Color;
        public static readonly Color COLOR_GREEN = BRUSH_GREEN.Color;
        public static readonly Color COLOR_LAVENDER = BRUSH_LAVENDER.Color;
        public static readonly Color COLOR_LAVENDER_DARKER_1 = BRUSH_LAVENDER_DARKER_1.Color;
        public static readonly Color COLOR_LAVENDER_DARKER_2 = BRUSH_LAVENDER_DARKER_2.Color;
        public static readonly Color COLOR_MAROON = BRUSH_MAROON.Color;
        public static readonly Color COLOR_MAROON_BRIGHTER_1 = BRUSH_MAROON_BRIGHTER_1.Color;
        public static readonly Color COLOR_MAROON_BRIGHTER_2 = BRUSH_MAROON_BRIGHTER_2.Color;
        public static readonly Color COLOR_PURPLE = BRUSH_PURPLE.Color;
        public static readonly Color COLOR_PURPLE_BRIGHTER_1 = BRUSH_PURPLE_BRIGHTER_1.Color;
        public static readonly Color COLOR_PURPLE_BRIGHTER_2 = BRUSH_PURPLE_BRIGHTER_2.Color;
        public static readonly Color COLOR_SCROLL_BAR = BRUSH_SCROLL_BAR.Color;
        public static readonly Color COLOR_SCROLL_BAR_DARKER_1 = BRUSH_SCROLL_BAR_DARKER_1.Color;
        public static readonly Color COLOR_SCROLL_BAR_DARKER_2 = BRUSH_SCROLL_BAR_DARKER_2.Color;

        /// <summary>
        /// FONT_FAMILY_CALIBRI is also the face FormatText uses when no typeface is given, and so
        /// the face ShrinkPath measures with.
        /// </summary>
        public static readonly FontFamily FONT_FAMILY_CALIBRI = (FontFamily)GetResource("BrandStyleFontFamilyCalibri");
        public static readonly FontFamily FONT_FAMILY_FAGO_PRO = (FontFamily)GetResource("BrandStyleFontFamilyFagoPro");
        public static readonly FontFamily FONT_FAMILY_LUCIDA_CONSOLE = (FontFamily)GetResource("BrandStyleFontFamilyLucidaConsole");

        /// <summary>
        /// Unboxing to double succeeds only when the stored value is a boxed double. These entries
        /// must be typed as double in the XAML, not as integers or strings, or initialisation
        /// fails.
        /// </summary>
        public static readonly double FONT_SIZE_REGULAR = (double)GetResource("BrandStyleFontSizeRegular");
        public static readonly double FONT_SIZE_MEDIUM = (double)GetResource("BrandStyleFontSizeMedium");
        public static readonly double FONT_SIZE_LARGE = (double)GetResource("BrandStyleFontSizeLarge");

        public static readonly double INACTIVE_CONTROL_OPACITY = (double)GetResource("BrandStyleInactiveControlOpacity");

        public static readonly DoubleCollection DASH_ARRAY_FOCUS = (DoubleCollection)GetResource("BrandStyleDashArrayFocus");
        public static readonly DoubleCollection DASH_ARRAY_PLACEHOLDER = (DoubleCollection)GetResource("BrandStyleDashArrayPlaceholder");

        public static readonly ImageSource IMAGE_LOGO = (ImageSource)GetResource("BrandStyleImageLogo");

        public static readonly string STRING_CLAIM = (string)GetResource("BrandStyleStringClaim");

        /// <summary>
        /// The ResourceDictionary indexer yields null for an unknown key, and the type pattern
        /// matches only a non-null value. An absent key and a key that holds null therefore both
        /// end in the exception.
        /// </summary>
        private static object GetResource(string key)
        {
            if (resources[key] is object resource)
                return resource;

            throw new ResourceReferenceKeyNotFoundException();
        }

        /// <summary>
        /// Builds text for measuring. The foreground is fixed to black, the culture is invariant
        /// and the flow is left to right. PixelsPerDip comes from the DPI of the given visual, so
        /// widths match the scaling of the monitor that visual is on.
        /// </summary>
        public static FormattedText FormatText(Visual visual, string text, Typeface font, double size)
        {
            return new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, size, Brushes.Black, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
        }

        public static FormattedText FormatText(Visual visual, string text, Typeface font)
        {
            // Falls back to the regular brand size.
            return FormatText(visual, text, font, FONT_SIZE_REGULAR);
        }

        public static FormattedText FormatText(Visual visual, string text)
        {
            // Calibri at normal style, weight and stretch, which is the combination every
            // ShrinkPath measurement uses.
            return FormatText(visual, text, new Typeface(FONT_FAMILY_CALIBRI, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal));
        }

        /// <summary>
        /// Returns path unchanged when limit is zero or negative, or when the text already measures
        /// narrower than limit. Otherwise it hides ever more middle segments behind "...", then
        /// trims the front of the last segment, and returns an empty string when even that cannot
        /// fit. Widths are those of Calibri at the regular size, so text drawn in another font or
        /// size may not match limit.
        /// </summary>
        public static string ShrinkPath(Visual visual, string path, double limit, char separator)
        {
            string output = path;

            // index is how many segments the current pass collapses. It rises by one per pass, and
            // each pass rebuilds from the original path rather than from the previous output.
            int index = 0;
            while (limit > 0 && FormatText(visual, output).WidthIncludingTrailingWhitespace >= limit)
            {
                // Splitting drops empty entries, so a leading, trailing or doubled separator is
                // absent from every shortened result.
                List<string> folders = new List<string>(path.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries));

                // Once index reaches the segment count, only the last segment is left to keep, so
                // the method switches to trimming characters off its front. A path with a single
                // segment goes here on the first pass.
                if (++index == folders.Count)
                {
                    // Starting at 1 always drops at least one character, so the whole last segment
                    // behind "..." is never tried. For file.txt the candidates run ...ile.txt,
                    // ...le.txt, and so on down to ...t. A one-character segment skips the loop
                    // entirely.
                    for (int i = 1; i < folders.Last().Length; ++i)
                    {
                        if (FormatText(visual, output = "..." + folders.Last().Substring(i)).WidthIncludingTrailingWhitespace < limit)
                            return output;
                    }

                    // Reached when no suffix fits, so the caller gets nothing to display.
                    return string.Empty;
                }

                // The gap leans toward the start. Take C:, Users, Me, Documents, Projects, App and
                // file.txt with a backslash separator. At index 1, middle is 3 and only Documents
                // goes. At index 2, middle is 2 and Me and Documents go, giving
                // C:\Users\...\Projects\App\file.txt. At index 6, middle is 0, giving
                // ...\file.txt. Because middle plus index never exceeds the count, RemoveRange
                // stays in bounds.
                int middle = (folders.Count - index) / 2;

                folders.RemoveRange(middle, index);
                folders.Insert(middle, "...");

                // The "..." marker is joined with separators like any other segment, and the loop
                // condition measures the result.
                output = string.Join(separator.ToString(), folders);
            }

            // This is either the untouched path or the first middle-collapsed form that measured
            // below limit.
            return output;
        }
    }
}
