namespace Selvinex.WPF {
	/// <summary>
	/// Stroke colours for the symbol button. This set leaves out Azure, Lavender and White.
	/// </summary>
	public enum WpfSymbolButtonStrokeColor
	{
		Black,
		Blue,
		Cyan,
		Gold,
		Gray,
		Green,
		Orange,
		Pink,
		Purple,
		Red
	}
}
