/*
 * Drives Modbus over a serial COM port whose channel text is "COM" plus the port number. Every
 * open, close, flush, send and receive is handed straight to a GenericSerial created in the
 * constructor. TryParse rebuilds a port from its four-word text form, and Find lists available
 * serial ports through a background scan.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
    public class RtuModbus : FlowPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.Modbus;
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.RTU;


        private readonly GenericSerial serial;


        public byte Com { get; private set; }
        public RtuModbusBaudRate Rate { get; private set; }


        public RtuModbus(byte com, RtuModbusBaudRate rate)
            : base(
                  CommunicationPortInterfaceType.Modbus,
                  CommunicationPortInterfaceVendor.RTU,
                                      "COM" + com)
        {
            // Com and Rate are assigned inside the argument list, so both are set before the
            // serial object is built. The cast to SerialPortBaudRate keeps the underlying integer,
            // so the two rate enums must share their values.
            serial = new GenericSerial(Com = com, (SerialPortBaudRate)(Rate = rate));
        }

        public override string ToString()
        {
            // Writes the rate as its integer value, which Enum.TryParse accepts back when the text
            // is parsed.
            return Strings.WordSequence(base.ToString(),
                "@" + (int) Rate); 
        }

        /// <summary>
        /// Accepts exactly four words: "Modbus", "RTU", "COM" followed by a number from 0 to 255,
        /// and "@" followed by the rate. Anything else, such as "COM256", leaves result null and
        /// returns false.
        /// </summary>
        public static bool TryParse(string s, out RtuModbus result)
        {
            result = null;
            string[] words = Strings.GetWords(s);
            if (words.Length == 4)
            {
                byte com;
                RtuModbusBaudRate rate;
                if (words[0] == CommunicationPortInterfaceType.Modbus.ToString())
                {
                    if (words[1] == CommunicationPortInterfaceVendor.RTU.ToString() &&
                        words[2].StartsWith("COM") &&
                            byte.TryParse(words[2].Substring("COM".Length), out com) &&
                        words[3].StartsWith("@") &&
                            Enum.TryParse(words[3].Substring("@".Length), out rate))
                    {
                        result = new RtuModbus(
                            com:  com,
                            rate: rate);
                    }
                }
            }
            return result != null;
        }


        protected sealed override void OpenPort()
        {
            serial.OpenPort(Channel, 8, 0, 2);
        }

        protected sealed override void ClosePort()
        {
            serial.Close();
        }

        protected sealed override void FlushPort()
        {
            serial.Flush();
        }

        protected sealed override void SendData(byte[] data)
        {
            serial.Send(data);
        }

        protected sealed override void ReceiveData(int limit, out byte[] data)
        {
            serial.Receive(limit, out data);
        }


        /// <summary>
        /// Result starts as an empty array, so if the scan never stores its list the caller gets no
        /// ports rather than null.
        /// </summary>
        public static byte[] Find()
        {
            RtuModbusScan rtuModbusScan = new RtuModbusScan();

            rtuModbusScan.Launch();
            rtuModbusScan.Terminate(3000);

            return rtuModbusScan.Result;
        }
    }
}
