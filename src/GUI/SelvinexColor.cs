/*
 * Turns a brand dye, an opacity byte and a brightness offset into a System.Drawing.Color. The
 * Color getter puts the opacity into the alpha byte over the dye's integer value. Only when
 * Brightness is non-zero does it convert the channels to hue, saturation and luminance, shift the
 * luminance and convert back with HslToRgb. All constructors chain to the three-argument one,
 * supplying brightness 0 and opacity 255, or DISABLED_OPACITY for a disabled control. TextColor
 * picks one of four dyes for enabled or disabled text on light or dark backgrounds.
 */
using Selvinex.Common;
using System;
using System.Drawing;

namespace Selvinex.GUI
{
	/// <summary>
	/// Defines a customizable color for the text, icon and shadow of a Selvinex label.
	/// </summary>
	public struct SelvinexColor
	{
		/// <summary>
		/// Gets or sets the corporate color of the text, icon and shadow.
		/// </summary>
		public SelvinexColorBrandDye Dye { get; set; }

		/// <summary>
		/// Gets or sets the brightness in the range between -1 (black) and +1 (white), where 0 is the actual brightness as defined by the dye itself.
		/// </summary>
		public float Brightness { get; set; }

		/// <summary>
		/// Gets or sets the opacity of the label.
		/// </summary>
		public byte Opacity { get; set; }

		/// <summary>
		/// Gets a <see cref="Color"/> structure from the current <see cref="SelvinexColor"/>.
		/// </summary>
		public Color Color
		{
			// The Color is computed again on every read and nothing is cached, so a change to Dye,
			// Brightness or Opacity shows on the next read. Opacity is shifted into the top byte
			// and ORed over the dye's integer value, so Opacity 48 yields an alpha byte of 0x30.
			get
			{
				// create the initial color structure from the dye and the opacity:
				Color color = Color.FromArgb
				(
					(Opacity << 24) | (int)Dye
				);

				// apply the addional brightness, if any:
				if (Brightness != 0f)
				{
					// convert the RGB value from the dye into the HSL and apply the additional brightness parameter:
					RgbToHsl(color.R, color.G, color.B, out float hue, out float saturation, out float luminance);
					// Brightness is added to the luminance and passed through Utils.AdjustToRange
					// with bounds 0 and 1, while hue and saturation stay unchanged. Example: pure
					// red (255, 0, 0) gives hue 0, saturation 1 and luminance 0.5. With Brightness
					// 0.25 the luminance becomes 0.75, and HslToRgb returns 255, 127.5 and 127.5,
					// which the byte casts below truncate to (255, 127, 127).
					HslToRgb(hue, saturation, Utils.AdjustToRange(luminance + Brightness, 0f, 1f), out float red, out float green, out float blue);

					// assign the brightened color:
					color = Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
				}
				return color; // return the color values
			}
		}

		/// <summary>
		/// Constructs a new <see cref="SelvinexColor"/> instance with the given <see cref="SelvinexColorBrandDye"/>, brightness value, and opacity.
		/// </summary>
		/// <param name="dye">Defines the color as a whole.</param>
		/// <param name="brightness">Defines the brightness of the color in the range between &lt;-1&gt; (black) and &lt;+1&gt; (white), where &lt;0&gt; is the actual brightness as defined by the brand dye.</param>
		/// <param name="opacity">Defines the opacity of the label. For 255, the label gets rendered fully opaque, for 0 fully transparent.</param>
		public SelvinexColor(SelvinexColorBrandDye dye, float brightness, byte opacity)
			: this()
		{
			// The `: this()` call zeroes the struct first, because before C# 11 a struct
			// constructor cannot assign auto-implemented properties until every field is assigned.
			// Brightness is stored as given, with no range check.
			Dye			= dye;
			Brightness	= brightness;
			Opacity		= opacity;
		}

		/// <summary>
		/// Constructs a new fully opaque <see cref="SelvinexColor"/> instance with the given <see cref="SelvinexColorBrandDye"/>, brightness value, and opacity.
		/// </summary>
		/// <param name="dye">Defines the color as a whole.</param>
		/// <param name="brightness">Defines the brightness of the color in the range between &lt;-1&gt; (black) and &lt;+1&gt; (white), where &lt;0&gt; is the actual brightness as defined by the brand dye.</param>
		public SelvinexColor(SelvinexColorBrandDye dye, float brightness) : this(dye, brightness, 255) {}


