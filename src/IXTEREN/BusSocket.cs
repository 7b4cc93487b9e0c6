/*
 * Adapts a cyclic fieldbus slave to the IxterenSocket hooks. Parameters are read and written by code
 * through the port's Read and Write. Status is the data last returned by Receive, and control goes
 * out through Send. Byte order and the length-prefix flag depend on the concrete port type.
 */
using System.Collections.Generic;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    public class BusSocket : IxterenSocket
    {
        private readonly CyclicPortSlave slave;
        /// <summary>
        /// Holds the last status received. It is kept between calls, so a poll with no new data
        /// returns the previous snapshot, which is all zeros before the first receive.
        /// </summary>
        private byte[] status;

        public override bool HasLengthAtFirstByte => Port is EthernetipPort;

        public BusSocket(CyclicPort port, CyclicPortSlave slave)
            : base(port)
        {
            // Assigns slave and sizes the status buffer to its input length in one expression, so
            // slave must not be null.
            status = new byte[(this.slave = slave).InputLength];
        }

        protected override IxterenSocketEndianness RetrieveEndianness()
        {
            return Port is ProfinetPort ? IxterenSocketEndianness.MotorolaBigEdnian : IxterenSocketEndianness.IntelLittleEndian;
        }

        protected override void EnsureConnectionCustom()
        {
            (Port as CyclicPort).Read(slave, 64, (byte)slave.InputLength); // MAGIC NUMBER
        }

        protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
        {
            return matching;
        }

        protected override void ReadParameterCustom(AdiParameter parameter)
        {
            parameter.Data = (Port as CyclicPort).Read(slave, (ushort)parameter.Descriptor.Code, (byte)parameter.TotalLength);
        }

        protected override void WriteParameterCustom(AdiParameter parameter)
        {
            (Port as CyclicPort).Write(slave, (ushort)parameter.Descriptor.Code, parameter.Data);
        }

        protected override byte[] ReadStatusCustom()
        {
            byte[] data;

            if ((Port as CyclicPort).Receive(slave, out data))
                status = data;

            return status;
        }

        protected override void WriteControlCustom(byte[] data)
        {
            System.Threading.Thread.Sleep(50);

            (Port as CyclicPort).Send(slave, data);
        }
    }
}
