/*
 * Runs a Hilscher CIF card as a Profibus master. OpenCyclicPort opens the driver and initialises
 * the board, takes configured slave addresses from a bitmap in the task state and asks the board
 * for each slave's I/O layout. It then sets buffered host-controlled mode, warm-resets the board
 * and waits for Operate. Cyclic data moves through DevExchangeIO at each slave's offsets, and
 * ReceiveData also fetches diagnostics whenever the board flags them. Parameter access and the
 * baud rate query go through BoardQuery, a put/get message exchange matched by a one-byte counter.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Selvinex.IO
{
    public class HilscherProfibus : ProfibusPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Hilscher;
        private const String CARD_PREFIX = "Card";

        public Byte Card { get; private set; }

        /// <summary>
        /// Incremented before each board message and placed in header byte 3; BoardQuery accepts a
        /// reply only if byte 3 matches.
        /// </summary>
        private Byte counter;

        public HilscherProfibus(Byte card)
            : base(INTERFACE_VENDOR, CARD_PREFIX + card)
        {
            Card = card;
        }

        public static Boolean TryParse(String s, out HilscherProfibus result)
        {
            result = null;
            String[] words = Strings.GetWords(s);

            if (words.Length == 3)
            {
                if (words[0] == CommunicationPortInterfaceType.Profibus.ToString())
                {
                    if (words[1] == INTERFACE_VENDOR.ToString())
                    {
                        if (words[2].StartsWith(CARD_PREFIX))
                        {
                            Byte card;

                            if (Byte.TryParse(words[2].Substring(CARD_PREFIX.Length), out card))
                            {
                                result = new HilscherProfibus(card);
                            }
                        }
                    }
                }
            }

            return result != null;
        }

        protected override CyclicPortSlave[] OpenCyclicPort()
        {
            List<HilscherProfibusSlave> slaves = new List<HilscherProfibusSlave>();

            Cif32dll.Assert(Cif32dll.DevOpenDriver(0));
            Cif32dll.Assert(Cif32dll.DevInitBoard(Card, IntPtr.Zero));
            Cif32dll.Assert(Cif32dll.DevSetHostState(Card, 1, 0));

            Cif32dllDpmState dpmState;
            // Task 2 state holds bitmaps indexed by station address: bit address % 8 of byte
            // address / 8. Address 10, for example, is bit 2 of byte 1.
            Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out dpmState));

            for (Byte i = 1; i <= 126; i++)
            {
                if ((dpmState.Configurations[i / 8] & (1 << (i % 8))) != 0)
                {
                    // Command 15 returns the slave's configuration. Byte 125 counts 5-byte module
                    // entries starting at byte 126. Flag 0x20 in an entry's first byte marks
                    // output and 0x10 marks input; length is at entry+1 and offset at entry+4. A
                    // later entry overwrites an earlier one, so the last module with each flag
                    // wins.
                    Byte[] response = BoardQuery(15, new[] { i });
                    Byte inputLength = 0;
                    Byte inputOffset = 0;
                    Byte outputLength = 0;
                    Byte outputOffset = 0;

                    for (Byte j = 0; j < response[125]; j++)
                    {
                        if ((response[j * 5 + 126] & 0x20) != 0)
                        {
                            outputLength = response[j * 5 + 127];
                            outputOffset = response[j * 5 + 130];
                        }
                        if ((response[j * 5 + 126] & 0x10) != 0)
                        {
                            inputLength = response[j * 5 + 127];
                            inputOffset = response[j * 5 + 130];
                        }
                    }

                    // Bytes 9 and 10 are joined big-endian, so 0x12 and 0x34 give 0x1234.
                    slaves.Add(new HilscherProfibusSlave(i, (UInt16)((response[9] << 8) | response[10]),
                        outputLength, outputOffset, inputLength, inputOffset));
                }
            }

            Cif32dllDpmSetup dpmSetup = new Cif32dllDpmSetup() { Mode = Cif32dllProcessMode.BufferedTransferHostControlled, Watchdog = 1000 };
            Cif32dll.Assert(Cif32dll.DevPutTaskParameter(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmSetup)), ref dpmSetup));

            Cif32dll.Assert(Cif32dll.DevReset(Card, Cif32dllResetMode.Warm, 8000));

            // The 8-second deadline starts after the reset, which may itself wait up to 8000 ms.
            DateTime deadline = DateTime.Now.AddSeconds(8);

            // Reads task 2 state every 100 ms until the master reports Operate.
            do
            {
                if (deadline > DateTime.Now)
                {
                    Thread.Sleep(100);
                    Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out dpmState));
                }
                else
                {
                    throw new TimeoutException();
                }
            } while (dpmState.Mode != Cif32dllOperationMode.Operate);

            // Each slave with input gets an initial read: two exchanges 1 ms apart, where only the
            // second result counts. A successful read presets Input, so ReceiveData later reports
            // only changes.
            foreach (HilscherProfibusSlave slave in slaves)
            {
                if (slave.InputLength > 0)
                {
                    Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, slave.Buffer, 0);
                    Thread.Sleep(1);
                    if (Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, slave.Buffer, 0) == Cif32dllReturnCode.Ok)
                    {
                        slave.Input = slave.Buffer.Extract(slave.InputLength);
                    }
                }
            }

            return slaves.ToArray();
        }

        protected override void ClosePort()
        {
            Cif32dll.Assert(Cif32dll.DevExitBoard(Card));
            Cif32dll.Assert(Cif32dll.DevCloseDriver(0));
        }

        protected override void SendData(CyclicPortSlave slave, Byte[] data)
        {
            // The whole data array is written at the slave's offset. After a failure the host
            // state is set again and the write retried once, and Assert checks only the retry.
            if (Cif32dll.DevExchangeIO(Card, slave.OutputOffset, (UInt16)data.Length, data, 0, 0, null, 100) != Cif32dllReturnCode.Ok)
            {
                Cif32dll.DevSetHostState(Card, 1, 0);
                Cif32dll.Assert(Cif32dll.DevExchangeIO(Card, slave.OutputOffset, (UInt16)data.Length, data, 0, 0, null, 100));
            }
        }

        /// <summary>
        /// Reads task 2 state on every call. When the master is not in Operate, nothing is read,
        /// both outputs stay null and Input is kept.
        /// </summary>
        protected override void ReceiveData(CyclicPortSlave slave, out Byte[] data, out CyclicPortDiagnostics diagnostics)
        {
            data = null;
            diagnostics = null;

            // Wenn der Master im Operate ist, und das Modul projektiert ist, dann können Diagnose oder Input gelesen werden
            Cif32dllDpmState dpmState;
            Cif32dll.Assert(Cif32dll.DevGetTaskState(Card, 2, (UInt16)Marshal.SizeOf(typeof(Cif32dllDpmState)), out dpmState));

            if (dpmState.Mode == Cif32dllOperationMode.Operate)
            {
                Boolean operating = (dpmState.Operations[((HilscherProfibusSlave)slave).Address / 8] & 1 << ((HilscherProfibusSlave)slave).Address % 8) != 0;

                // Diagnostics are fetched when the slave's diagnostic bit is set, unless the slave
                // is out of operation and its last diagnostics already said NonExistent. A missing
                // slave is therefore not queried again on every cycle.
                if ((dpmState.Diagnostics[((HilscherProfibusSlave)slave).Address / 8] & (1 << ((HilscherProfibusSlave)slave).Address % 8)) != 0 &&
                    (operating || ((HilscherProfibusSlave)slave).Diagnostics == null || !((HilscherProfibusSlave)slave).Diagnostics.State.HasFlag(ProfibusPortSlaveState.NonExistent)))
                {
                    // Command 66 for the slave's address; the diagnostic data starts at byte 8,
                    // with its length taken from reply byte 5.
                    Byte[] reply = BoardQuery(66, new Byte[] { ((HilscherProfibusSlave)slave).Address, 0, 0, 0, 0, 0, 10, 1 });
                    diagnostics = new ProfibusPortDiagnostics(reply, 8, reply[5]);

                    // New diagnostics are reported and stored only when they differ from the
                    // stored ones; unchanged diagnostics yield null.
                    if (((HilscherProfibusSlave)slave).Diagnostics == null || !Bytes.Identical(((HilscherProfibusSlave)slave).Diagnostics.Data, diagnostics.Data))
                    {
                        // When the slave is NonExistent or NotReady, its outputs are overwritten
                        // with zeros and operating is cleared, so Input is reset in this same call.
                        if (((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NonExistent) || ((ProfibusPortDiagnostics)diagnostics).State.HasFlag(ProfibusPortSlaveState.NotReady))
                        {
                            Cif32dll.DevExchangeIO(Card, slave.OutputOffset, slave.OutputLength, new Byte[slave.OutputLength], 0, 0, null, 0);
                            operating = false;
                        }
                        ((HilscherProfibusSlave)slave).Diagnostics = (ProfibusPortDiagnostics)diagnostics;
                    }
                    else
                    {
                        diagnostics = null;
                    }
                }

                if (operating)
                {
                    // Same two-step read as at open. If the second read fails, the host state is
                    // set again and Input is kept.
                    Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, ((HilscherProfibusSlave)slave).Buffer, 0);
                    Thread.Sleep(1);
                    if (Cif32dll.DevExchangeIO(Card, 0, 0, null, slave.InputOffset, slave.InputLength, ((HilscherProfibusSlave)slave).Buffer, 0) == Cif32dllReturnCode.Ok)
                    {
                        if (slave.Input == null)
                        {
                            data = slave.Input = ((HilscherProfibusSlave)slave).Buffer.Extract(slave.InputLength);
                        }
                        else if (!Bytes.Identical(slave.Input, ((HilscherProfibusSlave)slave).Buffer))
                        {
                            Buffer.BlockCopy(((HilscherProfibusSlave)slave).Buffer, 0, slave.Input, 0, slave.InputLength);
                            data = slave.Input;
                        }
                    }
                    else
                    {
                        Cif32dll.DevSetHostState(Card, 1, 0);
                    }
                }
                else
                {
                    // Clearing Input makes the slave's next successful read count as new data.
                    slave.Input = null;
                }
            }
        }

        protected override void WriteData(CyclicPortSlave slave, UInt16 index, Byte[] data)
        {
            // Command 17 header: address, high byte of the index at position 2, low byte at 4,
            // data length at 5, then 0x0A and 2 for a write (a read uses 1); the data follows.
            BoardQuery(17, Bytes.Combine
                (new Byte[] { ((HilscherProfibusSlave)slave).Address, 0, (Byte)(index >> 8), 0, (Byte)(index & 0xFF), (Byte)data.Length, 0x0A, 2 }, data));
        }

        protected override Byte[] ReadData(CyclicPortSlave slave, UInt16 index, Byte length)
        {
            // The reply's first 8 bytes are skipped and exactly length bytes are returned.
            return BoardQuery(17, new Byte[] { ((HilscherProfibusSlave)slave).Address, 0, (Byte)(index >> 8), 0, (Byte)(index & 0xFF), length, 0x0A, 1 }).Extract(8, length);
        }

        public override UInt32 GetBaudRate()
        {
            // Command 80; byte 3 of the reply is a rate code mapped to bits per second. Code 5 and
            // any unknown code give 0.
            Byte[] reply = BoardQuery(80, new Byte[] { 0, 127, 0, 0, 4 });

            switch (reply[3])
            {
                case 0: return 9600;
                case 1: return 19200;
                case 2: return 93750;
                case 3: return 187500;
                case 4: return 500000;
                case 6: return 1500000;
                case 7: return 3000000;
                case 8: return 6000000;
                case 9: return 12000000;
                case 10: return 31250;
                case 11: return 45450;
                default: return 0;
            }
        }

        /// <summary>
        /// Sends a message with header bytes 0x03 and 0x10, the data length, the new counter and
        /// the command in byte 6. It reads replies until one has those first two bytes swapped and
        /// the same counter, and discards the others. Each read waits up to 100 ms and is checked
        /// by Assert, but the loop itself has no overall limit.
        /// </summary>
        private Byte[] BoardQuery(Byte command, Byte[] data)
        {
            Cif32dllBoardMessage request = new Cif32dllBoardMessage(new Byte[]{ 
                0x03, 0x10, (Byte)data.Length, ++counter, 0, 0, command, 0 }, data);

            Cif32dll.Assert(Cif32dll.DevPutMessage(Card, ref request, 100));

            Cif32dllBoardMessage response;

            do
            {
                Cif32dll.Assert(Cif32dll.DevGetMessage(Card, (UInt16)Marshal.SizeOf(typeof(Cif32dllBoardMessage)), out response, 100));
            } while (response.Header[0] != request.Header[1] || response.Header[1] != request.Header[0] || response.Header[3] != counter);

            // Status 54 with a defined DPV1 code in data byte 8 raises that code's text; any other
            // non-zero status raises the board's error code text.
            if (response.Header[5] == 54 && 
                Enum.IsDefined(typeof(DpbaseErrorDpv1), (DpbaseErrorDpv1)response.Data[8]))
            {
                throw new ErrorInfo(((DpbaseErrorDpv1)response.Data[8]).GetString());
            }
            else if (response.Header[5] != 0)
            {
                throw new ErrorInfo(((HilscherProfibusErrorCode)response.Header[5]).GetString());
            }

            // Returns as many data bytes as reply header byte 2 gives.
            return response.Data.Extract(response.Header[2]);
        }

        /// <summary>
        /// The scan runs on its own TaskThread and is given 3000 ms; Result stays an empty array
        /// unless the scan has set it.
        /// </summary>
        public static Byte[] Find()
        {
            HilscherProfibusScan profibusScan = new HilscherProfibusScan();
            profibusScan.Launch();
            profibusScan.Terminate(3000);
            return profibusScan.Result;
        }
    }

    internal class HilscherProfibusSlave : ProfibusPortSlave
    {
        /// <summary>
        /// Receives raw input so it can be compared with Input before Input is changed; Diagnostics
        /// holds the last reported diagnostics, compared on each read.
        /// </summary>
        public Byte[] Buffer { get; }
        public ProfibusPortDiagnostics Diagnostics { get; set; }

        internal HilscherProfibusSlave(Byte address, UInt16 vendor, UInt16 outputLength, UInt16 outputOffset, UInt16 inputLength, UInt16 inputOffset) :
            base(address, vendor, outputLength, outputOffset, inputLength, inputOffset)
        {
            Buffer = new Byte[inputLength];
        }
    }

    public class HilscherProfibusScan : TaskThread
    {
        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        /// <summary>
        /// Keeps the Index of each board whose Availability is non-zero. A failing driver call
        /// yields an empty list instead of raising, and the driver is closed only if it was opened.
        /// </summary>
        public static Byte[] GetAvailable()
        {
            List<byte> boardIndices = new List<byte>();

            if (Cif32dll.DevOpenDriver(0) == Cif32dllReturnCode.Ok)
            {
                Cif32dllDriverInfo driverInfo;

                if (Cif32dll.DevGetBoardInfo(0, (UInt16)Marshal.SizeOf(typeof(Cif32dllDriverInfo)), out driverInfo) == Cif32dllReturnCode.Ok)
                {
                    foreach (Cif32dllBoardInfo i in driverInfo.Boards)
                    {
                        if (i.Availability != 0)
                        {
                            boardIndices.Add((Byte)i.Index);
                        }
                    }
                }

                Cif32dll.DevCloseDriver(0);
            }

            return boardIndices.ToArray();
        }

        public Byte[] Result = new Byte[0];
    }
}
