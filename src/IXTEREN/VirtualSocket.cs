/*
 * Simulates a device in memory. Parameter values live in a code-to-bytes list, and reads and
 * writes copy bytes in and out of it without port traffic. Login and ctrl_authority writes also
 * update the simulated user level and control authority. Reads of actual_user and ctrl_authority
 * return those fields instead of stored bytes. Status and control are the stored plc_sync_input
 * and plc_sync_output values, so a control write never changes status.
 */
using System;
using System.Collections.Generic;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    public class VirtualSocket : IxterenSocket
    {
        /// <summary>
        /// Each write removes all entries for its code before adding the new one. Values are copied
        /// on read and write, so callers never share the stored arrays.
        /// </summary>
        private readonly List<KeyValuePair<IxterenParameterCode, byte[]>> data;

        private readonly bool intel;
        private readonly bool first;

        private IxterenUserLevel user;
        private IxterenControlAuthority authority;

        public override bool HasLengthAtFirstByte => first;

        /// <summary>
        /// Private, so instances come only from inside this class. The initial pairs are copied
        /// into a new list.
        /// </summary>
        private VirtualSocket(CommunicationPort port, KeyValuePair<IxterenParameterCode, byte[]>[] data, bool intel, bool first)
            : base(port)
        {
            this.data = new List<KeyValuePair<IxterenParameterCode, byte[]>>(data);

            this.intel = intel;
            this.first = first;

            user = IxterenUserLevel.OPERATOR;
            authority = WriteAuthority;
        }

        /// <summary>
        /// Opens a parameter set that AdiParameter.SaveRawData wrote (.prmx) as a module in memory.
        /// A file without the format or length-byte attribute is taken as Intel byte order without
        /// length bytes.
        /// </summary>
        public static VirtualSocket Load(CommunicationPort port, string file)
        {
            var data = AdiParameter.LoadRawData(file, out var intel, out var first);

            return new VirtualSocket(port, data, intel ?? true, first ?? false);
        }

        protected override IxterenSocketEndianness RetrieveEndianness()
        {
            return intel ? IxterenSocketEndianness.IntelLittleEndian : IxterenSocketEndianness.MotorolaBigEdnian;
        }

        protected override void EnsureConnectionCustom()
        {
        }

        protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
        {
            return matching;
        }

        protected override void ReadParameterCustom(AdiParameter parameter)
        {
            if (parameter.Descriptor.Code == IxterenParameterCode.actual_user)
            {
                parameter.Data = new byte[] { (byte)user };
                return;
            }
            else if (parameter.Descriptor.Code == IxterenParameterCode.ctrl_authority)
            {
                parameter.Data = new byte[] { (byte)authority };
                return;
            }

            int index = data.FindIndex((i) => i.Key == parameter.Descriptor.Code);
            // A missing code or a null stored value reads as null Data.
            parameter.Data = index >= 0 && data[index].Value != null ? (byte[])data[index].Value.Clone() : null;
        }

        protected override void WriteParameterCustom(AdiParameter parameter)
        {
            byte[] value = (byte[])parameter.Data.Clone();

            if (parameter.Descriptor.Code == IxterenParameterCode.login)
            {
                // Any text other than root or service, compared ignoring case, logs in as
                // OPERATOR. The login text itself is stored like any other value.
                switch (parameter.GetText().ToLower())
                {
                    case "root":
                        user = IxterenUserLevel.ROOT;
                        break;
                    case "service":
                        user = IxterenUserLevel.SERVICE;
                        break;
                    default:
                        user = IxterenUserLevel.OPERATOR;
                        break;
                }
            }
            else if (parameter.Descriptor.Code == IxterenParameterCode.ctrl_authority)
            {
                // Only the low nibble counts, and the mask is also written into the stored copy.
                // An unknown value throws InvalidDataException before the store changes, leaving
                // the old authority.
                switch ((IxterenControlAuthority)(value[0] &= 0x0F)) //MAGIC NUMBER
                {
                    case IxterenControlAuthority.SERVICE:
                        authority = IxterenControlAuthority.SERVICE;
                        break;
                    case IxterenControlAuthority.ETHERNET:
                        authority = IxterenControlAuthority.ETHERNET;
                        break;
                    case IxterenControlAuthority.FIELDBUS:
                        authority = IxterenControlAuthority.FIELDBUS;
                        break;
                    case IxterenControlAuthority.FIELDBUS | IxterenControlAuthority.ETHERNET:
                        // Sent by every port but CAN: a request for the authority of the interface
                        // this module serves.
                        authority = WriteAuthority;
                        break;
                    default:
                        throw new System.IO.InvalidDataException();
                }
            }

            // Replaces every entry for the code, so the rewritten code moves to the end of the
            // list.
            data.RemoveAll((i) => i.Key == parameter.Descriptor.Code);
            data.Add(new KeyValuePair<IxterenParameterCode, byte[]>(parameter.Descriptor.Code, value));
        }

        protected override byte[] ReadStatusCustom()
        {
            return ReadParameter(IxterenParameterCode.plc_sync_input).Data;
        }

        protected override void WriteControlCustom(byte[] data)
        {
            WriteParameter(IxterenParameterCode.plc_sync_output, data);
        }
    }
}
