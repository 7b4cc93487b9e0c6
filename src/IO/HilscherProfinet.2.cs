using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// Port for one cifX card driven as a PROFINET controller; the card number selects the board
    /// enumerated by the driver.
    /// </summary>
    public class HilscherProfinet : ProfinetPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;
        private const string CARD_PREFIX = "Card";

        #region Members

        public byte Card { get; private set; }

        private IntPtr dhandle;
        private IntPtr chandle;
        private int counter;

        #endregion Members

        #region Constructor, Parse

        public HilscherProfinet(byte card)
            : base(CommunicationPortInterfaceVendor.Hilscher, CARD_PREFIX + card)
        {
            Card = card;
        }

        /// <summary>
        /// Accepts exactly three words: the Profinet type name, the Hilscher vendor name and "Card"
        /// followed by a byte, e.g. "Card0" gives card 0. Anything else, including a number above
        /// 255, yields false and a null result.
        /// </summary>
        public static bool TryParse(string s, out HilscherProfinet result)
        {
            byte card;

            result = null;

            string[] words = Strings.GetWords(s);
            if (words.Length == 3 && words[0] == CommunicationPortInterfaceType.Profinet.ToString() && words[1] == CommunicationPortInterfaceVendor.Hilscher.ToString() && words[2].StartsWith(CARD_PREFIX) && byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out card))
                result = new HilscherProfinet(card);

            return result != null;
        }

        #endregion Constructor, Parse

        #region Acyclic Methods

        /// <summary>
        /// Sends one packet and polls the mailbox for up to 500 ms for its confirmation, matched by
        /// destination, source, id and a command one higher than the request. A nonzero state
        /// throws, and so does running out of time.
        /// </summary>
        private byte[] AcyclicQuery(Cifx32dllPacket request)
        {
            Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref request, 100));

            DateTime exceed = DateTime.Now.AddMilliseconds(500);
            while (exceed > DateTime.Now)
            {
                Cifx32dllPacket response;
                // Zero timeout so the loop keeps control of the deadline; DevGetNoPacket just
                // means the mailbox is empty for now.
                Cifx32dllReturnCode code = Cifx32dll.xChannelGetPacket(chandle, Marshal.SizeOf(typeof(Cifx32dllPacket)), out response, 0);
                if (code != Cifx32dllReturnCode.DevGetNoPacket)
                {
                    Cifx32dll.Assert(code);

                    if (response.State != 0)
                        throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.AcyclicalErrorStatus, response.State, response.Command));

                    if (response.Destination == request.Destination &&
                        response.Source == request.Source &&
                        response.Id == request.Id &&
                        response.Command == request.Command + 1)
                        return Bytes.Extract(response.Data, response.DataLength);

                    else if (response.Command == 37930)
                    {
                        HilscherProfinetSlave slave = Slaves.Cast<HilscherProfinetSlave>().FirstOrDefault(i => i.SubmoduleHandle == BitConverter.ToUInt16(response.Data, 2));
                        if (slave != null)
                            slave.Diagnostics.Enqueue(response);
                    }
                }
                // Yields the time slice without sleeping so the 500 ms window is polled tightly.
                System.Threading.Thread.Sleep(0);
            }

            throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.AcyclicQueryTimeout));
        }

        /// <summary>
        /// Every request gets a fresh id from the counter so a late confirmation of an earlier
        /// request cannot match this one.
        /// </summary>
        private byte[] AcyclicQuery(int destination, int command, byte[] data)
        {
            return AcyclicQuery(new Cifx32dllPacket(destination, 255, ++counter, command, data));
        }

        private byte[] AcyclicQuery(int destination, int command)
        {
            return AcyclicQuery(destination, command, new byte[0]);
        }

        #endregion Acyclic Methods

        #region CommunicationPort Overrides

        /// <summary>
        /// Opens driver and channel, walks the configuration to build one slave per device, then
        /// brings the bus up. Throws on firmware below major version 3 or when no device is
        /// configured.
        /// </summary>
        protected override CyclicPortSlave[] OpenCyclicPort()
        {
            Cifx32dll.Assert(Cifx32dll.xDriverOpen(out dhandle));
            chandle = IntPtr.Zero;
            try
            {

            Cifx32dllChannelInfo info;
            Cifx32dll.Assert(Cifx32dll.xDriverEnumChannels(dhandle, Card, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out info));

            if (info.FirmwareMajorVersion < 3)
                throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.UnsupportedFirmware));

            Cifx32dll.Assert(Cifx32dll.xChannelOpen(dhandle, info.BoardName, 0, out chandle));

            List<HilscherProfinetSubmodule> submodules = new List<HilscherProfinetSubmodule>();
            // Submodule indexes start at 1; the loop stops at the first entry whose device handle
            // is zero.
            ushort index = 1;

            while (true)
            {
                byte[] query = AcyclicQuery(32, 37986, Bytes.Combine(BitConverter.GetBytes((uint)1), BitConverter.GetBytes(index++)));

                HilscherProfinetSubmodule submodule = (HilscherProfinetSubmodule)Bytes.ToStructure(query, 0, typeof(HilscherProfinetSubmodule));
                if (submodule.DeviceHandle <= 0)
                    break;

                submodules.Add(submodule);
            }

            List<HilscherProfinetSlave> slaves = new List<HilscherProfinetSlave>();
            byte[] devicenames = AcyclicQuery(32, 12040, BitConverter.GetBytes((uint)1));

            // The first 4-byte entry of the reply is not a device, so fewer than two entries means
            // no devices.
            if (devicenames.Length / 4 < 2)
                throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.NoSlavesConfigured));

            for (int i = 1; i < devicenames.Length / 4; i++)
            {

                ushort slavehandle = BitConverter.ToUInt16(devicenames, i * 4);

                HilscherProfinetDevice device = (HilscherProfinetDevice)Bytes.ToStructure(AcyclicQuery(32, 37978, Bytes.Combine(BitConverter.GetBytes((uint)1), BitConverter.GetBytes(slavehandle))), 0, typeof(HilscherProfinetDevice));
                // The slave's submodule handle is taken from slot 0, subslot 1 of the device; if
                // none exists, Find returns a default entry and the handle becomes 0.
                ushort dhandle = submodules.Find(j => j.DeviceHandle == device.DeviceHandle && j.Slot == 0 && j.Subslot == 1).SubmoduleHandle;

                List<HilscherProfinetSlave> decoded = new List<HilscherProfinetSlave>();

                // Only submodules with input (bit 0) or output (bit 1) data are mapped.
                foreach (HilscherProfinetSubmodule subslot in submodules.FindAll(j => j.DeviceHandle == device.DeviceHandle && (j.Properties & 3) != 0))
                {
                    ushort iol = 0, iooffset = 0, ool = 0, oooffset = 0;

                    // Lengths are swapped here: the device's input is the host's output and vice
                    // versa, so DataLengthInput becomes ool and DataLengthOutput becomes iol.
                    if ((subslot.Properties & 1) == 1 && subslot.DataLengthInput > 0)
                    {
                        ool = subslot.DataLengthInput;
                        // The absolute area offset is the submodule's frame offset plus the base
                        // offset read at byte 40 of the IOCR's reply.
                        iooffset = (ushort)(subslot.FrameOffsetInput + BitConverter.ToUInt16(AcyclicQuery(32, 37984, Bytes.Combine(BitConverter.GetBytes((uint)1), BitConverter.GetBytes(subslot.InputIocrHandle))), 40));
                    }

                    if ((subslot.Properties & 2) == 2 && subslot.DataLengthOutput > 0)
                    {
                        iol = subslot.DataLengthOutput;
                        oooffset = (ushort)(subslot.FrameOffsetOutput + BitConverter.ToUInt16(AcyclicQuery(32, 37984, Bytes.Combine(BitConverter.GetBytes((uint)1), BitConverter.GetBytes(subslot.OutputIocrHandle))), 40));
                    }

                    decoded.Add(new HilscherProfinetSlave(device.NameOfStation, device.VendorId, iol, oooffset, ool, iooffset, slavehandle, dhandle));
                }

                // A device with exactly two submodules, one output-only and one input-only in
                // either order, is merged into a single slave carrying both areas; any other
                // layout gives one slave per submodule.
                if (decoded.Count == 2 && decoded[0].InputLength == 0 && decoded[1].InputLength > 0 && decoded[0].OutputLength > 0 && decoded[1].OutputLength == 0)
                    slaves.Add(new HilscherProfinetSlave(decoded[0].Name, decoded[0].Vendor, decoded[0].OutputLength, decoded[0].OutputOffset, decoded[1].InputLength, decoded[1].InputOffset, decoded[0].SlaveHandle, decoded[0].SubmoduleHandle));

                else if (decoded.Count == 2 && decoded[0].InputLength > 0 && decoded[1].InputLength == 0 && decoded[0].OutputLength == 0 && decoded[1].OutputLength > 0)
                    slaves.Add(new HilscherProfinetSlave(decoded[0].Name, decoded[0].Vendor, decoded[1].OutputLength, decoded[1].OutputOffset, decoded[0].InputLength, decoded[0].InputOffset, decoded[0].SlaveHandle, decoded[0].SubmoduleHandle));

                else
                    slaves.AddRange(decoded);
            }

            int handle;

            // Order matters: signal the host ready, unlock the configuration, reset the channel,
            // send the setting, then lock again before switching the bus on.
            Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 1, out handle, 100));
            Cifx32dll.Assert(Cifx32dll.xChannelConfigLock(chandle, 0, out handle, 100));
            Cifx32dll.Assert(Cifx32dll.xChannelReset(chandle, 1, 100));

            AcyclicQuery(32, 37906, Bytes.Combine(BitConverter.GetBytes((uint)1), BitConverter.GetBytes((uint)4), BitConverter.GetBytes((uint)1), BitConverter.GetBytes(4294967294)));

            Cifx32dll.Assert(Cifx32dll.xChannelConfigLock(chandle, 1, out handle, 100));

            // Waits up to 6 s for the bus; DevNoComFlag is tolerated so opening succeeds even when
            // no device communicates yet.
            Cifx32dllReturnCode busState = Cifx32dll.xChannelBusState(chandle, 1, out handle, 6000);
            if (busState != Cifx32dllReturnCode.DevNoComFlag)
                Cifx32dll.Assert(busState);

            AcyclicQuery(32, 12048);

            return slaves.ToArray();
            }
            catch
            {
                if (chandle != IntPtr.Zero)
                    Cifx32dll.xChannelClose(chandle);
                Cifx32dll.xDriverClose(dhandle);
                throw;
            }
        }

        protected override void ClosePort()
        {
            // Sent before the bus and host states are cleared, while the channel is still open.
            try
            {
                AcyclicQuery(32, 12050);
            }
            finally
            {
                try
                {
                    int handle;
                    Cifx32dll.Assert(Cifx32dll.xChannelBusState(chandle, 0, out handle, 100));
                    Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 0, out handle, 100));
                }
                finally
                {
                    try
                    {
                        Cifx32dll.Assert(Cifx32dll.xChannelClose(chandle));
                    }
                    finally
                    {
                        Cifx32dll.Assert(Cifx32dll.xDriverClose(dhandle));
                    }
                }
            }
        }

        protected override void SendData(CyclicPortSlave slave, byte[] data)
        {
            // Writes at most OutputLength bytes; shorter data leaves the rest of the area
            // unchanged.
            Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0, slave.OutputOffset, Math.Min(data.Length, (int)slave.OutputLength), data, 100));
            // Sets the byte just past the output area to 0x80 after every write; ReceiveData
            // writes 0x00 there when the slave drops out of the list.
            Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0, slave.OutputOffset + slave.OutputLength, 1, new byte[] { 0x80 }, 100));
        }

        protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
        {
            data = null;
            diagnostics = null;

            // read diagnostics
            byte[] slavenames = AcyclicQuery(32, 12040, BitConverter.GetBytes((uint)2));
            // Entry 0 is skipped as in OpenCyclicPort; the slave is handled only while its handle
            // appears in this list.
            for (int i = 1; i < slavenames.Length / 4; i++)
            {
                if (BitConverter.ToUInt16(slavenames, i * 4) == ((HilscherProfinetSlave)slave).SlaveHandle)
                {
                    while (((HilscherProfinetSlave)slave).Diagnostics.Count > 0)
                    {
                        Cifx32dllPacket packet = ((HilscherProfinetSlave)slave).Diagnostics.Dequeue();
                        if (packet.DataLength > 20)
                            diagnostics = new ProfinetPortDiagnostics(Bytes.Extract(packet.Data, 20, packet.DataLength - 20));

                        // Each queued indication is answered by returning it with command plus one
                        // and 8 bytes of data, then confirmed with a 37932 request.
                        packet.Command++;
                        packet.DataLength = 8;
                        Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref packet, 100));
                        AcyclicQuery(new Cifx32dllPacket(32, 0, ++counter, 37932, Bytes.Combine(Bytes.Extract(packet.Data, packet.DataLength), BitConverter.GetBytes(0u))));
                    }

                    // read input twise
                    Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0, slave.InputOffset, slave.InputLength, ((HilscherProfinetSlave)slave).Buffer, 100));
                    // The input area is read twice with a yield between the two reads.
                    System.Threading.Thread.Sleep(0);
                    Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0, slave.InputOffset, slave.InputLength, ((HilscherProfinetSlave)slave).Buffer, 100));

                    // data stays null when the input is unchanged, so callers only see changes;
                    // the first read after a reset always reports.
                    if (slave.Input == null)
                    {
                        slave.Input = Bytes.Extract(((HilscherProfinetSlave)slave).Buffer, (int)slave.InputLength);
                        data = slave.Input;
                    }

                    else if (!Bytes.Identical(slave.Input, ((HilscherProfinetSlave)slave).Buffer))
                    {
                        Buffer.BlockCopy(((HilscherProfinetSlave)slave).Buffer, 0, slave.Input, 0, (int)slave.InputLength);
                        data = slave.Input;
                    }

                    return;
                }
            }

            // send watchdog
            if (slave.Input != null)
                Cifx32dll.xChannelIOWrite(chandle, 0, slave.OutputOffset + slave.OutputLength, 1, new byte[] { 0x00 }, 100);

            // Clearing Input makes the next successful read report its data even if unchanged.
            slave.Input = null;
        }

        protected override void WriteData(CyclicPortSlave slave, ushort index, byte[] data)
        {
            // The status word is at offset 4 of the write confirmation.
            uint result = BitConverter.ToUInt32(AcyclicQuery(32, 37924, Bytes.Combine(BitConverter.GetBytes(((HilscherProfinetSlave)slave).SubmoduleHandle), BitConverter.GetBytes(index), BitConverter.GetBytes(data.Length), data)), 4);
            if (result != 0)
            {
                // A reply with byte 2 equal to 0x80 carries the error code in byte 1; if it names
                // a DpbaseErrorDpv1 value that text is used, otherwise a generic error with the
                // raw code.
                if (result == 0xCFA00302)
                    throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.TargetNotAvailable));
                if (((result >> 16) & 0xFF) == 0x80 && Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)((result >> 8) & 0xFF)))
                    throw new ErrorInfo(Localizer.GetString((DpbaseErrorDpv1)((result >> 8) & 0xFF)));
                throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.WriteDataError, result, slave.Name));
            }
        }

        protected override byte[] ReadData(CyclicPortSlave slave, ushort index, byte length)
        {
            byte[] query = AcyclicQuery(32, 37922, Bytes.Combine(BitConverter.GetBytes(((HilscherProfinetSlave)slave).SubmoduleHandle), BitConverter.GetBytes(index), BitConverter.GetBytes((uint)length)));

            // In the read confirmation the status is at offset 8, the data length at offset 4 and
            // the data starts at offset 16.
            uint result = BitConverter.ToUInt32(query, 8);
            if (result != 0)
            {
                if (result == 0xCFA00302)
                    throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.TargetNotAvailable));
                if (((result >> 16) & 0xFF) == 0x80 && Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)((result >> 8) & 0xFF)))
                    throw new ErrorInfo(Localizer.GetString((DpbaseErrorDpv1)((result >> 8) & 0xFF)));
                throw new ErrorInfo(Localizer.GetString(HilscherProfinetErrorCode.ReadDataError, result, slave.Name));
            }

            return Bytes.Extract(query, 16, BitConverter.ToInt32(query, 4));
        }

        #endregion CommunicationPort Overrides

        #region Find

        /// <summary>
        /// Scans on a worker thread and waits up to 3 s; if the scan has not finished, the empty
        /// default result is returned.
        /// </summary>
        public static byte[] Find()
        {
            HilscherProfinetScan scan = new HilscherProfinetScan();
            scan.Launch();
            scan.Terminate(3000);
            return scan.Result;
        }

        #endregion Find
    }
}
