/*
 * Holds a slave's raw diagnostic bytes and renders them as dash-separated hex, such as "00-0C-FF";
 * subclasses decode fields from the same bytes.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
    public class CyclicPortDiagnostics
    {
        public byte[] Data { get; private set; }        

        protected CyclicPortDiagnostics(byte[] data)
        {
            Data = data;
        }

        public override string ToString()
        {
            return Strings.WordSequence(
                BitConverter.ToString(Data));
        }
    }
}
