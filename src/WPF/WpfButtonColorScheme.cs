namespace Selvinex.WPF {
	/// <summary>
	/// Colour choices for the button control; values follow declaration order from 0.
	/// </summary>
	public enum WpfButtonColorScheme {
		Azure,
		Black,
		Blue,
		Brown,
		Cyan,
		Green,
		Lavender,
		Orange,
		Purple,
		Red
	}
}
