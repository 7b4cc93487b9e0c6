using System;
using System.Linq;
using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.SDP {
    /// <summary>
    /// Parses a parameter descriptor. Bytes 0 to 2 hold the type, read and write user types, and
    /// byte 3 holds the payload length. The big endian floats minimum and maximum follow, then the
    /// payload starting at byte 12.
    /// </summary>
    public class AcyclicInput {
        public SmpDataType Type { get; private set; }
        public SmpUserType Read { get; private set; }
        public SmpUserType Write { get; private set; }
        public float Minimum { get; private set; }
        public float Maximum { get; private set; }
        public float Value { get; private set; }
        public byte[] Data { get; private set; }
        /// <summary>
        /// The value is numeric exactly when no raw payload was kept.
        /// </summary>
        public bool IsNumeric { get { return Data == null; } }
        public AcyclicInput(byte[] source, int offset) {
            // At least 12 header bytes plus the declared payload length must remain after offset.
            // Otherwise the constructor throws ArgumentOutOfRangeException.
            if(source.Length - offset >= 12 && source.Length - offset - 12 >= source[offset + 3]) {
                Type = (SmpDataType) source[offset + 0];
                Read = (SmpUserType) source[offset + 1];
                Write = (SmpUserType) source[offset + 2];
                // Reversing in place turns each big endian float into the little endian order
                // BitConverter expects on the usual platforms. This also modifies the caller's
                // buffer.
                Array.Reverse(source, offset + 4, 4);
                Minimum = BitConverter.ToSingle(source, offset + 4);
                Array.Reverse(source, offset + 8, 4);
                Maximum = BitConverter.ToSingle(source, offset + 8);
                // A payload becomes a float only when its length is exactly 4 and the type is
                // nonzero and neither string nor binary. Every other case is kept as raw bytes.
                if(
                        Type != SmpDataType.DT_UNKNOWN && Type != SmpDataType.DT_STRING
                            && Type != SmpDataType.DT_BINARY && source[offset + 3] == 4) {
                    Array.Reverse(source, offset + 12, 4);
                    Value = BitConverter.ToSingle(source, offset + 12);
                } else {
                    Data = Bytes.Extract(source, offset + 12, source[offset + 3]);
                }
            } else {
                throw new ArgumentOutOfRangeException();
            }
        }
        public AcyclicInput(byte[] source) : this(source, 0) { }
        public override string ToString() {
            return Strings.WordSequence(
                Type, Read, Write, Minimum, Maximum, IsNumeric ? Value.ToString() : BitConverter.ToString(Data));
        }
    }
}
