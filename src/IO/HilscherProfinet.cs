/*
 * Runs one card's Profinet controller channel through the cifX driver. OpenCyclicPort opens the
 * driver and channel, checks the firmware and builds the slave list from acyclic mailbox queries.
 * It then brings the bus up. SendData, ReceiveData, WriteData and ReadData use the channel handle
 * and packet counter that opening sets up, so they are only valid between OpenCyclicPort and
 * ClosePort. Every mailbox exchange goes through AcyclicQuery. While it waits for its own answer,
 * it also queues the diagnostic indications that ReceiveData later acknowledges and turns into
 * diagnostics.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    /// <summary>
    /// Represents a Profinet port using the cifX 32DLL/API in a revision suitable for V2.0 cards.
    /// </summary>
    public class HilscherProfinet : ProfinetPort
    {
        #region Error Messages

        private static readonly LocalizerText TEXT_UNSUPPORTED_FIRMWARE =
          ("No support for the controller firmware older than V3!",
          "Keine Unterstützung für die Controller-Firmware älter als V3!");
        private static readonly LocalizerText TEXT_NO_SLAVES_CONFIGURED =
          ("No slaves are configured for communication!",
          "Für die Kommunikation sind keine Slaves konfiguriert!");
        private static readonly LocalizerText TEXT_TARGET_NOT_AVAILABLE =
          ("The access target is not available!",
          "Das Zugriffsziel ist nicht verfügbar!");
        private static readonly LocalizerText TEXT_WRITE_DATA_ERROR =
          ("Error 0x{0:X8} while acyclical writing on the slave '{1}'!",
          "Fehler 0x{0:X8} beim azyklischen Schreiben am Slave '{1}'!");
        private static readonly LocalizerText TEXT_READ_DATA_ERROR =
          ("Error 0x{0:X8} while acyclical reading on the slave '{1}'!",
          "Fehler 0x{0:X8} beim azyklischen Lesen am Slave '{1}'!");
        private static readonly LocalizerText TEXT_ACYCLIC_ERROR_STATUS =
          ("Error status 0x{0:X8} in the acyclical message 0x{1:X8}!",
          "Fehlerstatus 0x{0:X8} bei der azyklischen Nachricht 0x{1:X8}!");
        private static readonly LocalizerText TEXT_ACYCLIC_QUERY_TIMEOUT =
          ("Timeout in the acyclical query!",
          "Timeout in der azyklischen Abfrage!");

        #endregion

        #region Public Constants

        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;

        #endregion

        /// <summary>
        /// Shared by the constructor's port name and TryParse, so a port named "Card3" parses back
        /// to card index 3.
        /// </summary>
        private const string CARD_PREFIX = "Card";

        /// <summary>
        /// Driver handle from xDriverOpen. It is set by OpenCyclicPort and released last in
        /// ClosePort.
        /// </summary>
        private IntPtr dhandle;
        /// <summary>
        /// Channel handle used by every process data and mailbox call. Opening the channel needs
        /// the board name that the driver enumeration returns.
        /// </summary>
        private IntPtr chandle;

        /// <summary>
        /// Incremented before each request so every packet gets a fresh Id; AcyclicQuery uses that
        /// Id to pick the matching confirmation out of other traffic.
        /// </summary>
        private int counter;

        /// <summary>
        /// The card index.
        /// </summary>
        public byte Card { get; private set; }

        /// <summary>
        /// A Profinet port using the cifX 32DLL/API in a revision suitable for V2.0 cards.
        /// </summary>
        /// <param name="card">The card index</param>
        public HilscherProfinet(byte card)
          : base(INTERFACE_VENDOR, $"{CARD_PREFIX}{card}")
        {
            Card = card;
        }

        /// <summary>
        /// Parses the specified string.
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <param name="result">The result if successful, null otherwise</param>
        /// <returns>True if successful, false otherwise</returns>
        public static bool TryParse(string s, out HilscherProfinet result)
        {
            // Stays null unless all three checks pass, so the return value is simply whether a
            // port was built.
            result = null;

            string[] words = s.GetWords();
            // Only the exact form "Profinet Hilscher Card<n>" is accepted. A card number outside 0
            // to 255 or a non-numeric suffix makes byte.TryParse fail, and the method returns
            // false.
            if (words.Length == 3)
            {
                if (words[0] == nameof(CommunicationPortInterfaceType.Profinet))
                {
                    if (words[1] == nameof(CommunicationPortInterfaceVendor.Hilscher) &&
                    words[2].StartsWith(CARD_PREFIX) && byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out byte card))
                    {
                        result = new HilscherProfinet(card);
                    }
                }
            }

            return result != null;
        }
        protected override CyclicPortSlave[] OpenCyclicPort()
        {
            // The first failing step throws through Assert, and the later steps are skipped; the
            // handles opened so far are closed again.
            Cifx32dll.Assert(Cifx32dll.xDriverOpen(out dhandle));
            chandle = IntPtr.Zero;
            return Cifx32dll.CloseOnFailure(dhandle, () => chandle, OpenChannel);
        }
        private CyclicPortSlave[] OpenChannel()
        {
            Cifx32dllChannelInfo info;
            // Channel 0 of this card is read only to check the firmware major version and to get
            // the board name that xChannelOpen needs.
            Cifx32dll.Assert(Cifx32dll.xDriverEnumChannels(dhandle, Card, 0,
              System.Runtime.InteropServices.Marshal.SizeOf(typeof(Cifx32dllChannelInfo)),
              out info));
            if (info.FirmwareMajorVersion < 3)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_UNSUPPORTED_FIRMWARE));
            }

            Cifx32dll.Assert(Cifx32dll.xChannelOpen(dhandle, info.BoardName, 0, out chandle));

            List<HilscherProfinetSubmodule> submodules = new List<HilscherProfinetSubmodule>();
            {
                // IOCR list entries are requested by ascending id from 1. The first answer whose
                // DeviceHandle is zero or less ends the list, so the number of queries is one more
                // than the number of submodules.
                ushort id = 1;
                while (true)
                {
                    // get data from IocrList (acyclic)
                    int destination = 32 /* MODULE */;
                    int command = 37986 /* RCX_PNS_GET_IOCR_LIST */;
                    byte[] data = AcyclicQuery(
                        destination,
                        command,
                        Bytes.Combine(
                        BitConverter.GetBytes(1u),
                        BitConverter.GetBytes(id++)));
                    HilscherProfinetSubmodule submodule = (HilscherProfinetSubmodule)data.ToStructure(0, typeof(HilscherProfinetSubmodule));

                    // next index not available
                    if (submodule.DeviceHandle <= 0)
                    {
                        break;
                    }

                    // store structure in the list
                    submodules.Add(submodule);
                }
            }

            // get number of configured slaves (acyclic)
            List <HilscherProfinetSlave> slaves = new List<HilscherProfinetSlave>();
            {
                // The answer is a sequence of 4-byte words. The first word is skipped, and each
                // later word holds a slave handle in its low 16 bits. For example, a 12-byte
                // answer gives handles at offsets 4 and 8, so two slaves.
                byte[] data = AcyclicQuery(32 /* MODULE */, 12040 /* RCX_GET_SLAVE_HANDLE_REQ */, BitConverter.GetBytes(1u));
                // Fewer than two words means no slave handle follows the first word.
                if (data.Length / 4 < 2)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_NO_SLAVES_CONFIGURED));
                }

                for (int i = 1; i < data.Length / 4; i++)
                {
                    // get device information
                    ushort handle = BitConverter.ToUInt16(data, i * 4);
                    int destination = 32 /* MODULE */;
                    int command = 37978 /* RCX_PNS_DEVICE_INFO_GET */;
                    byte[] request = Bytes.Combine(
                      BitConverter.GetBytes(1u),
                      BitConverter.GetBytes(handle));
                    HilscherProfinetDevice device = (HilscherProfinetDevice)AcyclicQuery(destination, command, request).ToStructure(0, typeof(HilscherProfinetDevice));
                    ushort deviceHandle = device.DeviceHandle;

                    // find submodule structure for device access
                    ushort hsubmodule = submodules.Find(s => s.DeviceHandle == deviceHandle && s.Slot == 0 && s.Subslot == 1).SubmoduleHandle;

                    List<HilscherProfinetSlave> temporary = new List<HilscherProfinetSlave>();
                    // Only submodules with the input bit (0b0001) or the output bit (0b0010) set
                    // carry process data. Each becomes one temporary slave entry.
                    foreach (HilscherProfinetSubmodule j in submodules.FindAll(s => s.DeviceHandle == deviceHandle &&
                        (s.Properties & 0b0011) != 0))
                    {
                        // x located output or input sizes and offsets
                        ushort ilength = 0;
                        ushort ioffset = 0;
                        ushort olength = 0;
                        ushort ooffset = 0;
                        if ((j.Properties & 0b0001) == 0b0001 && j.DataLengthInput > 0)
                        {
                            ilength = j.DataLengthInput;
                            // The absolute input offset is the submodule's frame offset plus the
                            // 16-bit value at byte 40 of the IOCR list info answer for its input
                            // IOCR. The sum wraps modulo 65536 because of unchecked.
                            ioffset = unchecked((ushort)(j.FrameOffsetInput + BitConverter.ToUInt16(
                                AcyclicQuery(
                                    32 /* MODULE */,
                                    37984 /* RCX_PNS_GET_IOCR_LIST_INFO */,
                                    Bytes.Combine(
                                    BitConverter.GetBytes(1u),
                                    BitConverter.GetBytes(j.InputIocrHandle))),
                                40)));
                        }
                        if ((j.Properties & 0b0010) == 0b0010 && j.DataLengthOutput > 0)
                        {
                            olength = j.DataLengthOutput;
                            // The output offset is built the same way, but from the output IOCR
                            // handle.
                            ooffset = unchecked((ushort)(j.FrameOffsetOutput + BitConverter.ToUInt16(
                                AcyclicQuery(
                                    32 /* MODULE */,
                                    37984 /* RCX_PNS_GET_IOCR_LIST_INFO */,
                                    Bytes.Combine(
                                    BitConverter.GetBytes(1u),
                                    BitConverter.GetBytes(j.OutputIocrHandle))),
                                40)));
                        }
                        temporary.Add(new HilscherProfinetSlave(device.NameOfStation, device.VendorId, olength, ooffset, ilength, ioffset, handle, hsubmodule));
                    }

                    // merge slaves with input and output
                    if (temporary.Count == 2 && temporary[0].InputLength == 0 && temporary[1].InputLength > 0 &&
                        temporary[0].OutputLength > 0 && temporary[1].OutputLength == 0)
                    {
                        slaves.Add(
                            new HilscherProfinetSlave(
                                temporary[0].Name, temporary[0].Vendor,
                                temporary[0].OutputLength, temporary[0].OutputOffset,
                                temporary[1].InputLength, temporary[1].InputOffset,
                                temporary[0].SlaveHandle, temporary[0].SubmoduleHandle));
                    }
                    else if (temporary.Count == 2 && temporary[0].InputLength > 0 && temporary[1].InputLength == 0 &&
                        temporary[0].OutputLength == 0 && temporary[1].OutputLength > 0)
                    {
                        slaves.Add(
                            new HilscherProfinetSlave(
                                temporary[0].Name, temporary[0].Vendor,
                                temporary[1].OutputLength, temporary[1].OutputOffset,
                                temporary[0].InputLength, temporary[0].InputOffset,
                                temporary[0].SlaveHandle, temporary[0].SubmoduleHandle));
                    }
                    else
                    {
                        // Any other layout stays as separate slaves, one per data-carrying
                        // submodule. A device with no such submodule adds none.
                        slaves.AddRange(temporary);
                    }
                }
            }

            // Host:=COMMUNICATION READY ; Config:=ENABLED
            Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 1 /* CIFX_HOST_STATE_READY */, out int state, 100));

            // assemble
            Cifx32dll.Assert(Cifx32dll.xChannelConfigLock(chandle, 0 /* CIFX_CONFIGURATION_CONFIGURATION_LOCK */, out state, 100));

            // reset
            Cifx32dll.Assert(Cifx32dll.xChannelReset(chandle, 1 /* CIFX_SYSTEM_START */, 100));

            // com-state
            AcyclicQuery(32 /* MODULE */, 37906 /* COS_COMSTATE */, Bytes.Combine(
              BitConverter.GetBytes(1u), BitConverter.GetBytes(4u),
              BitConverter.GetBytes(1u), BitConverter.GetBytes(-2)));

            // set configured state
            Cifx32dll.Assert(Cifx32dll.xChannelConfigLock(chandle, 1 /* CIFX_CONFIGURATION_CONFIGURATION_UNLOCK */, out state, 100));

            // wait (up to 6 s) for cyclic data exchange
            Cifx32dllReturnCode code = Cifx32dll.xChannelBusState(chandle, 1 /* CIFX_BUS_STATE_ON */, out state, 6000);
            // DevNoComFlag is tolerated, so opening succeeds even if cyclic exchange has not
            // started yet. Any other non-OK code throws.
            if (code != Cifx32dllReturnCode.DevNoComFlag)
            {
                Cifx32dll.Assert(code);
            }

            // The module state answer is not used. Only a failure or a timeout matters here,
            // because those throw.
            AcyclicQuery(32 /* MODULE */, 12048 /* RCX_GET_MODULE_STATE */);

            return slaves.ToArray();
        }
        protected override void ClosePort()
        {
            // Shutdown reverses opening: config mode, bus off, host not ready, then the channel
            // and driver handles.
            try
            {
                AcyclicQuery(32 /* MODULE */, 12050 /* RCX_SET_CONFIG_MODE_REQ */);
                Cifx32dll.Assert(Cifx32dll.xChannelBusState(chandle, 0 /* CIFX_BUS_STATE_OFF */, out int state, 100));
                Cifx32dll.Assert(Cifx32dll.xChannelHostState(chandle, 0 /* CIFX_HOST_STATE_NOT_READY */, out state, 100));
            }
            finally
            {
                Cifx32dll.Close(chandle, dhandle);
            }
        }
        protected override void SendData(CyclicPortSlave slave, byte[] data)
        {
            // Only as many bytes as fit the slave's output area are written. Longer data is cut at
            // OutputLength, and shorter data updates just its own prefix.
            Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0 /* CIFX_PROCESSDATA_OUTPUT */, slave.OutputOffset, Math.Min(data.Length, slave.OutputLength), data, 100));
            // The byte right after the output area is set to 128 on every send. ReceiveData writes
            // a zero there when the slave is not among the current handles.
            Cifx32dll.Assert(Cifx32dll.xChannelIOWrite(chandle, 0 /* CIFX_PROCESSDATA_OUTPUT */, slave.OutputOffset + slave.OutputLength, 1, new byte[] { 128 }, 100));
        }
        protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
        {
            data = null;
            diagnostics = null;

            // Requests the list of current slave handles, in the same word layout as in
            // OpenCyclicPort. The slave counts as present only if its handle appears after the
            // first word.
            byte[] slaves = AcyclicQuery(32 /* MODULE */, 12040 /* RCX_GET_SLAVE_HANDLE_REQ */, BitConverter.GetBytes(2u));
            for (int i = 1; i < slaves.Length / 4; i++)
            {
                if (BitConverter.ToUInt16(slaves, i * 4) == (slave as HilscherProfinetSlave).SlaveHandle)
                {
                    // Drains the diagnostic indications that AcyclicQuery queued for this slave.
                    // When several are pending, only the last one that has more than 20 data bytes
                    // becomes the returned diagnostics.
                    while ((slave as HilscherProfinetSlave).Diagnostics.Count > 0)
                    {
                        Cifx32dllPacket packet = (slave as HilscherProfinetSlave).Diagnostics.Dequeue();
                        if (packet.DataLength > 20)
                        {
                            diagnostics = new ProfinetPortDiagnostics(packet.Data.Extract(20, packet.DataLength - 20));
                        }
                        // The indication is answered by sending it back with command + 1 and 8
                        // data bytes. A diagnostic indication request is then issued with those 8
                        // bytes followed by a zero 32-bit word.
                        packet.Command++;
                        packet.DataLength = 8;
                        Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref packet, 100));
                        AcyclicQuery(new Cifx32dllPacket(32 /* MODULE */, 0, ++counter, 37932 /* RCX_PNS_DEVICE_DIAG_IND */,
                          Bytes.Combine(packet.Data.Extract(packet.DataLength), BitConverter.GetBytes(0u))));
                    }

                    // Two reads into the same buffer, so Buffer holds the second, later snapshot.
                    Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0 /* CIFX_PROCESSDATA_OUTPUT */, slave.InputOffset, slave.InputLength, (slave as HilscherProfinetSlave).Buffer, 100));
                    System.Threading.Thread.Sleep(0);
                    Cifx32dll.Assert(Cifx32dll.xChannelIORead(chandle, 0 /* CIFX_PROCESSDATA_OUTPUT */, slave.InputOffset, slave.InputLength, (slave as HilscherProfinetSlave).Buffer, 100));
                    // data stays null unless this is the first read or the input bytes changed, so
                    // null tells the caller that nothing is new.
                    if (slave.Input == null)
                    {
                        slave.Input = (slave as HilscherProfinetSlave).Buffer.Extract(slave.InputLength);
                        data = slave.Input;
                    }
                    else if (!slave.Input.Identical((slave as HilscherProfinetSlave).Buffer))
                    {
                        // BlockCopy supports overlap regions.
                        Buffer.BlockCopy((slave as HilscherProfinetSlave).Buffer, 0, slave.Input, 0, slave.InputLength);
                        data = slave.Input;
                    }

                    return;
                }
            }

            // indicate communication error
            if (slave.Input != null)
            {
                // The slave was not in the handle list. If it had delivered input before, a zero
                // byte goes into the byte after its output area. Clearing Input makes the next
                // successful read report data again.
                Cifx32dll.xChannelIOWrite(chandle, 0 /* CIFX_PROCESSDATA_OUTPUT */, slave.OutputOffset + slave.OutputLength, 1, new byte[1], 100);
            }
            slave.Input = null;
        }
        protected override void WriteData(CyclicPortSlave slave, ushort index, byte[] data)
        {
            // call acyclic method
            uint status = BitConverter.ToUInt32(AcyclicQuery(32 /* MODULE */, 37924 /* RCX_PNS_WRITE_REQ */, Bytes.Combine(
              BitConverter.GetBytes((slave as HilscherProfinetSlave).SubmoduleHandle),
              BitConverter.GetBytes(index),
              BitConverter.GetBytes(data.Length),
              data)), 4);
            // A status of 0xCF000002 maps to its own message. If bits 16 to 23 equal 0x80 and bits
            // 8 to 15 are a defined DpbaseErrorDpv1 value, that enum's text is used; for example,
            // 0x0080B000 selects value 0xB0 if it is defined. Any other non-zero status is
            // reported in hex together with the slave name.
            if (status > 0)
            {
                // check error
                if (status == 0xCF000002)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_TARGET_NOT_AVAILABLE));
                }
                else if (((status >> 16) & 0xFF) == 0x80 &&
                    Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)((status >> 8) & 0xFF)))
                {
                    throw new ErrorInfo(Localizer.GetString((DpbaseErrorDpv1)((status >> 8) & 0xFF)));
                }
                else
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_DATA_ERROR, status, slave.Name));
                }
            }
        }
        protected override byte[] ReadData(CyclicPortSlave slave, ushort index, byte length)
        {
            // call acyclic method and extract data
            byte[] data = AcyclicQuery(32 /* MODULE */, 37922 /* RCX_PNS_READ_REQ */, Bytes.Combine(
              BitConverter.GetBytes((slave as HilscherProfinetSlave).SubmoduleHandle),
              BitConverter.GetBytes(index),
              BitConverter.GetBytes((uint)length)));
            // The status is at byte 8 and the payload length at byte 4 of the confirmation. The
            // payload starts at byte 16.
            uint status = BitConverter.ToUInt32(data, 8);
            // The status is decoded the same way as in WriteData.
            if (status > 0)
            {
                // check error
                if (status == 0xCF000002)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_TARGET_NOT_AVAILABLE));
                }
                else if (((status >> 16) & 0xFF) == 0x80 &&
                    Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)((status >> 8) & 0xFF)))
                {
                    throw new ErrorInfo(Localizer.GetString((DpbaseErrorDpv1)((status >> 8) & 0xFF)));
                }
                else
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_READ_DATA_ERROR, status, slave.Name));
                }
            }

            return data.Extract(16, BitConverter.ToInt32(data, 4));
        }
        private byte[] AcyclicQuery(Cifx32dllPacket request)
        {
            // The request's Id, Source and Destination are kept so that the confirmation can be
            // matched.
            Cifx32dll.Assert(Cifx32dll.xChannelPutPacket(chandle, ref request, 100));

            // wait up to 500 ms for the response
            DateTime timeout = DateTime.Now.AddMilliseconds(500);
            // Polls with a zero timeout and yields between attempts, until an answer arrives or
            // 500 ms pass.
            while (timeout > DateTime.Now)
            {
                Cifx32dllReturnCode code = Cifx32dll.xChannelGetPacket(chandle,
                  System.Runtime.InteropServices.Marshal.SizeOf(typeof(Cifx32dllPacket)), out Cifx32dllPacket response, 0);
                if (code != Cifx32dllReturnCode.DevGetNoPacket)
                {
                    Cifx32dll.Assert(code);

                    // A non-zero state in any received packet throws, whether or not that packet
                    // answers this request.
                    if (response.State != 0)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_ACYCLIC_ERROR_STATUS, response.State, response.Command));
                    }
                    else if (response.Destination == request.Destination &&
                        response.Source == request.Source && response.Id == request.Id && response.Command == request.Command + 1)
                    {
                        return response.Data.Extract(response.DataLength);
                    }
                    else if (response.Command == 37930 /* RCX_PNS_DIAGNOSTIC_LOG_IND */)
                    {
                        // A diagnostic log indication is queued on the slave whose submodule
                        // handle equals the 16-bit value at data byte 2. Indications for unknown
                        // handles and all other unrelated packets are dropped.
                        HilscherProfinetSlave slave = Array.Find(Slaves as HilscherProfinetSlave[], i => i.SubmoduleHandle == BitConverter.ToUInt16(response.Data, 2));
                        if (slave != null)
                        {
                            slave.Diagnostics.Enqueue(response);
                        }
                    }
                }

                System.Threading.Thread.Sleep(0);
            }

            throw new ErrorInfo(Localizer.GetString(TEXT_ACYCLIC_QUERY_TIMEOUT));
        }
        private byte[] AcyclicQuery(int destination, int command, byte[] data)
        {
            // Source 255 and a new counter value identify requests made through this overload.
            return AcyclicQuery(new Cifx32dllPacket(destination, 255, ++counter, command, data));
        }
        private byte[] AcyclicQuery(int destination, int command)
        {
            return AcyclicQuery(destination, command, new byte[0]);
        }
        /// <summary>
        /// Find available cards.
        /// </summary>
        /// <returns>The numeric indices of the available cards</returns>
        public static byte[] Find()
        {
            // The scan runs as a task thread with 3000 passed to Terminate. Its Result starts as
            // an empty array, so callers get no cards unless the scan has assigned it.
            HilscherProfinetScan scan = new HilscherProfinetScan();
            scan.Launch();
            scan.Terminate(3000);
            return scan.Result;
        }
    }
}
