namespace Selvinex.WPF {
	/// <summary>
	/// Same names and order as WpfIndicatorColor, but it is a separate type, so converting between
	/// the two needs a cast.
	/// </summary>
	public enum WpfTextBlockFontColor
	{
		Azure,
		Black,
		Blue,
		Cyan,
		Gold,
		Gray,
		Green,
		Lavender,
		Orange,
		Pink,
		Purple,
		Red,
		White
	}
}
