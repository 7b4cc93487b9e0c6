namespace Selvinex.WPF {
	/// <summary>
	/// Font of a log box line; Regular is 0 and is therefore the default.
	/// </summary>
	public enum WpfLogBoxFontType
	{
		Regular
	}
}
