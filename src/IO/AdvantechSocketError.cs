/*
 * Carries a failed AdvantechSocket operation, with a localized message whose {0} is the socket's
 * device index, the socket itself, and the underlying exception.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
	/// <summary>
	/// Exception thrown in case of an I/O box error.
	/// </summary>
	public class AdvantechSocketError : ErrorInfo
	{
		/// <summary>
		/// Given I/O box socket.
		/// </summary>
		public AdvantechSocket Socket { get; private set; }

		internal AdvantechSocketError(LocalizerText text, AdvantechSocket socket, Exception inner) : 
			base(Localizer.GetString(
				text, 
				socket.Index), inner)
		{
			Socket = socket;
		}
	}
}
