namespace Selvinex.WPF
{
	/// <summary>
	/// Event raised when a WpfButton is clicked, stamped via TimeEvent.
	/// </summary>
	public class WpfButtonClick : Common.TimeEvent
	{
		internal WpfButtonClick(WpfButton sender)
			:	base(sender)
		{}
	}
}
