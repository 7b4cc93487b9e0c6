/**
 *  USING
 */

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using Selvinex.Common;
using Selvinex.Wrapping;

/**
 *  NAMESPACE
 */

namespace Selvinex.IO
{
    /**
     *  CLASS
     */

    public class SiemensProfibus : ProfibusPort
    {
        /**
         * MEMBER
         */

        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Siemens;

        /// <summary>
        /// Prefix joined with the card number to form the port name, e.g. card 2 gives "Card2";
        /// TryParse strips it again, so both must use the same text.
        /// </summary>
        private const string CARD_PREFIX = "Card";

        /// <summary>
        /// Each text pairs an English and a German message; the {0} placeholder takes the slave
        /// address or, in the last text, the DP mode.
        /// </summary>
        private static readonly LocalizerText TEXT_MASTER_NOT_READY = ("The master is not ready!", "Der Host ist nicht bereit!");
        private static readonly LocalizerText TEXT_SLAVE_NOT_READY = ("The slave {0} is not ready!", "Der Slave {0} ist nicht bereit!");
        private static readonly LocalizerText TEXT_WRITE_DATA_TIMEOUT = ("Timeout while acyclical writing on the slave {0}!", "Timeout beim azyklischen Schreiben am Slave {0}!");
        private static readonly LocalizerText TEXT_READ_DATA_TIMEOUT = ("Timeout while acyclical reading on the slave {0}!", "Timeout beim azyklischen Lesen am Slave {0}!");
        private static readonly LocalizerText TEXT_SET_MODE_TIMEOUT = ("The DP state '{0}' is not reached!", "Der DP-Zustand '{0}' ist nicht erreicht!");

        /// <summary>
        /// Set by OpenCyclicPort: true when starting the card through Dpbase fails, and from then
        /// on every method takes the Dplib path with buffer instead of the Dpbase path with handle
        /// and pointer.
        /// </summary>
        private bool legacy;
        /// <summary>
        /// Single exchange buffer shared by all legacy calls; each call sets Address, Length and
        /// Slave before use and reads its result back from the same fields, so interleaved calls
        /// would overwrite each other's fields.
        /// </summary>
        private DplibExchangeBuffer buffer;
        /// <summary>
        /// Connection handle from DP_open, passed to every Dpbase call and released in ClosePort.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Base address of the memory area from DP_get_pointer; process data, slave state words,
        /// diagnostics and the DP mode word are read and written at fixed byte offsets from it.
        /// </summary>
        private IntPtr pointer;

        /**
         * PROPERTY
         */

        public byte Card { get; private set; }

        /**
         * CONSTRUCTOR
         */

        public SiemensProfibus(byte card) : base(CommunicationPortInterfaceVendor.Siemens, CARD_PREFIX + card)
        {
            this.Card = card;
        }

        /**
         * METHOD
         */

        public static bool TryParse(string s, out SiemensProfibus result)
        {
            result = null;
            // Expects exactly three words: the Profibus interface type, the Siemens vendor name
            // and the card word, e.g. "Card2" yields card 2; any other word count or a mismatch
            // leaves result null.
            string[] words = Common.Strings.GetWords(s);
            if (words.Length == 3)
            {
                if (words[0] == CommunicationPortInterfaceType.Profibus.ToString())
                    if (words[1] == CommunicationPortInterfaceVendor.Siemens.ToString())
                        if (words[2].StartsWith(CARD_PREFIX))
                            if (byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out byte card))
                                result = new SiemensProfibus(card);
            }
            // False whenever a word fails to match, including a card number above 255 or a card
            // word that is only the prefix.
            return result != null;
        }

