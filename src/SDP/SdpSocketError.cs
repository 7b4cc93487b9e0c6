/*
 * Carries a failed SdpSocket operation, with a localized message whose {0} is the socket's port
 * type, the socket itself, and the underlying exception.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SDP
{
	/// <summary>
	/// Exception thrown in case of an SDP socket error.
	/// </summary>
	public class SdpSocketError : ErrorInfo
	{
		/// <summary>
		/// Given SDP socket.
		/// </summary>
		public SdpSocket Socket { get; private set; }

		internal SdpSocketError(LocalizerText text, SdpSocket socket, Exception inner) : 
			base(Localizer.GetString(
				text, 
				socket.Port.Type), inner)
		{
			Socket = socket;
		}
	}
}
