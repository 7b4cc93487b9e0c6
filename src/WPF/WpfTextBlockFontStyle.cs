namespace Selvinex.WPF {
	/// <summary>
	/// These are exclusive values, not flags, so only one style can be selected at a time.
	/// </summary>
	public enum WpfTextBlockFontStyle
	{
		Regular,
		Bold,
		Italic,
		Underline,
		Strikethrough
	}
}
