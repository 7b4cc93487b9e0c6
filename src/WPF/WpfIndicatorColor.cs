namespace Selvinex.WPF {
	/// <summary>
	/// This list is not the same as WpfTextBlockFontColor's, so an indicator colour does not always
	/// have a text colour of the same name.
	/// </summary>
	public enum WpfIndicatorColor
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
