/*
 * Carries a localized failure report for one socket operation, together with the socket that
 * failed.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;

namespace Selvinex.SMP {
    /// <summary>Represents a detailed error report of the protocol socket.</summary>
    public class ProtocolSocketError : ErrorInfo {
        /// <summary>Gets the protocol socket instance that causes this error.</summary>
        public ProtocolSocket Socket { get; private set; }

        /// <summary>
        /// This reads socket.Port.Type, so the socket and its port must be non-null here.
        /// </summary>
        internal ProtocolSocketError(LocalizerText text, ProtocolSocket socket, Exception inner) : base(Localizer.GetString(text, socket.Port.Type), inner) {
            Socket = socket;
        }
    }
}