		/// <summary>
		/// Defines the default corporate background color of a Selvinex form.
		/// </summary>
		public const SelvinexColorBrandDye BACKGROUND_DYE = SelvinexColorBrandDye.LayoutAzure;

		/// <summary>
		/// Defines the default corporate border color of a Selvinex panel.
		/// </summary>
		public const SelvinexColorBrandDye BORDER_DYE = SelvinexColorBrandDye.SecondaryDarkGray;

		/// <summary>
		/// Defines the default corporate text color of a Selvinex control.
		/// </summary>
		public const SelvinexColorBrandDye TEXT_DYE = SelvinexColorBrandDye.LayoutText;
		
		/// <summary>
		/// Defines the default opacity of a disabled control. A value of <see cref="System.Byte.MaxValue"/> (255) is fully opaque, and a value of <see cref="System.Byte.MinValue"/> (0) is fully transparent.
		/// </summary>
		public const byte DISABLED_OPACITY = 48;


		/// <summary>
		/// Constructs a new fully opaque <see cref="SelvinexColor"/> instance with the given <see cref="SelvinexColorBrandDye"/>, brightness value, and opacity.
		/// </summary>
		/// <param name="dye">Defines the color as a whole.</param>
		/// <param name="opacity">Defines the opacity of the label. For 255, the label gets rendered fully opaque, for 0 fully transparent.</param>
		public SelvinexColor(SelvinexColorBrandDye dye, byte opacity) : this(dye, 0f, opacity) {}

		/// <summary>
		/// Constructs a new fully opaque or transparent instance with the given <see cref="SelvinexColorBrandDye"/>, brightness value, and opacity.
		/// </summary>
		/// <param name="dye">Defines the color as a whole.</param>
		/// <param name="enabled">If this is true, the label gets rendered fully opaque, otherwise fully transparent.</param>
		public SelvinexColor(SelvinexColorBrandDye dye, bool enabled) : this(dye, 0f, enabled ? byte.MaxValue : DISABLED_OPACITY) {}

		/// <summary>
		/// Constructs a new default and fully opaque <see cref="SelvinexColor"/> instance with the given <see cref="SelvinexColorBrandDye"/>, brightness value, and opacity.
		/// </summary>
		/// <param name="dye">Defines the color as a whole.</param>
		public SelvinexColor(SelvinexColorBrandDye dye) : this(dye, 0f, 255) {}

		/// <summary>
		/// Gets a default color for displaying some text.
		/// </summary>
		/// <param name="enabled">If false, gets some greyish color.</param>
		/// <param name="inverted">If true, gets an inverted color scheme (back to foreground) for displaing text on dark backgrounds</param>
		/// <returns>An opaque selvinex color for text.</returns>
		public static SelvinexColor TextColor(bool enabled, bool inverted)
		{
			// Both schemes are returned fully opaque with brightness 0, so disabled text is greyed
			// by choosing a lighter or darker dye, not by DISABLED_OPACITY.
			if (inverted)
			{
				// return inverted color scheme for dark backgrounds:
				return new SelvinexColor(enabled ? SelvinexColorBrandDye.NeutralWhite : SelvinexColorBrandDye.NeutralLightGray);
			}
			else
			{
				// return neutral color sheme as used on almost bright backgrounds:
				return new SelvinexColor(enabled ? SelvinexColorBrandDye.NeutralDarkGray : SelvinexColorBrandDye.NeutralMediumGray);
			}
		}

		/// <summary>Converts a <see cref="SelvinexColorBrandDye"/> value into its integer value with full opacity.</summary>
		public static int DyeToArgb(SelvinexColorBrandDye dye) => (int)dye | unchecked((int)0xFF000000);

