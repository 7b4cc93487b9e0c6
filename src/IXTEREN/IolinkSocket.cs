/*
 * Maps the IxterenSocket hooks onto an IO-Link port. Parameters are read and written by code, status
 * is whatever Receive last delivered and control goes out through Send. Data is always big-endian
 * and has no length prefix.
 */
using System;
using System.Collections.Generic;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    public class IolinkSocket : IxterenSocket
    {
        /// <summary>
        /// Last received status. It holds 16 zero bytes until the first successful receive and is
        /// returned again when no new data arrives.
        /// </summary>
        private byte[] status;

        public override bool HasLengthAtFirstByte => false;

        public IolinkSocket(IolinkPort port)
            : base(port)
        {
            status = new byte[16];
        }

        protected override IxterenSocketEndianness RetrieveEndianness()
        {
            return IxterenSocketEndianness.MotorolaBigEdnian;
        }

        protected override void EnsureConnectionCustom()
        {
            (Port as IolinkPort).Read(64, 0); // MAGIC NUMBER
        }

        protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
        {
            return matching;
        }

        protected override void ReadParameterCustom(AdiParameter parameter)
        {
            parameter.Data = (Port as IolinkPort).Read((ushort)parameter.Descriptor.Code, 0);

            // A 16-byte plc_sync_output read has its first four bytes overwritten with Extract(0,
            // 4, true) of the same data, while the other twelve stay as read. A single BOOL byte
            // above 1 is set to 1, so 0xFF reads as 1.
            if (parameter.Descriptor.Code == IxterenParameterCode.plc_sync_output && parameter.Data.Length == 16)
                Buffer.BlockCopy(parameter.Data.Extract(0, 4, true), 0, parameter.Data, 0, 4);
            else if (parameter.Descriptor.Elements.Length == 1 && parameter.Descriptor.Elements[0].Type == JsonSocketDataType.BOOL && parameter.Data.Length == 1 && parameter.Data[0] > 1)
                parameter.Data[0] = 1; // MAGIC NUMBER
        }

        protected override void WriteParameterCustom(AdiParameter parameter)
        {
            (Port as IolinkPort).Write((ushort)parameter.Descriptor.Code, 0, parameter.Data);
        }

        protected override byte[] ReadStatusCustom()
        {
            byte[] data;

            if ((Port as IolinkPort).Receive(out data))
                status = data;

            return status;
        }

        protected override void WriteControlCustom(byte[] data)
        {
            System.Threading.Thread.Sleep(50);

            (Port as IolinkPort).Send(data);
        }
    }
}
