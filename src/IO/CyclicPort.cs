/*
 * Defines the base for fieldbus ports that exchange process data with a set of slaves. Opening
 * asks the concrete port for its slave list. Each of the public Send, Receive, Write and Read
 * calls runs the matching abstract hook under a lock on logger, wraps any failure in a
 * CommunicationPortError naming the slave, and only then raises a timestamped event. Cyclic send
 * and receive move whole blocks of slave data, while Write and Read address a slave by a 16-bit
 * index. Listeners attached through Subscribe get these five events alongside the base port's own.
 */
using Selvinex.Common;
using System;

namespace Selvinex.IO
{
    public abstract class CyclicPort : CommunicationPort
    {
        /// <summary>
        /// Raised after SendData returns without error; Data is the caller's own array, held by
        /// reference.
        /// </summary>
        public class SendEvent : TimeEvent
        {
            public CyclicPortSlave Slave { get; private set; }
            public byte[] Data { get; private set; }

            internal SendEvent(CyclicPort port, CyclicPortSlave slave, byte[] data)
                : base(port)
            {
                Slave = slave;
                Data = data;
            }


            public override string ToString()
            {
                // Renders the base event text, then the slave name, then the bytes as
                // dash-separated hex pairs, so bytes 0x01 and 0xAB give "01-AB".
                return Strings.WordSequence(base.ToString(),
                    Slave, BitConverter.ToString(Data));
            }
        }
        /// <summary>
        /// Raised only when ReceiveData delivered a non-null buffer.
        /// </summary>
        public class ReceiveEvent : TimeEvent
        {
            public CyclicPortSlave Slave { get; private set; }
            public byte[] Data { get; private set; }

