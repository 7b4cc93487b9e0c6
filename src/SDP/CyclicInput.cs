using System;
using System.Linq;
using Selvinex.Common;

namespace Selvinex.SDP
{
    /// <summary>
    /// This structure contains the SDP input cyclic data which is sent by SMP peripherals
    /// </summary>
    public class CyclicInput
    {
        #region Properties

        /// <summary>
        /// The general status of the axis' state machine
        /// </summary>
        public CyclicInputStatus Status { get; private set; }

        /// <summary>
        /// The current motion command of peripheral module
		/// </summary>
        public CyclicInputMotion Motion { get; private set; }

        /// <summary>
        /// Digital signals from BNC connectors
		/// </summary>
        public CyclicInputDigitals Digitals { get; private set; }

        /// <summary>
        /// Internal error codes of the peripheral module
		/// </summary>
        public SMP.SmpErrorCode Error { get; private set; }

        /// <summary>
        /// The effective position in radians
        /// </summary>
        public float Position { get; private set; }

        /// <summary>
        /// The effective velocity in radians per second
        /// </summary>
        public float Velocity { get; private set; }

        /// <summary>
        /// The effective current in milliampere
        /// </summary>
        public float Current { get; private set; }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The data to parse</param>
        /// <param name="offset">The offset of the data in the source</param>
        public CyclicInput(byte[] source, int offset)
        {
            // With no source every property keeps its default, which is how the empty constructor
            // builds a blank structure.
            if (source == null) return;

            // The frame is fixed at 18 bytes: status, motion, digitals, three 32 bit floats and
            // one error byte.
            if (source.Length - offset < 18)
                throw new ArgumentOutOfRangeException();

            // Extraction of the relevant byte segment
            byte[] data = Bytes.Extract(source, offset, 18);

            // Change endianess of all 32 bit values
            for (int i = 1; i <= 3; ++i) Array.Reverse(data, i * 4, 4);

            // Translation of the fields
            Status = (CyclicInputStatus)BitConverter.ToUInt16(data, 0);
            // Motion and digitals each fill one byte after the two status bytes.
            Motion = (CyclicInputMotion)data[2];
            Digitals = (CyclicInputDigitals)data[3];
            // The error byte sits after the three floats, at byte 16, and byte 17 is not decoded.
            Error = (SMP.SmpErrorCode)data[16];
            // Bytes 4 to 15 were reversed above, so the floats arrive big-endian and are read here
            // in machine order; the status word at byte 0 is not reversed.
            Position = BitConverter.ToSingle(data, 4);
            Velocity = BitConverter.ToSingle(data, 8);
            Current = BitConverter.ToSingle(data, 12);
        }

        /// <summary>
        /// Convenience constructor without an offset
        /// </summary>
        /// <param name="source">The data to parse</param>
        public CyclicInput(byte[] source) : this(source, 0)
        {
        }

        /// <summary>
        /// Convenience constructor for a null structure
        /// </summary>
        public CyclicInput()
            : this(null)
        {
        }

        /// <summary>
        /// Provides a string representation of the message
        /// </summary>
        /// <returns>String representation</returns>
        override public string ToString()
        {
            // Bit fields are printed as fixed-width hex, so status always takes four digits and
            // the one-byte fields two.
            return Strings.WordSequence(((UInt16)Status).ToString("X4"), ((byte)Motion).ToString("X2"), ((byte)Digitals).ToString("X2"), ((byte)Error).ToString("X2"), Position, Velocity, Current);
        }

        #endregion Functions
    }
}