		/// <summary>
		/// Converts RGB values into hue, saturation and luminance values.
		/// </summary>
		private static void RgbToHsl(float red, float green, float blue, out float hue, out float saturation, out float luminance)
		{
			// Out parameters must be assigned on every path, and the if/else-if chains below end
			// without a final else, so this start value covers any unmatched branch.
			hue = saturation = luminance = 0f;

			// normalize the rgb values:
			red		/= 0xff;
			green	/= 0xff;
			blue	/= 0xff;

			// find the grayscale values:
			float max = Math.Max(red, Math.Max(green, blue));
			// max and min drive every formula below; their difference is zero for any grey.
			float min = Math.Min(red, Math.Min(green, blue));

			// calculate the hue:
			if (max == min)
			{
				hue = 0f;
			}
			else if (max == red && green >= blue)
			{
				hue = 60f * ((green - blue) / (max - min));
			}
			else if (max == red && green < blue)
			{
				// When red is the maximum and blue exceeds green, the term is negative, so 360 is
				// added to keep hue in 0 to 360. For example (1, 0, 0.5) gives 60 × -0.5 + 360 =
				// 330.
				hue = 60f * ((green - blue) / (max - min)) + 360f;
			}
			else if (max == green)
			{
				hue = 60f * ((blue - red) / (max - min)) + 120f;
			}
			else if (max == blue)
			{
				hue = 60f * ((red - green) / (max - min)) + 240f;
			}
			// calculate the luminance:
			luminance = 0.5f * (max + min);
			// calculate the saturation:
			if (luminance == 0f || max == min)
			{
				// Black or grey has no saturation, and this case also avoids dividing by max + min
				// when both are 0.
				saturation = 0f;
			}
			else if (luminance > 0f && luminance <= 0.5f)
			{
				saturation = (max - min) / (max + min);
			}
			else if (luminance > 0.5f)
			{
				// Above half luminance the denominator becomes 2 - max - min so saturation stays
				// within 0 to 1. For example max 1 and min 0.5 give 0.5 / 0.5 = 1.
				saturation = (max - min) / (2f - max - min);
			}
		}
		/// <summary>
		/// Converts hue, saturation and luminance values into RGB values.
		/// </summary>
		private static void HslToRgb(float hue, float saturation, float luminance, out float red, out float green, out float blue)
		{
			// Without saturation the hue has no effect, so all three channels get the luminance
			// scaled to 0 to 255, and the method returns early.
			if (saturation == 0f)
			{
				//then achromatic (gray)
				red = green = blue = luminance * 0xff;
				return;
			}
			// temp2 and temp1 are the upper and lower channel levels. For example luminance 0.75
			// and saturation 1 give temp2 = 1 and temp1 = 0.5.
			float temp2 = luminance < 0.5f ? (luminance * (1.0f + saturation)) : (luminance + saturation - (luminance * saturation));
			float temp1 = 2.0f * luminance - temp2;
			float third = 1.0f / 3.0f;
			float hueScaled = hue / 360f;
			// Red, green and blue sample the same hue curve, offset by +1/3, 0 and -1/3 of a turn.
			float[] colors = { hueScaled + third, hueScaled, hueScaled - third };
			for (int i = 0; i < 3; i++)
			{
				// An offset outside 0 to 1 wraps by one turn, so -1/3 becomes 2/3.
				if (colors[i] < 0f)
				{
					colors[i]++;
				}
				else if (colors[i] > 1f)
				{
					colors[i]--;
				}
				// The curve is piecewise. It rises from temp1 to temp2 over the first sixth, stays
				// at temp2 up to one half, falls back to temp1 by two thirds and stays at temp1
				// after that.
				if (colors[i] * 6f < 1f)
				{
					colors[i] = temp1 + ((temp2 - temp1) * 6f * colors[i]);
				}
				else if (colors[i] * 2f < 1f)
				{
					colors[i] = temp2;
				}
				else if (colors[i] * 3f < 2f)
				{
					colors[i] = temp1 + (temp2 - temp1) * ((2f / 3f) - colors[i]) * 6f;
				}
				else
				{
					colors[i] = temp1;
				}
			}
			// Channels come back as floats in 0 to 255, not bytes, and the caller casts them.
			red		= colors[0] * 0xff;
			green	= colors[1] * 0xff;
			blue	= colors[2] * 0xff;
		}
	}
}
