using System;

using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// Error carrying the failing port; the message is localized with the port's channel and an
    /// optional subject.
    /// </summary>
    public class CommunicationPortError : ErrorInfo
    {

        #region Constructor

        internal CommunicationPortError(Enum code, CommunicationPort port, Exception inner)
               : base(Localizer.GetString(code, port.Channel), inner)
        {
            Port = port;
        }

        internal CommunicationPortError(Enum code, CommunicationPort port, string subject, Exception inner)
            : base(Localizer.GetString(code, port.Channel, subject), inner)
        {
            Port = port;
        }

        #endregion Constructor

        #region Properties

        public CommunicationPort Port { get; private set; }

        #endregion Properties
    }
}
