/*
 * Carries a byte stream over a TCP connection to one IP endpoint, whose text form is the channel.
 * A port can start from an endpoint and connect when opened, or wrap an already connected
 * TcpClient and start active. Receive reads only bytes that have already arrived and never waits.
 * Check probes the connection, updates Active and reports the outcome as an event.
 */
using Selvinex.Common;
using System;
using System.Net;
using System.Net.Sockets;

namespace Selvinex.IO
{
    public class TcpPort : FlowPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.TCP;
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;


        public IPEndPoint Endpoint { get; private set; }


        public class CheckEvent : TimeEvent
        {
            public bool Alive { get; private set; }

            internal CheckEvent(TcpPort port, bool alive)
                : base(port)
            {
                Alive = alive;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    Alive);
            }
        }


        public event Action<CheckEvent> OnCheck = delegate { };


        private static readonly LocalizerText TEXT_CHECK_FAILED =
            ("Failed to check connection with the TCP port {0}!",
             "Fehler bem Überprüfen der Verbindung mit der TCP-Schnittstelle {0}!");


        private TcpClient tcp;


        public TcpPort(IPEndPoint endpoint)
            : base(
                  CommunicationPortInterfaceType.TCP,
                  CommunicationPortInterfaceVendor.Generic,
                  endpoint.ToString())
        {
            Endpoint = endpoint;
        }
        public TcpPort(string endpoint)
            : this(Utils.ParseEndpoint(endpoint)) { }
        /// <summary>
        /// Takes over an existing client; Active follows its Connected state, so a connected client
        /// needs no further open.
        /// </summary>
        public TcpPort(TcpClient tcp)
            : this(tcp.Client.RemoteEndPoint as IPEndPoint)
        {
            Active = (this.tcp = tcp).Connected;
        }

        /// <summary>
        /// Accepts exactly three words: "TCP", "Generic" and an endpoint that
        /// Utils.TryParseEndpoint understands.
        /// </summary>
        public static bool TryParse(string s, out TcpPort result)
        {
            result = null;
            string[] words = Strings.GetWords(s);
            if (words.Length == 3)
            {
                IPEndPoint endpoint;
                if (words[0] == CommunicationPortInterfaceType.TCP.ToString())
                {
                    if (words[1] == CommunicationPortInterfaceVendor.Generic.ToString() &&
                        Utils.TryParseEndpoint(words[2], out endpoint))
                    {
                        result = new TcpPort(endpoint);
                    }
                }
            }
            return result != null;
        }

        /// <summary>
        /// Each open creates a new TcpClient, so the port can be opened again after ClosePort has
        /// closed the previous one.
        /// </summary>
        protected sealed override void OpenPort()
        {
            (tcp = new TcpClient()).Connect(Endpoint);
        }

        protected sealed override void ClosePort()
        {
            tcp.Close();
        }

        /// <summary>
        /// Discards the bytes that have arrived so far by reading them into a throwaway buffer;
        /// bytes that arrive later are kept.
        /// </summary>
        protected sealed override void FlushPort()
        {
            if (tcp.Available > 0)
                tcp.Client.Receive(new byte[tcp.Available]);
        }

        protected sealed override void SendData(byte[] data)
        {
            tcp.Client.Send(data);
        }

        /// <summary>
        /// Never waits: with nothing buffered, data stays null. Otherwise it reads at most limit
        /// bytes, so with 20 bytes waiting and a limit of 8 it fills an 8-byte buffer and leaves 12
        /// for the next call.
        /// </summary>
        protected sealed override void ReceiveData(int limit, out byte[] data)
        {
            data = null;
            if (tcp.Available > 0)
                tcp.Client.Receive(data = new byte[Math.Min(tcp.Available, limit)]);
        }

        /// <summary>
        /// The connection counts as alive when the client exists, reports Connected, and either has
        /// unread data or gets false from Socket.Poll within the timeout. The timeout is multiplied
        /// by 1000 because Poll takes microseconds, so 500 becomes 500000. A socket that turns
        /// readable with no data means the peer closed, so the check fails. The result overwrites
        /// Active and is raised as a CheckEvent.
        /// </summary>
        public void Check(int timeout, out bool alive)
        {
            try
            {
                lock (logger)
                    alive =
                        tcp != null && tcp.Connected && (tcp.Available > 0 || !tcp.Client.Poll(timeout * 1000, SelectMode.SelectRead));
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_CHECK_FAILED, this, error);
            }
            Active = alive;
            OnCheck(new CheckEvent(this, alive));
        }

        /// <summary>
        /// Attaches the listener to the base port's events and to OnCheck.
        /// </summary>
        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);
            OnCheck += listener.OnEvent;
        }

        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);
            OnCheck -= listener.OnEvent;
        }
    }
}
