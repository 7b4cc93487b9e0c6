using System;
using System.Text;
using Selvinex.Common;

namespace Selvinex.SMP
{
    public class ProtocolSocketError:
        ErrorInfo
    {
        public ProtocolSocket Socket
        {
            get;
            private set;
        }

        /// <summary>
        /// The message is localized from the code and the socket's port type, so socket must not be
        /// null.
        /// </summary>
        internal ProtocolSocketError(Enum code, ProtocolSocket socket, Exception inner):
            base(Localizer.GetString(code, socket.Port.Type), inner)
        {
            Socket = socket;
        }
    }
}
