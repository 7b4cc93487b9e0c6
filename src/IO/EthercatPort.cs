/*
 * Groups EtherCAT ports under the cyclic port type. TryParse asks a single vendor subclass and
 * returns false with a null result when that subclass rejects the text.
 */
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract class EthercatPort : CyclicPort
	{
		#region Interne Felder

		public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.EtherCAT;

		#endregion

		#region Öffentliche Methoden

		/// <inheritdoc/>
		protected EthercatPort (CommunicationPortInterfaceVendor vendor, string channel)
		: base(CommunicationPortInterfaceType.EtherCAT, vendor, channel)
		{
		}

		/// <summary>
		/// Ließt ein bekanntes EtherCAT-Schnittstellenmodel aus einer Zeichenkette aus.
		/// </summary>
		public static bool TryParse (string s, out EthercatPort result)
		{
			result = null;
			if (HilscherEthercat.TryParse(s, out HilscherEthercat hilscherEtherCAT))
				result = hilscherEtherCAT;
			return result != null;
		}

		#endregion
	}
}
