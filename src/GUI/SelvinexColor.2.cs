using System;
using System.Drawing;
using System.Linq;
using System.Windows;

using Selvinex.Common;

namespace Selvinex.GUI
{
    #region SelvinexColor

    /// <summary>
    /// Represents the main Selvinex colors.
    /// </summary>
    public struct SelvinexColor
    {
        /// <summary>
        /// Background color SelvinexColorBrandDye in ARGB format.
        /// </summary>
        public const SelvinexColorBrandDye BACKGROUND_DYE = SelvinexColorBrandDye.LayoutAzure;

        /// <summary>
        /// Default border color in ARGB format.
        /// </summary>
        public const SelvinexColorBrandDye BORDER_DYE = SelvinexColorBrandDye.SecondaryDarkGray;

        /// <summary>
        /// Text color SelvinexColorBrandDye in ARGB format.
        /// </summary>
        public const SelvinexColorBrandDye TEXT_DYE = SelvinexColorBrandDye.LayoutText;

        /// <summary>
        /// Opacity of disabled SelvinexColor.
        /// </summary>
        public const byte DISABLED_OPACITY = 48;

        /// <summary>
        /// Get or set the color SelvinexColorBrandDye in ARGB format ignoring the opacity.
        /// </summary>
        public SelvinexColorBrandDye Dye { get; set; }

        /// <summary>
        /// Get or set the lightness difference. Range [-1.0, 1.0].
        /// </summary>
        public float Brightness { get; set; }

        /// <summary>
        /// The obacity of the color. Range [0, 255].
        /// </summary>
        public byte Opacity { get; set; }

        /// <summary>
        /// Get actual SelvinexColor.
        /// </summary>
        public Color Color
        {
            get
            {
                // Opacity fills the top byte and the dye supplies the low 24 bits. For example,
                // opacity 48 with dye 0x191919 gives ARGB 0x30191919. Any dye bits above 0xFFFFFF
                // would merge into the alpha.
                Color color = Color.FromArgb(
                    Opacity << 24 | (int)Dye);
                // A zero brightness skips the HSL round trip, so the dye comes back exactly. The
                // round trip truncates channels when casting to byte, which can shift a channel by
                // one.
                if (Brightness != 0)
                {
                    float hue, satur, light;
                    RgbToHsl(
                        color.R,
                        color.G,
                        color.B,
                        out hue,
                        out satur,
                        out light);
                    float red, green, blue;
                    // Brightness is added to lightness and clamped to [0, 1], so +1.0 always
                    // yields white and -1.0 always yields black, whatever the dye.
                    HslToRgb(
                        hue,
                        satur,
                        Utils.AdjustToRange(light + Brightness, 0.0f, 1.0f),
                        out red,
                        out green,
                        out blue);
                    // Alpha is kept from the unadjusted color and only RGB changes. The float
                    // channels are truncated by the byte casts.
                    color = Color.FromArgb(
                        color.A,
                        (byte)red,
                        (byte)green,
                        (byte)blue);
                }
                return color;
            }
        }

        /// <summary>
        /// Initialize Selvinex SelvinexColor.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        /// <param name="brightness">Lightness difference. [-1.0, 1.0] compared to dye.</param>
        /// <param name="opacity">Opacity of color.</param>
        public SelvinexColor(
            SelvinexColorBrandDye dye,
            float brightness,
            byte opacity)
            : this()
        {
            // Values are not range checked. A brightness outside [-1, 1] still works because the
            // getter clamps the resulting lightness.
            Dye = dye;
            Brightness = brightness;
            Opacity = opacity;
        }

        /// <summary>
        /// Initialize SelvinexColor with full opacity.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        /// <param name="brightness">Brightness difference.</param>
        public SelvinexColor(
            SelvinexColorBrandDye dye,
            float brightness)
            : this(dye, brightness, 0xFF)
        {
        }

        /// <summary>
        /// Initialize SelvinexColor with original dye but different opacity.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        /// <param name="opacity">Opacity from 0 (transparent) to 255 (solid).</param>
        public SelvinexColor(
            SelvinexColorBrandDye dye,
            byte opacity)
            : this(dye, 0.0f, opacity)
        {
        }

        /// <summary>
        /// Initialize Selvinex SelvinexColor.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        /// <param name="enabled">True to set full opacity, false to use disabled opacity.</param>
        public SelvinexColor(
            SelvinexColorBrandDye dye,
            bool enabled)
            : this(dye, 0.0f, enabled ? (byte)0xFF : DISABLED_OPACITY)
        {
        }

        /// <summary>
        /// Initialize full opacity SelvinexColor.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        public SelvinexColor(SelvinexColorBrandDye dye)
            : this(dye, 0.0f, 0xFF)
        {
        }

        #region Static functions

        /// <summary>
        /// Get text SelvinexColor based on enabled state and inverted flag.
        /// </summary>
        /// <param name="enabled">Enabled state.</param>
        /// <param name="inverted">Inverted flag.</param>
        /// <returns>Text SelvinexColor.</returns>
        public static SelvinexColor TextColor(
            bool enabled,
            bool inverted)
        {
            // The result is always fully opaque. The disabled state is expressed by a different
            // dye value here, while the bool constructor lowers opacity instead.
            return inverted ?
                   new SelvinexColor(enabled ? SelvinexColorBrandDye.PrimaryText : SelvinexColorBrandDye.LayoutLavender) :
                   new SelvinexColor(enabled ? SelvinexColorBrandDye.LayoutText : SelvinexColorBrandDye.SecondaryGray);
        }

