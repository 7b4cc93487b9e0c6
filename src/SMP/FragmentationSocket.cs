/*
 * Adds a fragment check for fragmented links to the protocol socket. A byte array is judged by
 * comparing its first byte with its length and, for some values of the second byte, by requiring
 * the length to equal a given limit.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;

namespace Selvinex.SMP
{
    // class - ProtocolSocket extension by messages over fragmented connection

    public abstract class FragmentationSocket : ProtocolSocket
    {
        // constructor

        protected FragmentationSocket(CommunicationPort port) : base(port)
        {
        }

        // methods - initialization and deinitialization

        protected override void DeinitializeSocket()
        {
            if (Port.Active == true)
            {
                Port.Close();
            }
        }

        // method - fragment validation

        public static bool ValidFragment(Byte[] data, Int32 limit)
        {
            // Arrays shorter than 2 bytes, and arrays whose first byte is 0, are rejected.
            if (data.Length < 2 || data[0] == 0) { return false; }
            // Any array of three or more bytes that starts with 0x02 is accepted before the
            // second-byte checks.
            if (data.Length >= 3 && data[0] == 0x02) { return true; }

            if (data[1] == (byte)SmpCmdCode.FRAG_START)
            {
                // For 132, a 10-byte array passes only if limit is 10 and the first byte is at
                // least 10.
                return data[0] >= data.Length && data.Length == limit;
            }
            else if (data[1] == (byte)SmpCmdCode.FRAG_MIDDLE)
            {
                return data[0] >= data.Length - 1 && data.Length == limit;
            }
            else if (data[1] == (byte)SmpCmdCode.FRAG_END)
            {
                // For 134, the first byte may be at most the length minus 2; for a 5-byte array
                // that means at most 3.
                return data[0] <= data.Length - 2;
            }
            else
            {
                return data[0] <= data.Length - 1;
            }
        }
    }
}
