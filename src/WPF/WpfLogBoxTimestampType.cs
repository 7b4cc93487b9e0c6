namespace Selvinex.WPF {
	/// <summary>
	/// Time stamp written before a log box line; None is 0, so a line shows the bare message by
	/// default.
	/// </summary>
	public enum WpfLogBoxTimestampType
	{
		None,
		HhMmSs,
		HhMmSsFff
	}
}