        /// <summary>
        /// Get ARGB color of SelvinexColorBrandDye.
        /// </summary>
        /// <param name="dye">Color SelvinexColorBrandDye.</param>
        /// <returns>ARGB color.</returns>
        public static int DyeToArgb(SelvinexColorBrandDye dye)
        {
            // The unchecked cast is needed because 0xFF000000 exceeds int.MaxValue, so the result
            // is negative. For example, dye 0x191919 gives 0xFF191919, which is -15132391.
            return unchecked((int)0xFF000000) | (int)dye;
        }

        #endregion

        #region RGB/HSL conversion

        /// <summary>
        /// Convert RGB to HSL.
        /// </summary>
        /// <param name="red">Byte red.</param>
        /// <param name="green">Byte green.</param>
        /// <param name="blue">Byte blue.</param>
        /// <param name="hue">Float hue. [0-360].</param>
        /// <param name="satur">Float satur. [0-1].</param>
        /// <param name="light">Float lightness. [0-1].</param>
        private static void RgbToHsl(
            float red,
            float green,
            float blue,
            out float hue,
            out float satur,
            out float light)
        {
            // Initialize hue, satur and lum
            hue = satur = light = 0;

            // Calculate min and max
            red /= 255.0f;
            green /= 255.0f;
            blue /= 255.0f;
            // The parameters are floats although documented as bytes. Callers pass 0-255 values,
            // which the divisions above scale into [0, 1].
            float max = Math.Max(red, Math.Max(green, blue));
            float min = Math.Min(red, Math.Min(green, blue));

            // Calculate hue
            if (max == min)
            {
                // For grey the hue is undefined and 0 is used. This also ensures the later
                // branches never divide by a zero max - min.
                hue = 0;
            }
            else if (max == red && green >= blue)
            {
                hue = 60.0f * (green - blue) / (max - min);
            }
            else if (max == red && green < blue)
            {
                // Red is max but blue exceeds green, so the raw term is negative and adding 360
                // keeps hue in [0, 360). For example, (255, 0, 128) gives about -30 + 360 = 330.
                hue = 60.0f * (green - blue) / (max - min) + 360;
            }
            else if (max == green)
            {
                // The green sector is centred on 120 and the blue sector on 240. The term adds -60
                // to +60 around that centre.
                hue = 60.0f * (blue - red) / (max - min) + 120;
            }
            else if (max == blue)
            {
                hue = 60.0f * (red - green) / (max - min) + 240;
            }

            // Calculate lum
            light = 0.5f * (max + min);

            // Calculate sat
            if (light == 0 || max == min)
            {
                satur = 0.0f;
            }
            else if (light > 0 && light <= 0.5)
            {
                // The dark half divides by max + min and the light half by 2 - max - min. Both
                // denominators are positive here because max != min keeps light strictly between 0
                // and 1.
                satur = (max - min) / (max + min);
            }
            else if (light > 0.5)
            {
                satur = (max - min) / (2 - max - min);
            }
        }

        /// <summary>
        /// Convert HSL to RGB.
        /// </summary>
        /// <param name="hue">Float hue. [0-360].</param>
        /// <param name="satur">Float satur. [0-1].</param>
        /// <param name="light">Float lightness. [0-1].</param>
        /// <param name="red">Byte red</param>
        /// <param name="green">Byte geen</param>
        /// <param name="blue">Byte blue</param>
        private static void HslToRgb(
            float hue,
            float satur,
            float light,
            out float red,
            out float green,
            out float blue)
        {
            // Achromatic (grey)
            if (satur == 0)
            {
                // Grey needs no hue, so all channels equal the lightness scaled to 0-255.
                red = green = blue = light * 255;
                return;
            }

            // Calculate temporary var 1
            float q =
                light < 0.5 ?
                light * (satur + 1) :
                (light + satur - (light * satur));

            // Calculate temporary var 2
            float p = (light * 2) - q;

            // Calculate hue temporary var
            float hk = hue / 360;

            // Calculate tempRed, tempGreen, tempBlue
            float[] t =
            {
                hk + 0.33333334f,
                hk,
                hk - 0.33333334f
            };

            // Calculate red, green and blue
            for (int i = 0; i < 3; i++)
            {
                // Red and blue sit a third of the hue circle either side of green, and wrapping
                // keeps each offset in [0, 1]. For example, hue 0 gives red 1/3, green 0 and blue
                // -1/3, which wraps to 2/3.
                if (t[i] < 0)
                {
                    t[i] += 1;
                }
                else if (t[i] > 1)
                {
                    t[i] -= 1;
                }
                // This is a piecewise ramp between p and q: rising in the first sixth, flat at q
                // up to a half, falling until two thirds, then p. For example, hue 0, saturation 1
                // and lightness 0.5 give q 1, p 0 and RGB (255, 0, 0).
                if ((t[i] * 6) < 1)
                {
                    t[i] = p + ((q - p) * 6 * t[i]);
                }
				else if ((t[i] * 2) < 1)
				{
					t[i] = q;
				}
				else if ((t[i] * 3) < 2)
				{
					t[i] = p + ((q - p) * (0.6666667f - t[i]) * 6);
				}
				else
				{
					t[i] = p; 
				}
            }

            // Return from function with output
            red = t[0] * 255;
            green = t[1] * 255;
            blue = t[2] * 255;
        }

        #endregion
    }

    #endregion
}
