/*
 * Wraps a response whose data is a single byte and reads that byte as the module's error code.
 * TryCreate is the factory that decides from the raw response fields whether such a notification
 * is built.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
    // class - the protocol message for error notifications

    public class ErrorNotification : ResponseMessage
    {
        // property

        public SmpErrorCode Error
        {
            // Index 0 always exists here, because TryCreate builds the object only when length is
            // 1.
            get { return (SmpErrorCode)Data[0]; }
        }

        //constructor

        private ErrorNotification(Byte address, SmpCmdCode command, byte[] data, Int32 offset, Int32 length) : base(address, command, data, offset, length)
        {
        }

        // methods

        public override string ToString()
        {
            return Strings.WordSequence(GetType().Name, Address, Command, Error);
        }

        public static bool TryCreate(Byte address, SmpCmdCode command, Byte[] data, Int32 offset, Int32 length, out ResponseMessage response)
        {
            response = null;

            // A one-byte reply to any command except FRAG_ACK counts as an error. A one-byte
            // FRAG_ACK reply leaves response null and returns false.
            if (command != SmpCmdCode.FRAG_ACK && length == 1)
            {
                response = new ErrorNotification(address, command, data, offset, length);
            }

            return response != null;
        }
    }
}
