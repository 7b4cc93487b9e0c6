/*
 * Fieldbus kinds numbered 0 to 7 by order; only Unknown has display texts.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	public enum IxterenFieldbusType
	{
		// No fieldbus chosen; -1 keeps the numbers of the others.
		None = -1,

		[Localizer(
			"Unknown",
			"Unbekannt")]
		Unknown,

		Profinet,

		EtherNetIP,

		EtherCAT,

		ModbusTCP,

		CommonEthernet,

		IOLink,

		ModbusRTU
	}
}
