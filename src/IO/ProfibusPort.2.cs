using System;

namespace Selvinex.IO
{
    // generic Profibus port

    public abstract class ProfibusPort : CyclicPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Profibus;

        public abstract uint GetBaudRate();

        protected ProfibusPort(CommunicationPortInterfaceVendor vendor, string channel)
            : base(CommunicationPortInterfaceType.Profibus, vendor, channel)
        {
        }

        /// <summary>
        /// Hilscher is tried before Siemens, so a description both accept becomes a Hilscher port.
        /// On failure result stays null and false is returned.
        /// </summary>
        public static bool TryParse(string s, out ProfibusPort result)
        {
            result = null;

            HilscherProfibus hilscher;
            SiemensProfibus siemens;

            if (HilscherProfibus.TryParse(s, out hilscher))
            {
                result = hilscher;
            }
            else if (SiemensProfibus.TryParse(s, out siemens))
            {
                result = siemens;
            }

            return result != null;
        }
    }

    public class CyclicPortSlave
    {
        public string Name { get; private set; }
        public UInt16 Vendor { get; private set; }
        public UInt16 OutputLength { get; private set; }
        public UInt16 OutputOffset { get; private set; }
        public UInt16 InputLength { get; private set; }
        public UInt16 InputOffset { get; private set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until code in this assembly assigns
        /// it.
        /// </summary>
        public byte[] Input { get; internal set; }

        protected CyclicPortSlave(string name, UInt16 vendor, UInt16 outputLength, UInt16 outputOffset, UInt16 inputLength, UInt16 inputOffset)
        {
            this.Name = name;
            this.Vendor = vendor;
            this.OutputOffset = outputOffset;
            this.OutputLength = outputLength;
            this.InputOffset = inputOffset;
            this.InputLength = inputLength;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public class ProfibusPortSlave : CyclicPortSlave
    {
        public byte Address { get; private set; }

        public ProfibusPortSlave(byte address, UInt16 vendor, UInt16 outputLength, UInt16 outputOffset, UInt16 inputLength, UInt16 inputOffset)
            : base(String.Format("Slave-{0}", address), vendor, outputLength, outputOffset, inputLength, inputOffset)
        {
            this.Address = address;
        }
    }

    public class CyclicPortDiagnostics
    {
        public byte[] Data { get; private set; }

        protected CyclicPortDiagnostics(byte[] data)
        {
            this.Data = data;
        }

        public override string ToString()
        {
            return Selvinex.Common.Strings.WordSequence(BitConverter.ToString(this.Data));
        }
    }

    public class ProfibusPortDiagnostics : CyclicPortDiagnostics
    {
        public ProfibusPortSlaveState State { get; private set; }
        public byte Master { get; private set; }
        public UInt16 Vendor { get; private set; }
        public byte[] Extended { get; private set; }

        /// <summary>
        /// Layout: two state bytes, one unused byte, the master at 3, the vendor at 4 and 5, then
        /// the extended bytes. The base copy is taken before the length check below runs.
        /// </summary>
        internal ProfibusPortDiagnostics(byte[] data, int offset, int length) 
            : base(Selvinex.Common.Bytes.Extract(data, offset, length))
        {
            // Fewer than six bytes cannot hold the fixed header.
            if (length >= 6)
            {
                // Read in machine byte order, unlike the vendor field below.
                this.State = (ProfibusPortSlaveState)BitConverter.ToUInt16(data, offset);

                if (this.State.HasFlag(ProfibusPortSlaveState.Reserved1))
                {
                    // XOR clears the flag here only because it is known to be set.
                    this.State = (ProfibusPortSlaveState)((UInt16)this.State ^ (UInt16)ProfibusPortSlaveState.Reserved1);
                }

                this.Master = data[offset + 3];
                // Big-endian: bytes 0x80, 0x1F give vendor 0x801F.
                this.Vendor = (UInt16)((data[offset + 4] << 8) | (data[offset + 5]));
                // Empty when length is exactly 6.
                this.Extended = Selvinex.Common.Bytes.Extract(data, offset + 6, length - 6);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public override string ToString()
        {
            return Selvinex.Common.Strings.WordSequence(this.State, this.Master, this.Vendor.ToString("X4"), BitConverter.ToString(this.Extended));
        }
    }
}
