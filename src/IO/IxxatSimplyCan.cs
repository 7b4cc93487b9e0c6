/*
 * Drives an Ixxat CAN adapter through the SimplyCan driver and supplies the CanPort base with its
 * open, close, flush, send and receive steps. The adapter is addressed by the serial port name
 * built from Com. Every driver call is checked through Simplycan.Assert. TryParse builds an
 * instance from a four-word port description, and Find runs IxxatSimplyCanScan on a worker thread
 * to collect candidate COM numbers.
 */
using System;
using System.Linq;
using System.Text;

using Selvinex.Common;

using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class IxxatSimplyCan : CanPort
    {
        /// <summary>
        /// Specifies the communication port interface vendor of the Ixxat interface.
        /// </summary>
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.IXXAT;
        
        /// <summary>
        /// Specifies the <see cref="string"/> that prefixes Ixxat COM ports.
        /// </summary>
        internal const string COM_PREFIX = "COM";

        /// <summary>
        /// Specifies the numeral identifier of the Ixxat ECI device when debugged using the "SimplyCan" driver.
        /// </summary>
        public byte Com
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new <see cref="IxxatSimplyCan"/> instance with the given properties.
        /// </summary>
        /// <param name="com">The numeral identifier of the Ixxat ECI device.</param>
        /// <param name="rate">The baud rate to be used for communication.</param>
        public IxxatSimplyCan(byte com, CanPortBaudRate rate)
            : base(CommunicationPortInterfaceVendor.IXXAT, COM_PREFIX + com, rate)
        {
            // The channel given to the base is COM_PREFIX plus the number, so com 3 opens "COM3",
            // while Com keeps the bare number.
            this.Com = com;
        }
        
        /// <summary>
        /// Attempts to convert the string representation of the CAN port specification into an instance's reference that is equivalent to it.
        /// </summary>
        /// <param name="s">An interface description that contains the interface type, vendor, channel and baud rate respectively, delimited by the default separators ("\t " or "\r\n").</param>
        /// <param name="result">When this method returns, it contains the port that corresponds to the CAN port specification if the parsing operation succeeded; otherwise the value is undefined.</param>
        /// <returns>A value that indicates whether the conversion succeeded.</returns>
        public static new bool TryParse( string s, out IxxatSimplyCan result)
        {
            result = null;

            // A line such as CAN IXXAT COM3 followed by @ and a CanPortBaudRate splits into four
            // words. Each nested check below must pass in order, and any failure leaves result
            // null so the method returns false.
            var words = Strings.GetWords(s);

            if (words.Length == 4)
            {
                if (words[0] == CommunicationPortInterfaceType.CAN.ToString())
                {
                    if (words[1] == CommunicationPortInterfaceVendor.IXXAT.ToString())
                    {
                        if (words[2].StartsWith(COM_PREFIX))
                        {
                            // Only the text after "COM" is parsed and it must fit a byte, so COM0
                            // to COM255 are accepted while COM256 fails.
                            if (byte.TryParse(words[2].Substring(COM_PREFIX.Length), out byte com))
                            {
                                if (words[3].StartsWith(BAUD_PREFIX))
                                {
                                    // Enum.TryParse accepts either a CanPortBaudRate member name
                                    // or an integer string after the @.
                                    if (Enum.TryParse(words[3].Substring(BAUD_PREFIX.Length), out CanPortBaudRate baud))
                                    {
                                        result = new IxxatSimplyCan(com, baud);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result != null;
        }

        /// <summary>
        /// Opens the CAN port.
        /// </summary>
        protected override void OpenCan()
        {
            // The port is opened, stopped, initialized and then started, so initialization happens
            // while the controller is stopped. A failing step aborts through Assert before the
            // later steps run.
            Simplycan.Assert(Simplycan.simply_open(Encoding.ASCII.GetBytes( this.Channel + "\0")));
            Simplycan.Assert(Simplycan.simply_stop_can());
            // The rate's numeric value is divided by 1000 and cut to ushort, so a rate whose value
            // is 500000 is passed as 500.
            Simplycan.Assert(Simplycan.simply_initialize_can( (ushort)( (uint)this.Rate / 1000)));
            Simplycan.Assert(Simplycan.simply_start_can());
        }

        /// <summary>
        /// Closes the CAN port.
        /// </summary>
        protected override void ClosePort()
        {
            Simplycan.Assert(Simplycan.simply_stop_can());
            Simplycan.Assert(Simplycan.simply_close());
        }

        /// <summary>
        /// Dumps the CAN receive buffer.
        /// </summary>
        protected override void FlushPort()
        {
            SimplycanCanMessage frame = new SimplycanCanMessage();

            sbyte code;

            // Frames are read and discarded while simply_receive returns a positive code. A zero
            // ends the loop on an empty buffer; a negative code also ends it but then fails the
            // assert below.
            do
            {
                code = Simplycan.simply_receive(ref frame);
            }
            while (code > 0);

            Simplycan.Assert(code == 0);
        }

        /// <summary>
        /// Sends a buffered <see cref="CanFrame"/> to the CAN port.
        /// </summary>
        /// <param name="frame">The <see cref="CanFrame"/> to be sent.</param>
        protected override void SendFrame(CanFrame frame)
        {
            SimplycanCanMessage sendFrame = new SimplycanCanMessage()
            {
                Identifier = frame.Identifier,

                Dlc = frame.Dlc,
                
                Frame = frame.Value
            };

            Simplycan.Assert(Simplycan.simply_send(ref sendFrame));
        }

        /// <summary>
        /// Receives a buffered <see cref="CanFrame"/> from the CAN port.
        /// </summary>
        /// <param name="frame">The <see cref="CanFrame"/> that was received.</param>
        /// <param name="state">The current <see cref="CanPortBusState"/> of the CAN port.</param>
        protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
        {
            frame = null;

            SimplycanCanStatus status = new SimplycanCanStatus();
            
            Simplycan.Assert(Simplycan.simply_can_status(ref status));

            // The flag checks run from mildest to worst and each later match overwrites state, so
            // with both Error and BusOff set the result is Off. If no flag is set, the caller's
            // state is left unchanged.
            if (status.Flags.HasFlag(SimplycanStatusFlags.Running))
            {
                state = CanPortBusState.Active;
            }

            if (status.Flags.HasFlag(SimplycanStatusFlags.RxOverrun))
            {
                state = CanPortBusState.Warning;
            }

            if (status.Flags.HasFlag(SimplycanStatusFlags.Error))
            {
                state = CanPortBusState.Passive;
            }

            if (status.Flags.HasFlag(SimplycanStatusFlags.BusOff))
            {
                state = CanPortBusState.Off;
            }

            SimplycanCanMessage receiveFrame = new SimplycanCanMessage();

            int code = Simplycan.simply_receive(ref receiveFrame);

            // A positive code means a frame arrived, and a zero code means nothing was waiting.
            // Frames whose Dlc is 128 or more are dropped, leaving frame null.
            if (code > 0 && receiveFrame.Dlc < 128)
            {
                // The identifier's top bit is cleared and the length is capped at 8 while the raw
                // Dlc is kept, so a Dlc of 12 gives length 8 with Dlc 12.
                frame = new CanFrame(receiveFrame.Identifier & 0x7FFFFFFF, (int)Math.Min(receiveFrame.Dlc, (byte)8), receiveFrame.Dlc, receiveFrame.Frame);
            }
            else if(code < 0)
            {
                // A negative receive code is turned into a failure through Assert.
                Simplycan.Assert(false);
            }
        }

        /// <summary>
        /// Does not apply acceptance filters based on CAN identifiers.
        /// </summary>
        /// <param name="first">The first acceptance code.</param>
        /// <param name="last">The last acceptance code.</param>
        protected override void AcceptRange(uint first, uint last)
        {

        }

        /// <summary>
        /// Attempts to discover Ixxat CAN-over-Serial ("SimplyCan") ports.
        /// </summary>
        /// <returns>The COM port numbers of the ports that were found.</returns>
        public static new byte[] Find()
        {
            var task = new IxxatSimplyCanScan();

            // Result is read after Terminate(3000) returns. It starts as an empty array, so a scan
            // that has not stored its list yields no ports.
            task.Launch();

            task.Terminate(3000);

            return task.Result;
        }
    }
}