            internal ReceiveEvent(CyclicPort port, CyclicPortSlave slave, byte[] data)
                : base(port)
            {
                Slave = slave;
                Data = data;
            }


            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    Slave, BitConverter.ToString(Data));
            }
        }
        /// <summary>
        /// Raised whenever ReceiveData returned diagnostics, even in a call that brought no data.
        /// </summary>
        public class DiagnosticsEvent : TimeEvent
        {
            public CyclicPortSlave Slave { get; private set; }
            public CyclicPortDiagnostics Diagnostics { get; private set; }

            internal DiagnosticsEvent(CyclicPort port, CyclicPortSlave slave, CyclicPortDiagnostics diagnostics)
                : base(port)
            {
                Slave = slave;
                Diagnostics = diagnostics;
            }


            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    Slave, Diagnostics);
            }
        }
        /// <summary>
        /// Records an acyclic write; Index is the 16-bit index the data was written to.
        /// </summary>
        public class WriteEvent : TimeEvent
        {
            public CyclicPortSlave Slave { get; private set; }
            public ushort Index { get; private set; }
            public byte[] Data { get; private set; }

            internal WriteEvent(CyclicPort port, CyclicPortSlave slave, ushort index, byte[] data)
                : base(port)
            {
                Slave = slave;
                Index = index;
                Data = data;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    Slave, Index, BitConverter.ToString(Data));
            }
        }
        /// <summary>
        /// Records an acyclic read and carries the bytes that ReadData returned.
        /// </summary>
        public class ReadEvent : TimeEvent
        {
            public CyclicPortSlave Slave { get; private set; }
            public ushort Index { get; private set; }
            public byte[] Data { get; private set; }

            internal ReadEvent(CyclicPort port, CyclicPortSlave slave, ushort index, byte[] data)
                : base(port)
            {
                Slave = slave;
                Index = index;
                Data = data;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    Slave, Index, BitConverter.ToString(Data));
            }
        }


        /// <summary>
        /// Empty until the port is opened, then replaced wholesale by the array that OpenCyclicPort
        /// returns.
        /// </summary>
        public CyclicPortSlave[] Slaves { get; private set; }


        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when no
        /// listener is attached.
        /// </summary>
        public event Action<SendEvent> OnSend = delegate { };
        public event Action<ReceiveEvent> OnReceive = delegate { };
        public event Action<DiagnosticsEvent> OnDiagnostics = delegate { };
        public event Action<WriteEvent> OnWrite = delegate { };
        public event Action<ReadEvent> OnRead = delegate { };


        /// <summary>
        /// In these messages {0} receives the port and {1} the slave name, matching the arguments
        /// given to CommunicationPortError.
        /// </summary>
        private static readonly LocalizerText TEXT_SEND_FAILED =
            ("Failed to send cyclic data to slave '{1}' with the port {0}!",
             "Fehler beim Senden der zyklischen Daten zum Slave '{1}' mit der Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_RECEIVE_FAILED =
            ("Failed to receive cyclic data from slave '{1}' with the port {0}!",
             "Fehler beim Empfangen der zyklischen Daten vom Slave '{1}' mit der Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_WRITE_FAILED =
            ("Failed to write acyclic data to slave '{1}' with the port {0}!",
             "Fehler beim Schreiben der azyklischen Daten am Slave '{1}' mit der Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_READ_FAILED =
            ("Failed to read acyclic data from slave '{1}' with the port {0}!",
             "Fehler beim Lesen der azyklischen Daten am Slave '{1}' mit der Schnittstelle {0}!");


        /// <summary>
        /// Called from OpenPort; the returned array becomes Slaves, so an implementation reports
        /// here every slave it exchanges data with.
        /// </summary>
        protected abstract CyclicPortSlave[] OpenCyclicPort();
        protected abstract void SendData(CyclicPortSlave slave, byte[] data);
        /// <summary>
        /// May set data to null when nothing arrived and diagnostics to null when there is nothing
        /// to report; Receive handles each null on its own.
        /// </summary>
        protected abstract void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics);
        protected abstract void WriteData(CyclicPortSlave slave, ushort index, byte[] data);
        /// <summary>
        /// length is a byte, so one acyclic read asks for at most 255 bytes.
        /// </summary>
        protected abstract byte[] ReadData(CyclicPortSlave slave, ushort index, byte length);


        protected CyclicPort(CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor, string channel)
            : base(type, vendor, channel)
        {
            // Starts as an empty array rather than null, so code that walks Slaves before opening
            // sees no slaves.
            Slaves = new CyclicPortSlave[] { };
        }

        /// <summary>
        /// Tries each fieldbus family in turn (Profibus, Profinet, EtherNet/IP, then EtherCAT) and
        /// keeps the first parser that accepts the text. A string that two families could both
        /// accept therefore goes to the earlier one.
        /// </summary>
        public static bool TryParse(string s, out CyclicPort result)
        {
            result = null;
            ProfibusPort profibusPort;
            if (ProfibusPort.TryParse(s, out profibusPort))
                result = profibusPort;
            else
            {
                ProfinetPort profinetPort;
                if (ProfinetPort.TryParse(s, out profinetPort))
                    result = profinetPort;
                else
                {
                    EthernetipPort ethernetipPort;
                    if (EthernetipPort.TryParse(s, out ethernetipPort))
                        result = ethernetipPort;
                    else
                    {
                        EthercatPort ethercatPort;
                        if (EthercatPort.TryParse(s, out ethercatPort))
                            result = ethercatPort;
                    }
                }
            }
            return result != null;
        }

        protected sealed override void OpenPort()
        {
            Slaves = OpenCyclicPort();
        }

        /// <summary>
        /// Left empty, so flushing a cyclic port discards nothing.
        /// </summary>
        protected sealed override void FlushPort()
        {

        }

        /// <summary>
        /// The lock serializes the hardware call with every other operation that locks logger. The
        /// event is raised outside the lock, so listeners do not hold up other threads' access to
        /// the port. If SendData throws, no SendEvent is raised.
        /// </summary>
        public void Send(CyclicPortSlave slave, byte[] data)
        {
            try
            {
                lock (logger)
                    SendData(slave, data);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_SEND_FAILED, this, slave.Name, error);
            }
            OnSend(new SendEvent(this, slave, data));
        }

        /// <summary>
        /// Returns true only when data arrived. Diagnostics are reported first, so a listener sees
        /// a slave's diagnostic state before the data from the same call. A single call can raise
        /// either event, both or neither.
        /// </summary>
        public bool Receive(CyclicPortSlave slave, out byte[] data)
        {
            CyclicPortDiagnostics diagnostics;
            try
            {
                lock (logger)
                    ReceiveData(slave, out data, out diagnostics);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_RECEIVE_FAILED, this, slave.Name, error);
            }
            if (diagnostics != null)
                OnDiagnostics(new DiagnosticsEvent(this, slave, diagnostics));
            if (data != null)
                OnReceive(new ReceiveEvent(this, slave, data));
            return data != null;
        }

        /// <summary>
        /// Raises WriteEvent only after WriteData completes without throwing.
        /// </summary>
        public void Write(CyclicPortSlave slave, ushort index, byte[] data)
        {
            try
            {
                lock (logger)
                    WriteData(slave, index, data);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_WRITE_FAILED, this, slave.Name, error);
            }
            OnWrite(new WriteEvent(this, slave, index, data));
        }

        /// <summary>
        /// Returns the array from ReadData unchanged; the ReadEvent carries the same array
        /// reference.
        /// </summary>
        public byte[] Read(CyclicPortSlave slave, ushort index, byte length)
        {
            byte[] data;
            try
            {
                lock (logger)
                    data = ReadData(slave, index, length);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_READ_FAILED, this, slave.Name, error);
            }
            OnRead(new ReadEvent(this, slave, index, data));
            return data;
        }

        /// <summary>
        /// Attaches the listener's OnEvent to the base events first and then to all five cyclic
        /// events, so one listener receives every kind of event this port raises.
        /// </summary>
        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);
            OnSend            += listener.OnEvent;
            OnReceive         += listener.OnEvent;
            OnDiagnostics     += listener.OnEvent;
            OnWrite           += listener.OnEvent;
            OnRead            += listener.OnEvent;
        }

        /// <summary>
        /// Mirrors Subscribe; removing a handler that was never attached leaves that event
        /// unchanged.
        /// </summary>
        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);
            OnSend            -= listener.OnEvent;
            OnReceive         -= listener.OnEvent;
            OnDiagnostics     -= listener.OnEvent;
            OnWrite           -= listener.OnEvent;
            OnRead            -= listener.OnEvent;
        }
    }
}
