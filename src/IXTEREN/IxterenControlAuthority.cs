/*
 * Three authority values, numbered 0 to 2 by declaration order, each with display texts.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	public enum IxterenControlAuthority
	{
		[Localizer(
			"Internal",
			"Intern")]
		SERVICE,
		[Localizer(
			"Fieldbus",
			"Feldbus")]
		FIELDBUS,
		[Localizer(
			"Ethernet",
			"Ethernet")]
		ETHERNET
	}
}
