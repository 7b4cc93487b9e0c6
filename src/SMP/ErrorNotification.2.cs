using System.IO.Ports;

using Selvinex.Common;

namespace Selvinex.SMP
{
    public class ErrorNotification : ResponseMessage
    {
        public SmpErrorCode Error => (SmpErrorCode) Data[0];

        private ErrorNotification(byte address, SmpCmdCode command, byte[] data, int offset, int length) : base(address, command, data, offset, length)
        {
        }

        public override string ToString()
        {
            return Strings.WordSequence(GetType().Name, Address, Command, Error);
        }

        public static bool TryCreate(byte address, SmpCmdCode command, byte[] data, int offset, int length, out ResponseMessage response)
        {
            response = null;

            // Any single-byte reply other than FRAG_ACK is taken as an error, and that byte is the
            // error code.
            if (command != SmpCmdCode.FRAG_ACK && length == 1)
            {
                response = new ErrorNotification(address, command, data, offset, length);
            }

            // On false, response stays null so other message types can try the same bytes.
            return (response != null);
        }
    }
}
