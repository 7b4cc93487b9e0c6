namespace Selvinex.WPF {
	/// <summary>
	/// Off is 0, so a button does not flash by default.
	/// </summary>
	public enum WpfButtonFlashingMode {
		Off,
		Slow,
		Fast
	}
}
