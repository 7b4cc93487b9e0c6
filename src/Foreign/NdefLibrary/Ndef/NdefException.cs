using System;

namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    /// <summary>
    /// Exception type for NDEF library specific exceptions.
    /// </summary>
    public class NdefException : Exception
    {
        public NdefException()
            : base()
        {}

        public NdefException(string message)
            : base(message)
        {}

        public NdefException(string message, Exception inner)
            : base(message, inner)
        {}

        /// <summary>
        /// The message is the enum member's name, e.g. "ExMessageBeginMissing", so callers can
        /// compare it with the enum value's ToString().
        /// </summary>
        public NdefException(NdefExceptionMessage message)
            : base(message.ToString())
        {}
    }
}
