/*
 * Base for ports that talk to a single USB device, identified by a device path whose third
 * '#'-separated field becomes the channel. Opening asks the concrete class for a
 * WinUsbPipeDeviceSummary and keeps it, but exposes it only while the port is active. Send and
 * Receive run the abstract hooks under a lock on logger, wrap failures in CommunicationPortError
 * and raise events for listeners. SplitPath extracts the vendor id, product id, unique part and
 * GUID from such a path.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Globalization;

namespace Selvinex.IO
{
    public abstract class SingleUsbPort : CommunicationPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.USB;


        private const char PATH_SEPARATOR = '#';
        /// <summary>
        /// SplitPath looks for these prefixes case-insensitively and reads exactly four hex digits
        /// after each.
        /// </summary>
        protected const string VID_PREFIX = "VID_";
        protected const string PID_PREFIX = "PID_";


        public string Path { get; private set; }

        /// <summary>
        /// Throws InvalidOperationException while the port is inactive, so a summary from an
        /// earlier open cannot be read after closing.
        /// </summary>
        public WinUsbPipeDeviceSummary Summary
        {
            get
            {
                if (Active)
                    return summary;
                else
                    throw new InvalidOperationException();
            }
        }


        private WinUsbPipeDeviceSummary summary;


        public class SendEvent : TimeEvent
        {
            public byte[] Data { get; private set; }

            internal SendEvent(SingleUsbPort port, byte[] data)
                : base(port)
            {
                Data = data;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    BitConverter.ToString(Data));
            }
        }
        public class ReceiveEvent : TimeEvent
        {
            public byte[] Data { get; private set; }

            internal ReceiveEvent(SingleUsbPort port, byte[] data)
                : base(port)
            {
                Data = data;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(),
                    BitConverter.ToString(Data));
            }
        }


        /// <summary>
        /// Empty handlers let these events be raised without a null check.
        /// </summary>
        public event Action<SendEvent> OnSend = delegate { };
        public event Action<ReceiveEvent> OnReceive = delegate { };


        private static readonly LocalizerText TEXT_SEND_FAILED =
            ("Failed to send with the USB port {0}!",
             "Fehler beim Senden mit der USB-Schnittstelle {0}!");
        private static readonly LocalizerText TEXT_RECEIVE_FAILED =
            ("Failed to receive with the USB port {0}!",
             "Fehler beim Empfangen mit der USB-Schnittstelle {0}!");


        protected abstract WinUsbPipeDeviceSummary OpenUsb();
        protected abstract void SendData(byte[] data);
        protected abstract void ReceiveData(int limit, out byte[] data);


        /// <summary>
        /// The path needs at least three '#'-separated fields, or the indexing throws before the
        /// port exists. For "usb#VID_1234&amp;PID_5678#SN01#..." the channel is "SN01".
        /// </summary>
        protected SingleUsbPort(CommunicationPortInterfaceVendor vendor, string path)
            : base(
                  CommunicationPortInterfaceType.USB,
                  vendor,
                  path.Split(PATH_SEPARATOR)[2])
        {
            Path = path;
        }

        /// <summary>
        /// Only SelvinexUsb is tried, so text for any other USB device returns false.
        /// </summary>
        public static bool TryParse(string s, out SingleUsbPort result)
        {
            result = null;
            SelvinexUsb selvinexUsb;
            if (SelvinexUsb.TryParse(s, out selvinexUsb))
                result = selvinexUsb;
            return result != null;
        }


        protected sealed override void OpenPort()
        {
            summary = OpenUsb();
        }

        /// <summary>
        /// The event follows only a SendData that did not throw, and the lock is released before
        /// listeners run.
        /// </summary>
        public void Send(byte[] data)
        {
            try
            {
                lock (logger)
                    SendData(data);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_SEND_FAILED, this, error);
            }
            OnSend(new SendEvent(this, data));
        }

        /// <summary>
        /// Returns true only when ReceiveData produced a buffer; a null buffer means nothing was
        /// read, and no event is raised.
        /// </summary>
        public bool Receive(int limit, out byte[] data)
        {
            try
            {
                lock (logger)
                    ReceiveData(limit, out data);
            }
            catch (Exception error)
            {
                throw new CommunicationPortError(TEXT_RECEIVE_FAILED, this, error);
            }
            if (data != null)
                OnReceive(new ReceiveEvent(this, data));
            return data != null;
        }

        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);
            OnSend += listener.OnEvent;
            OnReceive += listener.OnEvent;
        }

        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);
            OnSend -= listener.OnEvent;
            OnReceive -= listener.OnEvent;
        }


        /// <summary>
        /// Expects field 1 to hold "VID_" and "PID_", each followed by four hex digits, field 2 the
        /// unique part, and field 3 a GUID string. For "usb#VID_1234&amp;PID_5678#SN01#" plus a
        /// GUID, it returns vid 0x1234, pid 0x5678 and unique "SN01". Any exception while splitting
        /// or parsing gives false, zero ids, an empty unique part and an empty GUID.
        /// </summary>
        public static bool SplitPath(string path, out ushort vid, out ushort pid, out string unique, out Guid guid)
        {
            try
            {
                string[] parts = path.Split(PATH_SEPARATOR);
                vid = ushort.Parse(parts[1].Substring(parts[1].IndexOf(VID_PREFIX, StringComparison.InvariantCultureIgnoreCase) + VID_PREFIX.Length, 4), NumberStyles.HexNumber);
                pid = ushort.Parse(parts[1].Substring(parts[1].IndexOf(PID_PREFIX, StringComparison.InvariantCultureIgnoreCase) + PID_PREFIX.Length, 4), NumberStyles.HexNumber);
                unique = parts[2];
                guid = Guid.Parse(parts[3]);
                return true;
            }
            catch
            {
                vid = 0x0000;
                pid = 0x0000;
                unique = string.Empty;
                guid = default(Guid);
                return false;
            }
        }
    }
}
