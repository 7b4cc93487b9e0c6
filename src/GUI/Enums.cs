namespace Selvinex.GUI
{
    /// <summary>
    /// Every member packs a colour as 0xRRGGBB: red shifted 16, green shifted 8, blue in the low
    /// byte. For example Cyan is (0x00&lt;&lt;16)|(0x9E&lt;&lt;8)|0xE0 = 0x009EE0 = 40672. No alpha
    /// byte is stored, so a consumer has to supply opacity itself. The value is the colour, which
    /// means two members with the same RGB would collide and become aliases of each other.
    /// </summary>
    public enum SelvinexButtonColorScheme 
    {
        Azure = ((0xEA << 16) | (0xF2 << 8) | 0xF9), // (234, 242, 249)
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Lavender = ((0xD7 << 16) | (0xE2 << 8) | 0xED), // (215,226,237)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
        Purple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
    }

    /// <summary>
    /// Same 0xRRGGBB packing as the button scheme. Members sharing a name with another scheme also
    /// share its RGB, so Blue is 0x003D6A in both, which lets the value be converted from one
    /// scheme to another. Gold is 0xD8BA22 = 14203426.
    /// </summary>
    public enum SelvinexCheckBoxColorScheme
    {
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gold = ((0xD8 << 16) | (0xBA << 8) | 0x22), // (216,186,34)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Pink = ((0xD2 << 16) | (0x00 << 8) | 0x6F), // (210,0,111)
        Purple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
    }

    /// <summary>
    /// The brand palette that every control scheme draws its values from. PrimaryText is 0xFFFFFF =
    /// 16777215. SecondaryGreen (0x75BB3B) differs from SecondaryDeepGreen (0x009263), and the
    /// Green entries in the control schemes use the deep value except in the indicator scheme.
    /// Distinct RGB per member keeps names from aliasing.
    /// </summary>
    public enum SelvinexColorBrandDye
    {
        PrimaryDarkBlue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        PrimaryCyan100 = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        PrimaryText = ((0xFF << 16) | (0xFF << 8) | 0xFF), // (255,255,255)

        LayoutCyan70 = ((0x1B << 16) | (0xBB << 8) | 0xE9), // (27,187,233)
        LayoutCyan50 = ((0x84 << 16) | (0xD0 << 8) | 0xF0), // (132,208,240)
        LayoutCyan35 = ((0xB0 << 16) | (0xDF << 8) | 0xF5), // (176,223,245)
        LayoutAzure = ((0xEA << 16) | (0xF2 << 8) | 0xF9), // (234,242,249)
        LayoutLavender = ((0xD7 << 16) | (0xE2 << 8) | 0xED), // (215,226,237)
        LayoutText = ((0x19 << 16) | (0x19 << 8) | 0x19), // (25,25,25)

        SecondaryDeepPink = ((0xD2 << 16) | (0x00 << 8) | 0x6F), // (210,0,111)
        SecondaryGreen = ((0x75 << 16) | (0xBB << 8) | 0x3B), // (117,187,59)
        SecondaryDarkGray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        SecondaryDeepGreen = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        SecondaryMaroon = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        SecondaryPurple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
        SecondaryDarkOrange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
        SecondaryGold = ((0xD8 << 16) | (0xBA << 8) | 0x22), // (216,186,34)
        SecondaryGray = ((0x99 << 16) | (0x99 << 8) | 0x99), // (153,153,153)
        SecondaryDarkBrown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
    }

    /// <summary>
    /// Chooses the icon shown in a dialog; None is 0, the default, meaning no icon.
    /// </summary>
    internal enum SelvinexDialogPicture
    {
        None,
        Info,
        Question,
        Warning,
        Error
    }

    /// <summary>
    /// Packed 0xRRGGBB like the other schemes. It has no light Azure or Lavender entry, so only
    /// dark tones are available for group boxes; Red is 0xA10000 = 10551296.
    /// </summary>
    public enum SelvinexGroupBoxColorScheme
    {
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
        Purple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
    }

    /// <summary>
    /// Packed 0xRRGGBB. Green here is 0x75BB3B, the brand SecondaryGreen, not the 0x009263 used as
    /// Green in the other schemes, so converting by value across schemes maps it to a different
    /// name.
    /// </summary>
    public enum SelvinexIndicatorColor
    {
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Green = ((0x75 << 16) | (0xBB << 8) | 0x3B), // (117,187,59)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
        Gold = ((0xD8 << 16) | (0xBA << 8) | 0x22), // (216,186,34)
        Pink = ((0xD2 << 16) | (0x00 << 8) | 0x6F), // (210,0,111)
    }

    /// <summary>
    /// Packed 0xRRGGBB. The members and values match the checkbox and radio button schemes, so a
    /// value can move between those three enums without changing colour.
    /// </summary>
    public enum SelvinexInlayColorScheme
    {
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gold = ((0xD8 << 16) | (0xBA << 8) | 0x22), // (216,186,34)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Pink = ((0xD2 << 16) | (0x00 << 8) | 0x6F), // (210,0,111)
        Purple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
    }

    /// <summary>
    /// Direction the inlay opacity gradient runs; TopToBottom is 0 and is the default.
    /// </summary>
    public enum SelvinexInlayOpacityType
    {
        TopToBottom,
        LeftToRight,
        BottomToTop,
        RightToLeft
    }

    /// <summary>
    /// Label font presets; Standard is 0 and is the default for an unset value.
    /// </summary>
    public enum SelvinexLabelFontProfile
    {
        Standard,
        Bold,
        Medium,
        Large,
    }

    /// <summary>
    /// Packed 0xRRGGBB, with the same member set as the checkbox and inlay schemes; Pink is
    /// 0xD2006F = 13762671.
    /// </summary>
    public enum SelvinexRadioButtonColorScheme
    {
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gold = ((0xD8 << 16) | (0xBA << 8) | 0x22), // (216,186,34)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Pink = ((0xD2 << 16) | (0x00 << 8) | 0x6F), // (210,0,111)
        Purple = ((0x75 << 16) | (0x00 << 8) | 0x67), // (117,0,103)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
    }

    /// <summary>
    /// Packed 0xRRGGBB with the same members as the button scheme, including the light Azure
    /// 0xEAF2F9 and Lavender 0xD7E2ED.
    /// </summary>
    public enum SelvinexTrackBarColorScheme
    {
        Azure = ((0xEA << 16) | (0xF2 << 8) | 0xF9), // (234, 242, 249)
        Blue = ((0x00 << 16) | (0x3D << 8) | 0x6A), // (0,61,106)
        Cyan = ((0x00 << 16) | (0x9E << 8) | 0xE0), // (0,158,224)
        Gray = ((0x3F << 16) | (0x3F << 8) | 0x3F), // (63,63,63)
        Green = ((0x00 << 16) | (0x92 << 8) | 0x63), // (0,146,99)
        Lavender = ((0xD7 << 16) | (0xE2 << 8) | 0xED), // (215,226,237)
        Red = ((0xA1 << 16) | (0x00 << 8) | 0x00), // (161,0,0)
        Orange = ((0xCE << 16) | (0x64 << 8) | 0x00), // (206,100,0)
        Brown = ((0x4F << 16) | (0x13 << 8) | 0x00), // (79,19,0)
    }
}
