namespace Selvinex.WPF {
	/// <summary>
	/// Off is 0, so a newly created value leaves the indicator dark.
	/// </summary>
	public enum WpfIndicatorState
	{
		Off,
		On,
		SlowFlashing,
		FastFlashing
	}
}
