namespace Selvinex.WPF {
	/// <summary>
	/// Regular is 0 and is therefore the default size.
	/// </summary>
	public enum WpfTextBlockFontSize
	{
		Regular,
		Medium,
		Large
	}
}