        /// <summary>
        /// Chooses the driver interface by whether DP_start_cp succeeds, builds one slave object
        /// per found address, starts cyclic exchange and seeds each slave's Input with a first
        /// input image, so later ReceiveData calls report only changed input.
        /// </summary>
        protected override CyclicPortSlave[] OpenCyclicPort()
        {
            // Driver name of the card, e.g. card 1 gives "CP_L2_1:"; the same name is passed to
            // DP_start_cp and DP_open.
            string protocol = $"CP_L2_{Card}:";
            DpbaseErrorInfo info;
            try
            {
                Dpbase.DP_start_cp(protocol, null, out info);
                Dpbase.Assert(info);
                // Any exception from the start call or its assert switches to the legacy path, not
                // only a specific driver error.
                legacy = false;
            }
            catch { legacy = true; }

            List<SiemensProfibusSlave> slaves = new List<SiemensProfibusSlave>();
            if (legacy)
            {
                // Opens the card for the legacy library with the card number as reference and the
                // same rights GetAvailable uses when probing.
                buffer = new DplibExchangeBuffer { Reference = Card, Rights = DplibAccessRights.SystemNotCentral | DplibAccessRights.RoleNotCentral };
                Dplib.Assert(Dplib.dpn_init(ref buffer));
                // Requests 126 configuration bytes; the loop below treats the byte at index i as
                // belonging to bus address i.
                buffer.Length = 126;
                Dplib.Assert(Dplib.dpn_read_cfg(ref buffer));
                byte[] configuration = Bytes.Extract(buffer.Data, buffer.Length);
                for (byte i = 0; i < configuration.Length; i++)
                {
                    // Addresses whose byte is zero are treated as slaves and read out; the array
                    // is rewritten in place, 2 for each found slave and 0 for every other address,
                    // and later handed back to dpn_init.
                    if (configuration[i] == 0)
                    {
                        buffer.Address = i;
                        buffer.Length = 255;
                        buffer.Slave = DplibSlaveState.NotActive;
                        Dplib.Assert(Dplib.dpn_read_slv_par(ref buffer));
                        // Parameters are first read with state NotActive; bytes 4 and 5 are taken
                        // big-endian as the vendor value, e.g. 0x80 and 0x1F give 0x801F.
                        ushort vendor = (ushort)((buffer.Data[4] << 8) | buffer.Data[5]);
                        buffer.Length = 255;
                        buffer.Slave = DplibSlaveState.Ready;
                        // Second read with state Ready; each returned byte is then scanned as an
                        // identifier for the output and input lengths.
                        Dplib.Assert(Dplib.dpn_read_slv_par(ref buffer));
                        byte outputLength = 0;
                        byte inputLength = 0;
                        for (byte j = 0; j < buffer.Length; j++)
                        {
                            // Bit 5 marks output and bit 4 input; the low four bits plus one give
                            // the length, doubled when bit 6 is set, e.g. 0x63 gives (3 + 1) * 2 =
                            // 8 output bytes, and a byte with both bits 4 and 5 set adds to both
                            // lengths; the lengths of all identifier bytes are summed.
                            if ((buffer.Data[j] & 0b_0010_0000) != 0)
                                outputLength += (byte)((((buffer.Data[j] & 0b_0000_1111) + 1) * (((buffer.Data[j] & 0b_0100_0000) != 0) ? 2 : 1)));
                            if ((buffer.Data[j] & 0b_0001_0000) != 0)
                                inputLength += (byte)((((buffer.Data[j] & 0b_0000_1111) + 1) * (((buffer.Data[j] & 0b_0100_0000) != 0) ? 2 : 1)));
                        }
                        // Diagnostic counter and access reference start at zero here; the access
                        // reference is only read by WriteData and ReadData, which throw on this
                        // path.
                        slaves.Add(new SiemensProfibusSlave(i, vendor, outputLength, inputLength, 0, 0));
                        configuration[i] = 2;
                    }
                    else configuration[i] = 0;
                }
                // Resets the card, then initialises it again with the rewritten array as buffer
                // data.
                Dplib.Assert(Dplib.dpn_reset(ref buffer));
                buffer.Length = (byte)configuration.Length;
                Buffer.BlockCopy(configuration, 0, buffer.Data, 0, buffer.Length);
                Dplib.Assert(Dplib.dpn_init(ref buffer));
                // Short pause before the first input read; a read that does not return Ok is
                // skipped and leaves Input null, so the first ReceiveData read is reported as new.
                Thread.Sleep(100);
                foreach (SiemensProfibusSlave slave in slaves)
                    if (slave.InputLength > 0)
                    {
                        buffer.Address = slave.Address;
                        buffer.Length = 255;
                        if (Dplib.dpn_in_slv(ref buffer) == DplibReturnCode.Ok)
                            slave.Input = Bytes.Extract(buffer.Data, slave.InputLength);
                    }
            }
            else
            {
                // Opens the card and maps its memory area; both asserts turn a driver error into
                // an exception before any memory is read.
                Dpbase.DP_open(protocol, out handle, out info);
                Dpbase.Assert(info);
                Dpbase.DP_get_pointer(handle, 1000, out pointer, out info);
                Dpbase.Assert(info);
                byte[] input = new byte[255];
                // Scans addresses 0 to 126; an address counts as a slave when the 16-bit word at
                // 425986 + 16 * i is nonzero and its parameters read back Ok, e.g. address 3
                // checks offset 426034.
                for (byte i = 0; i < 127; i++)
                    if (Marshal.ReadInt16(pointer, 425986 + (16 * i)) != 0)
                    {
                        // The length goes in as the buffer size and comes back as the bytes read.
                        ushort length = (ushort)input.Length;
                        if (Dpbase.DP_read_slv_par(handle, i, 1, ref length, input, out DpbaseErrorInfo readInfo) == DpbaseErrorClass.Ok)
                        {
                            // Fetches the access reference that WriteData and ReadData later put
                            // into their acyclic messages for this slave.
                            Dpbase.DP_get_cref(handle, i, out uint reference, out info);
                            Dpbase.Assert(info);
                            // Vendor comes from parameter bytes 4 and 5 as on the legacy path;
                            // output and input lengths are the words 2 and 4 bytes past the
                            // checked word of the same 16-byte entry.
                            slaves.Add(new SiemensProfibusSlave(i, (ushort)((input[4] << 8) | input[5]), (byte)Marshal.ReadInt16(pointer, 425988 + (16 * i)), (byte)Marshal.ReadInt16(pointer, 425990 + (16 * i)), Marshal.ReadInt16(pointer, 360696 + (256 * i)), reference));
                        }
                    }
                // Brings the master to Operate, passing through intermediate modes as SetMode
                // requires, and throws if a mode is not reached within two seconds.
                SetMode(DpbaseDpMode.Operate);
                Thread.Sleep(100);
                foreach (SiemensProfibusSlave slave in slaves)
                    if (slave.InputLength > 0)
                        if (Marshal.ReadInt16(pointer, 425992 + (16 * slave.Address)) == 1)
                        {
                            input = new byte[slave.InputLength];
                            // Writing the address to offset 32768 before the copy and -1 after
                            // brackets the input read; clearing the byte at 163840 + 256 * address
                            // means ReceiveData copies again only once it reads 255 there.
                            Marshal.WriteInt16(pointer, 32768, slave.Address);
                            Marshal.Copy(IntPtr.Add(pointer, 294912 + (256 * slave.Address)), input, 0, input.Length);
                            Marshal.WriteByte(pointer, 163840 + (256 * slave.Address), 0);
                            Marshal.WriteInt16(pointer, 32768, -1);
                            slave.Input = input;
                        }
            }
            return slaves.ToArray();
        }

