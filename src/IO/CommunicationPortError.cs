/*
 * Error raised by the port wrappers. The localized text gets the port's channel as its first
 * argument and an optional subject as its second, and handlers can still reach the failing port.
 */
using System.Text;
using Selvinex.Common;

namespace Selvinex.IO
{
	public class CommunicationPortError : ErrorInfo
	{
		#region Öffentliche Felder

		public CommunicationPort Port { get; private set; }

		#endregion

		#region Öffentliche Methoden

		internal CommunicationPortError (LocalizerText text, CommunicationPort port, System.Exception inner)
		: base(Localizer.GetString(text, port.Channel), inner)
		{
			Port = port;
		}

		internal CommunicationPortError (LocalizerText text, CommunicationPort port, string subject, System.Exception inner)
		: base(Localizer.GetString(text, port.Channel, subject), inner)
		{
			Port = port;
		}

		#endregion
	}
}
