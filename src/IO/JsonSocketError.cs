using System;
using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Represents an error that occurred during the process of communication with a JSON socket.
    /// </summary>
    public class JsonSocketError : ErrorInfo
    {
        /// <summary>
        /// Returns a reference to the port socket, which the related error originated from.
        /// </summary>
        public JsonSocket Socket { get; private set; }

        /// <summary>
        /// Initializes the instance, using a error code and the port socket which the error originated from.
        /// </summary>
        internal JsonSocketError(Enum code, JsonSocket socket, Exception inner)
            : base(Localizer.GetString(code), inner)
        {
            // Unlike SdpMemberError, the message is built from the code alone without naming the
            // socket.
            Socket = socket;
        }
    }
}