        /// <summary>
        /// The legacy path only resets the card; the Dpbase path releases the mapped memory before
        /// closing the handle, so pointer must not be read after this.
        /// </summary>
        protected override void ClosePort()
        {
            if (legacy)
                Dplib.Assert(Dplib.dpn_reset(ref buffer));
            else
            {
                Dpbase.DP_release_pointer(handle, out DpbaseErrorInfo info);
                Dpbase.Assert(info);
                Dpbase.DP_close(handle, out info);
                Dpbase.Assert(info);
            }
        }

        /// <summary>
        /// Writes one slave's output image and throws if the master is not in Operate or the slave
        /// is not ready; on the legacy path the check uses the states returned by dpn_out_slv, so
        /// the data has already been handed over when it throws, while the Dpbase path checks
        /// before copying.
        /// </summary>
        protected override void SendData(CyclicPortSlave slave, byte[] data)
        {
            if (legacy)
            {
                buffer.Address = ((SiemensProfibusSlave)slave).Address;
                // Copies exactly OutputLength bytes from data, so data must hold at least that
                // many.
                buffer.Length = (byte)slave.OutputLength;
                Buffer.BlockCopy(data, 0, buffer.Data, 0, buffer.Length);
                Dplib.Assert(Dplib.dpn_out_slv(ref buffer));
                if (buffer.Master != DplibMasterState.Operate)
                    throw new ErrorInfo(Localizer.GetString(TEXT_MASTER_NOT_READY));
                if (buffer.Slave != DplibSlaveState.Ready && buffer.Slave != DplibSlaveState.ReadyDiag)
                    throw new ErrorInfo(Localizer.GetString(TEXT_SLAVE_NOT_READY, ((SiemensProfibusSlave)slave).Address));
            }
            else
            {
                if ((ushort)Marshal.ReadInt16(pointer, 428032) != (ushort)DpbaseDpMode.Operate)
                    throw new ErrorInfo(Localizer.GetString(TEXT_MASTER_NOT_READY));
                if (Marshal.ReadInt16(pointer, 425992 + (16 * ((SiemensProfibusSlave)slave).Address)) != 1)
                    throw new ErrorInfo(Localizer.GetString(TEXT_SLAVE_NOT_READY, ((SiemensProfibusSlave)slave).Address));
                // Copies all of data into this address's 256-byte slot from 327680, e.g. address 5
                // starts at 328960; the address is written to 65536 after the copy, the same pair
                // ReceiveData uses to send zeros.
                Marshal.Copy(data, 0, IntPtr.Add(pointer, 327680 + (256 * ((SiemensProfibusSlave)slave).Address)), data.Length);
                Marshal.WriteInt16(pointer, 65536, ((SiemensProfibusSlave)slave).Address);
            }
        }

