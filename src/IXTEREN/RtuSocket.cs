/*
 * Reaches the device as a Modbus RTU slave. Parameter code N maps to holding register address N-1,
 * read with function 0x03 and written with 0x10. ExecuteQuery frames each request with the slave
 * address and CRC, then polls for the reply and validates it. Status and control go through the
 * base ReadParameter and WriteParameter on plc_sync_input and plc_sync_output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    public class RtuSocket : IxterenSocket
    {
        public byte Slave { get; private set; }

        public override bool HasLengthAtFirstByte => false;

        public RtuSocket(RtuModbus port, byte slave)
            : base(port)
        {
            Slave = slave;
        }

        protected override IxterenSocketEndianness RetrieveEndianness()
        {
            return IxterenSocketEndianness.IntelLittleEndian;
        }

        protected override void EnsureConnectionCustom()
        {
            // Probes the link by reading plc_sync_input as a 4-byte value and discarding it. A
            // timeout or bad reply throws ErrorInfo.
            ReadParameterCustom(new AdiParameter(new AdiParameterDescriptor(IxterenParameterCode.plc_sync_input, JsonSocketDataType.UINT32, 4), HasIntelLittleEndian, false)); // MAGIC NUMBERS
        }

        protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
        {
            return matching;
        }

        protected override void ReadParameterCustom(AdiParameter parameter)
        {
            // Requests (TotalLength+1)/2 registers, so 5 bytes ask for 3 registers. Address and
            // count pass through SwapPairs so the high byte goes first.
            byte[] data = ExecuteQuery(0x03, Bytes.Combine(Bytes.SwapPairs(BitConverter.GetBytes((ushort)((ushort)parameter.Descriptor.Code - 1))), Bytes.SwapPairs(BitConverter.GetBytes((ushort)((parameter.TotalLength + 1) / 2)))));

            // The payload starts with the byte count, which is dropped, and for an odd TotalLength
            // the pad byte is dropped too. For example, 7 returned bytes with TotalLength 5 give a
            // difference of 2, so 5 bytes are kept.
            parameter.Data = data.Extract(1, data.Length - ((data.Length - parameter.TotalLength) == 2 ? 2 : 1));
        }

        protected override void WriteParameterCustom(AdiParameter parameter)
        {
            // Works on a copy, so padding never changes parameter.Data. An odd length gets one
            // zero byte: 3 bytes become 4, written as 2 registers with byte count 4.
            byte[] data = (byte[])parameter.Data.Clone();
            if (data.Length % 2 == 1)
                Array.Resize(ref data, data.Length + 1);

            ExecuteQuery(0x10, Bytes.Combine(Bytes.SwapPairs(BitConverter.GetBytes((ushort)((ushort)parameter.Descriptor.Code - 1))), Bytes.SwapPairs(BitConverter.GetBytes((ushort)(data.Length / 2))), new byte[] { (byte)data.Length }, data)); // MAGIC NUMBERS
        }

        protected override byte[] ReadStatusCustom()
        {
            return ReadParameter(IxterenParameterCode.plc_sync_input).Data;
        }

        protected override void WriteControlCustom(byte[] data)
        {
            WriteParameter(IxterenParameterCode.plc_sync_output, data);
        }

        private byte[] ExecuteQuery(byte command, byte[] data)
        {
            while ((Port as RtuModbus).Receive(0xFF, out _)) ;

            // Pending input was drained first, so a stale reply cannot be matched. The CRC is
            // appended in BitConverter order, low byte first on little-endian hosts.
            data = Bytes.Combine(new byte[] { Slave, command }, data); // MAGIC NUMBER
            (Port as RtuModbus).Send(Bytes.Combine(data, BitConverter.GetBytes(CalculateCrc(data))));

            byte[] response = null;
            // Runs up to five polling rounds with sleeps of 1, 5, 25, 125 and 625 ms. Chunks
            // accumulate until the frame starts with this slave's address and is at least 5 bytes
            // long.
            for (int i = 0; i < 5; i++) // MAGIC NUMBER
            {
                while ((Port as RtuModbus).Receive(0xFF, out data))
                {
                    response = Bytes.Combine(response, data);
                    if (response[0] == Slave && response.Length >= 5) // MAGIC NUMBERS
                    {
                        // An exception reply carries the function code plus 0x80, with the error
                        // code in byte 2.
                        if (response[1] == command + 0x80) // MAGIC NUMBERS
                            throw new ErrorInfo(Localizer.GetString(("Incorrect request to slave {0}!", "Fehlerhafte Anfrage an den Slave {0}!"), Slave), Localizer.GetString(("Rejection with the error code 0x{0:X2}", "Ablehnung mit dem Fehlercode 0x{0:X2}"), response[2]));
                        if (response[1] != command)
                            throw new ErrorInfo(Localizer.GetString(("Incorrect command code 0x{0:X2} in the response from slave {1}!", "Falscher Kommando Code 0x{0:X2} in der Antwort vom Slave {1}!"), response[1], Slave));

                        // Strips address, function and CRC from a valid frame. On a CRC mismatch
                        // it keeps collecting, since the frame may still be incomplete.
                        if (CalculateCrc(response, 0, response.Length - 2) == BitConverter.ToUInt16(response, response.Length - 2))
                            return response.Extract(2, response.Length - 4); // MAGIC NUMBERS
                    }
                }

                System.Threading.Thread.Sleep((int)Math.Pow(5, i)); // MAGIC NUMBERS
            }

            if (response != null)
                throw new ErrorInfo(Localizer.GetString(("Invalid data received for slave {0}!", "Ungültige Daten für den Slave {0} empfangen!"), Slave));

            throw new ErrorInfo(Localizer.GetString(("Timeout while waiting for response from slave {0}!", "Zeitüberschreitung beim Warten auf Antwort vom Slave {0}!"), Slave));
        }

        /// <summary>
        /// Modbus CRC-16: starts at 0xFFFF and shifts each byte bit by bit, low bit first, with
        /// reflected polynomial 0xA001.
        /// </summary>
        public static ushort CalculateCrc(byte[] data, int offset, int length)
        {
            ushort result = 0xffff;

            for (int i = 0; i < length; ++i)
            {
                result ^= (ushort)data[offset + i];

                for (int j = 8; j != 0; j--)
                {
                    if ((result & 0x0001) != 0)
                    {
                        result >>= 1;
                        result ^= 0xA001;
                    }
                    else
                        result >>= 1;
                }
            }

            return result;
        }

        public static ushort CalculateCrc(byte[] data)
        {
            return CalculateCrc(data, 0, data.Length);
        }
    }
}
