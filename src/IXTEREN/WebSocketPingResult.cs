/*
 * Failed ICMP echo results with display texts; the numbers are those of System.Net.NetworkInformation.IPStatus.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	public enum WebSocketPingResult
	{
		[Localizer(
			"The destination network is unreachable!",
			"Das Zielnetzwerk ist nicht erreichbar!")]
		DestinationNetworkUnreachable = 11002,

		[Localizer(
			"The destination host is unreachable!",
			"Der Zielrechner ist nicht erreichbar!")]
		DestinationHostUnreachable = 11003,

		[Localizer(
			"The ICMP echo reply is not received in time!",
			"Die ICMP-Echoantwort ist nicht rechtzeitig empfangen!")]
		TimedOut = 11010,

		[Localizer(
			"The time to live has expired!",
			"Die Lebensdauer ist abgelaufen!")]
		TtlExpired = 11013,

		[Localizer(
			"The destination is unreachable!",
			"Das Ziel ist nicht erreichbar!")]
		DestinationUnreachable = 11040
	}
}
