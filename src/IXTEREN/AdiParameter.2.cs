namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Defines format of ADI parameter.
	/// </summary>
	public enum AdiParameterFormat
	{
		/// <summary>
		/// Presumably chooses between default and hexadecimal display of the value.
		/// </summary>
		DEFAULT = 0,
		HEX = 1
	}

	/// <summary>
	/// Defines group of ADI parameter.
	/// </summary>
	public enum AdiParameterGroup
	{
		Identification = 0,
		Firmware = 1,
		Controller = 2,
		Temperature = 3,
		Voltage = 4,
		Statistics = 5,
		/// <summary>
		/// Group for parameters that fit no other group.
		/// </summary>
		Ungrouped = 6,
	}

	/// <summary>
	/// Defines validity of ADI parameter.
	/// </summary>
	public enum AdiParameterValidity
	{
		Ok = 0,
		NoData = 1,
		WrongLength = 2,
		/// <summary>
		/// Statuses describe why a parameter value could not be used.
		/// </summary>
		OutOfRange = 3,
	}
}