        /// <summary>
        /// Polls one slave: data is non-null only when the input image is read for the first time
        /// or differs from slave.Input, and diagnostics is non-null only when a diagnostic block
        /// was fetched; a slave that is not ready gets Input set to null, so its next good read is
        /// reported as new.
        /// </summary>
        protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
        {
            data = null;
            diagnostics = null;
            if (legacy)
            {
                // Reads system information and takes the byte at the slave's address as its state.
                buffer.Length = 255;
                Dplib.Assert(Dplib.dpn_read_sys_info(ref buffer));
                buffer.Slave = (DplibSlaveState)buffer.Data[((SiemensProfibusSlave)slave).Address];
                // Input is read only in Ready or ReadyDiag; either diagnostic state increments
                // DiagCounter and fetches the diagnostic block.
                bool identical = buffer.Slave == DplibSlaveState.Ready || buffer.Slave == DplibSlaveState.ReadyDiag;
                if (buffer.Slave == DplibSlaveState.ReadyDiag || buffer.Slave == DplibSlaveState.NotReadyDiag)
                {
                    ((SiemensProfibusSlave)slave).DiagCounter++;
                    buffer.Address = ((SiemensProfibusSlave)slave).Address;
                    buffer.Length = 255;
                    Dplib.Assert(Dplib.dpn_slv_diag(ref buffer));
                    // A diagnosis that returns state zero or NotActive yields no diagnostics
                    // object.
                    if (buffer.Slave != DplibSlaveState.Offline && buffer.Slave != DplibSlaveState.NotActive)
                    {
                        diagnostics = new ProfibusPortDiagnostics(buffer.Data, 0, buffer.Length);
                        if (((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) ||
                            ((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
                        {
                            // When the diagnosis reports the slave non-existent or not ready,
                            // OutputLength zero bytes are sent to it and input is skipped, so
                            // Input becomes null.
                            buffer.Length = (byte)slave.OutputLength;
                            Array.Clear(buffer.Data, 0, buffer.Length);
                            Dplib.dpn_out_slv(ref buffer);
                            identical = false;
                        }
                    }
                }
                if (identical)
                {
                    buffer.Address = ((SiemensProfibusSlave)slave).Address;
                    buffer.Length = 255;
                    Dplib.Assert(Dplib.dpn_in_slv(ref buffer));
                    // The first read stores a fresh copy; later reads overwrite Input in place and
                    // return it only when its first InputLength bytes changed, so the returned
                    // array is the same instance as slave.Input.
                    if (slave.Input == null)
                        data = slave.Input = Bytes.Extract(buffer.Data, slave.InputLength);
                    else if (!Bytes.Identical(slave.Input, buffer.Data, slave.InputLength))
                    {
                        Buffer.BlockCopy(buffer.Data, 0, slave.Input, 0, slave.InputLength);
                        data = slave.Input;
                    }
                }
                else slave.Input = null;
            }
            else if ((ushort)Marshal.ReadInt16(pointer, 428032) >= (ushort)DpbaseDpMode.Clear)
            {
                // Reached only when the mode word, read as ushort, is Clear or higher; a counter
                // at 360696 + 256 * address that differs from the stored one means a new block,
                // e.g. stored 4 and read 5 copies it and stores 5.
                short diagCounter = Marshal.ReadInt16(pointer, 360696 + (256 * ((SiemensProfibusSlave)slave).Address));
                if (((SiemensProfibusSlave)slave).DiagCounter != diagCounter)
                {
                    // The address written to 98304 before the copy and -1 after brackets the
                    // diagnostic read, as 32768 does for input.
                    Marshal.WriteInt16(pointer, 98304, ((SiemensProfibusSlave)slave).Address);
                    ((SiemensProfibusSlave)slave).DiagCounter = diagCounter;
                    // The word two bytes before the counter gives the block length, and the block
                    // starts at 360448 + 256 * address.
                    byte[] block = new byte[Marshal.ReadInt16(pointer, 360694 + (256 * ((SiemensProfibusSlave)slave).Address))];
                    Marshal.Copy(IntPtr.Add(pointer, 360448 + (256 * ((SiemensProfibusSlave)slave).Address)), block, 0, block.Length);
                    Marshal.WriteInt16(pointer, 98304, -1);
                    diagnostics = new ProfibusPortDiagnostics(block, 0, block.Length);
                    if (((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) ||
                        ((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
                    {
                        // On a non-existent or not ready slave, zeroed outputs are written and the
                        // address flagged at 65536, as SendData does.
                        Marshal.Copy(new byte[slave.OutputLength], 0, IntPtr.Add(pointer, 327680 + (256 * ((SiemensProfibusSlave)slave).Address)), slave.OutputLength);
                        Marshal.WriteInt16(pointer, 65536, ((SiemensProfibusSlave)slave).Address);
                    }
                }
                if (Marshal.ReadInt16(pointer, 425992 + (16 * ((SiemensProfibusSlave)slave).Address)) == 1)
                {
                    // Input is copied only when the flag byte reads 255 and the byte is cleared to
                    // 0 afterwards, so the same image is not copied twice.
                    if (Marshal.ReadByte(pointer, 163840 + (256 * ((SiemensProfibusSlave)slave).Address)) == 255)
                    {
                        byte[] input = new byte[slave.InputLength];
                        Marshal.WriteInt16(pointer, 32768, ((SiemensProfibusSlave)slave).Address);
                        Marshal.Copy(IntPtr.Add(pointer, 294912 + (256 * ((SiemensProfibusSlave)slave).Address)), input, 0, input.Length);
                        Marshal.WriteByte(pointer, 163840 + (256 * ((SiemensProfibusSlave)slave).Address), 0);
                        Marshal.WriteInt16(pointer, 32768, -1);
                        // A fresh array is stored and returned only when Input is null or differs
                        // from it.
                        if (slave.Input == null || !Bytes.Identical(slave.Input, input))
                            data = slave.Input = input;
                    }
                }
                else slave.Input = null;
            }
            else slave.Input = null;
        }

        /// <summary>
        /// Sends a record write with a new id and waits up to 100 ms for the matching confirmation;
        /// throws NotSupportedException on the legacy path and a timeout error when no match
        /// arrives.
        /// </summary>
        protected override void WriteData(CyclicPortSlave slave, ushort index, byte[] data)
        {
            if (legacy)
                throw new NotSupportedException();

            var device = (SiemensProfibusSlave)slave;
            // The counter is ushort, so the id wraps from 65535 to 0; each request takes the next
            // id and only a confirmation with that id ends the wait.
            ushort id = ++device.AcyclicCounter;
            // The index is split into its high and low byte, e.g. 0x0102 gives 1 and 2.
            var message = new DpbaseAcyclicMessage(id, ((SiemensProfibusSlave)slave).AccessReference, (byte)(index >> 8), (byte)(index & 0xFF), data);
            Dpbase.DP_ds_write(handle, ref message, out DpbaseErrorInfo info);
            Dpbase.Assert(info);
            DateTime timeout = DateTime.Now.AddMilliseconds(100);
            while (timeout > DateTime.Now)
            {
                // Thread.Sleep(0) only yields, so the loop polls DP_get_result without pause for
                // up to 100 ms; confirmations of another type or id are read and not kept.
                Dpbase.DP_get_result(handle, 0, out DpbaseConfirmationType type, ref message, out info);
                Dpbase.Assert(info);
                if (type == DpbaseConfirmationType.DsWrite && message.Id == ((SiemensProfibusSlave)slave).AcyclicCounter)
                    return;
                Thread.Sleep(0);
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_DATA_TIMEOUT, ((SiemensProfibusSlave)slave).Address));
        }

        /// <summary>
        /// Same request and wait scheme as WriteData; the result has message.Length bytes taken
        /// from the confirmation, which can differ from the requested length.
        /// </summary>
        protected override byte[] ReadData(CyclicPortSlave slave, ushort index, byte length)
        {
            if (legacy)
                throw new NotSupportedException();

            var device = (SiemensProfibusSlave)slave;
            ushort id = ++device.AcyclicCounter;
            var message = new DpbaseAcyclicMessage(id, ((SiemensProfibusSlave)slave).AccessReference, (byte)(index >> 8), (byte)(index & 0xFF), length);
            Dpbase.DP_ds_read(handle, ref message, out DpbaseErrorInfo info);
            Dpbase.Assert(info);
            DateTime timeout = DateTime.Now.AddMilliseconds(100);
            while (timeout > DateTime.Now)
            {
                Dpbase.DP_get_result(handle, 0, out DpbaseConfirmationType type, ref message, out info);
                Dpbase.Assert(info);
                if (type == DpbaseConfirmationType.DsRead && message.Id == ((SiemensProfibusSlave)slave).AcyclicCounter)
                    return Bytes.Extract(message.Data, message.Length);
                Thread.Sleep(0);
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_READ_DATA_TIMEOUT, ((SiemensProfibusSlave)slave).Address));
        }

        /// <summary>
        /// Maps the driver's rate code to bits per second, from bus parameter byte 3 on the legacy
        /// path or the byte at 428081 otherwise; an unknown code gives 0, and each path matches
        /// only against its own enum.
        /// </summary>
        public override uint GetBaudRate()
        {
            if (legacy)
            {
                buffer.Length = 255;
                Dplib.Assert(Dplib.dpn_read_bus_par(ref buffer));
                switch ((DplibBaudRate)buffer.Data[3])
                {
                    case DplibBaudRate.Baud009_6k: return 9600;
                    case DplibBaudRate.Baud019_2k: return 19200;
                    case DplibBaudRate.Baud093_75k: return 93750;
                    case DplibBaudRate.Baud187_5k: return 187500;
                    case DplibBaudRate.Baud500k: return 500000;
                    case DplibBaudRate.Baud375k: return 375000;
                    case DplibBaudRate.Baud750k: return 750000;
                    case DplibBaudRate.Baud1500k: return 1500000;
                    case DplibBaudRate.Baud3000k: return 3000000;
                    case DplibBaudRate.Baud6000k: return 6000000;
                    case DplibBaudRate.Baud12000k: return 12000000;
                    case DplibBaudRate.Baud45450: return 45450;
                }
            }
            else switch ((DpbaseBaudRate)Marshal.ReadByte(pointer, 428081))
                {
                    case DpbaseBaudRate.Baud009_6k: return 9600;
                    case DpbaseBaudRate.Baud019_2k: return 19200;
                    case DpbaseBaudRate.Baud093_75k: return 93750;
                    case DpbaseBaudRate.Baud187_5k: return 187500;
                    case DpbaseBaudRate.Baud500k: return 500000;
                    case DpbaseBaudRate.Baud750k: return 750000;
                    case DpbaseBaudRate.Baud1500k: return 1500000;
                    case DpbaseBaudRate.Baud3000k: return 3000000;
                    case DpbaseBaudRate.Baud6000k: return 6000000;
                    case DpbaseBaudRate.Baud12000k: return 12000000;
                    case DpbaseBaudRate.Baud031_25k: return 31250;
                    case DpbaseBaudRate.Baud045_35k: return 45450;
                }
            return 0;
        }

        /// <summary>
        /// Moves the master to the requested mode, first recursing through an intermediate mode:
        /// Offline to Clear, Clear to Offline and Operate to Offline go via Stop; Offline to
        /// Operate, Stop to Operate and Operate to Stop go via Clear, e.g. Offline to Operate runs
        /// Stop, Clear, Operate.
        /// </summary>
        private void SetMode(DpbaseDpMode mode)
        {
            DpbaseDpMode current = (DpbaseDpMode)(ushort)Marshal.ReadInt16(pointer, 428032);
            // Autoclear counts as Clear, so nothing is set when Clear is requested in Autoclear.
            if (current == DpbaseDpMode.Autoclear)
                current = DpbaseDpMode.Clear;
            if (current != mode)
            {
                if ((current == DpbaseDpMode.Offline && mode == DpbaseDpMode.Clear) ||
                    (current == DpbaseDpMode.Clear && mode == DpbaseDpMode.Offline) ||
                    (current == DpbaseDpMode.Operate && mode == DpbaseDpMode.Offline))
                    SetMode(DpbaseDpMode.Stop);
                else if (
                    (current == DpbaseDpMode.Offline && mode == DpbaseDpMode.Operate) ||
                    (current == DpbaseDpMode.Stop && mode == DpbaseDpMode.Operate) ||
                    (current == DpbaseDpMode.Operate && mode == DpbaseDpMode.Stop))
                    SetMode(DpbaseDpMode.Clear);
                Dpbase.DP_set_mode(handle, mode, out DpbaseErrorInfo info);
                Dpbase.Assert(info);
                // Each step waits up to two seconds for the mode word to equal the target,
                // checking every millisecond, and throws with the mode name when it is not
                // reached.
                DateTime timeout = DateTime.Now.AddSeconds(2);
                while (timeout > DateTime.Now)
                {
                    if ((ushort)Marshal.ReadInt16(pointer, 428032) == (ushort)mode)
                        return;
                    Thread.Sleep(1);
                }
                throw new ErrorInfo(Localizer.GetString(TEXT_SET_MODE_TIMEOUT, mode));
            }
        }

        /// <summary>
        /// Runs GetAvailable on a TaskThread and returns whatever Result holds after
        /// Terminate(3000); it starts as an empty array and is replaced only when GetAvailable
        /// returns.
        /// </summary>
        public static byte[] Find()
        {
            SiemensProfibusScan scan = new SiemensProfibusScan();
            scan.Launch();
            scan.Terminate(3000);
            return scan.Result;
        }
    }
}
