/*
 * Groups EtherNet/IP ports under the cyclic port type. TryParse asks a single vendor subclass and
 * returns false with a null result when that subclass rejects the text.
 */
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract class EthernetipPort : CyclicPort
	{
		#region Interne Felder

		public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.EtherNetIP;

		#endregion

		#region Öffentliche Methoden

		/// <inheritdoc/>
		protected EthernetipPort (CommunicationPortInterfaceVendor vendor, string channel)
		: base(CommunicationPortInterfaceType.EtherNetIP, vendor, channel)
		{
		}

		/// <summary>
		/// Ließt ein bekanntes EthernetIP-Schnittstellenmodel aus einer Zeichenkette aus.
		/// </summary>
		public static bool TryParse (string s, out EthernetipPort result)
		{
			result = null;
			if (HilscherEthernetip.TryParse(s, out HilscherEthernetip hilscherEthernetIP))
				result = hilscherEthernetIP;
			return result != null;
		}

		#endregion
	}
}
