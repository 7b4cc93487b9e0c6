namespace Selvinex.WPF {
	/// <summary>
	/// Calibri is 0 and is therefore the default family.
	/// </summary>
	public enum WpfTextBlockFontFamily
	{
		Calibri,
		FagoPro
	}
}
