using System;

using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Represents Icam socket error.
    /// </summary>
    public class IcamSocketError : ErrorInfo
    {
        /// <summary>
        /// Represents the Icam socket that causes the error.
        /// </summary>
        public IcamSocket Socket { get; private set; }
        /// <summary>
        /// The message is localized from the error code and the port's channel, so the socket and
        /// its port must not be null.
        /// </summary>
        internal IcamSocketError(Enum code, IcamSocket socket, Exception inner)
            : base(Localizer.GetString(code, socket.Port.Channel), inner)
        {
            Socket = socket;
        }
    }
}
