using System;
using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.SDP {
    public class SdpSocketError : ErrorInfo {
        public SdpSocket Socket { get; private set; }
        /// <summary>
        /// The message is localized from the error code and the port's interface type.
        /// </summary>
        internal SdpSocketError(Enum code, SdpSocket socket, Exception inner)
                : base(Localizer.GetString(code, socket.Port.Type), inner) {
            Socket = socket;
        }
    }
}
