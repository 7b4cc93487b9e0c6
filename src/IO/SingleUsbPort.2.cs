using System;
using System.Globalization;
using Selvinex.Common;

namespace Selvinex.IO
{
    /// <summary>
    /// USB port whose channel comes from a '#'-separated device path. It wraps the subclass
    /// transfers with one lock, error wrapping and send and receive events.
    /// </summary>
    public abstract class SingleUsbPort:
        CommunicationPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.USB;
        private const char PATH_SEPARATOR = '#';
        protected const String VID_PREFIX = "VID_", PID_PREFIX = "PID_";

        public String Path
        {
            get;
            private set;
        }

        private WinUsbPipeDeviceSummary summary;

        public WinUsbPipeDeviceSummary Summary
        {
            get
            {
                // The summary is set only by OpenPort. Reading it while the port is inactive
                // throws instead of returning null or an old summary.
                if (Active == false)
                    throw new InvalidOperationException();
                return summary;
            }
        }

        public class SendEvent:
            TimeEvent
        {
            public Byte[] Data
            {
                get;
                private set;
            }

            internal SendEvent(SingleUsbPort port, Byte[] data):
                base(port)
            {
                Data = data;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }

        public class ReceiveEvent:
            TimeEvent
        {
            public Byte[] Data
            {
                get;
                private set;
            }

            internal ReceiveEvent(SingleUsbPort port, Byte[] data):
                base(port)
            {
                Data = data;
            }

            public override String ToString()
            {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }

        /// <summary>
        /// Handlers start as a no-op delegate, so raising needs no null check. The no-op remains
        /// after every subscriber is removed.
        /// </summary>
        private Action<SendEvent> onSend = new Action<SendEvent>(a => { });

        private Action<ReceiveEvent> onReceive = new Action<ReceiveEvent>(a => { });

        /// <summary>
        /// The channel is the third '#' segment, e.g. "x#vid_12ab&amp;pid_0034#ABC#{guid}" gives
        /// "ABC". A path with fewer segments throws before the base constructor runs.
        /// </summary>
        protected SingleUsbPort(CommunicationPortInterfaceVendor vendor, String path):
            base(CommunicationPortInterfaceType.USB, vendor, path.Split(PATH_SEPARATOR)[2])
        {
            Path = path;
        }

        public static Boolean TryParse(String s, out SingleUsbPort result)
        {
            // Only SelvinexUsb paths are recognised; any other string leaves result null and returns
            // false.
            result = null;
            {
                SelvinexUsb usb;
                if (SelvinexUsb.TryParse(s, out usb))
                    result = usb;
            }
            return result != null;
        }

        protected abstract WinUsbPipeDeviceSummary OpenUsb();

        protected override void OpenPort()
        {
            summary = OpenUsb();
        }

        protected abstract void SendData(Byte[] data);

        public void Send(Byte[] data)
        {
            try
            {
                // Sends and receives on one port are serialized through the logger lock.
                lock (logger)
                    SendData(data);
            }
            catch (Exception e)
            {
                // Any transport failure is rethrown with the original as the inner exception. The
                // event is raised after the try, so a throwing handler is not reported as a send
                // failure.
                throw new CommunicationPortError(SingleUsbPortErrorCode.SendFailed, this, e);
            }
            onSend(new SendEvent(this, data));
        }

        public event Action<SendEvent> OnSend
        {
            add
            {
                Action<SendEvent> initial, computed;
                // Lock-free add: retry until no other thread replaced the delegate between the
                // read and the swap.
                do
                {
                    initial = onSend;
                    computed = (Action<SendEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onSend, computed, initial));
            }
            remove
            {
                Action<SendEvent> initial, computed;
                do
                {
                    initial = onSend;
                    computed = (Action<SendEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onSend, computed, initial));
            }
        }

        protected abstract void ReceiveData(Int32 limit, out Byte[] data);

        public Boolean Receive(Int32 limit, out Byte[] data)
        {
            try
            {
                lock (logger)
                    ReceiveData(limit, out data);
            }
            catch (Exception e)
            {
                throw new CommunicationPortError(SingleUsbPortErrorCode.ReceiveFailed, this, e);
            }
            // A null result means nothing arrived: no event and false. An empty array counts as
            // received.
            if (data != null)
                onReceive(new ReceiveEvent(this, data));
            return data != null;
        }

        public event Action<ReceiveEvent> OnReceive
        {
            add
            {
                Action<ReceiveEvent> initial, computed;
                do
                {
                    initial = onReceive;
                    computed = (Action<ReceiveEvent>) Delegate.Combine(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onReceive, computed, initial));
            }
            remove
            {
                Action<ReceiveEvent> initial, computed;
                do
                {
                    initial = onReceive;
                    computed = (Action<ReceiveEvent>) Delegate.Remove(initial, value);
                } while (initial != System.Threading.Interlocked.CompareExchange(ref onReceive, computed, initial));
            }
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
        /// Segment 1 holds VID_ and PID_ (any case), each followed by four hex digits. Segment 2 is
        /// the unique id and segment 3 a GUID, e.g. "vid_12ab&amp;pid_0034" gives vid 0x12AB, pid
        /// 0x0034.
        /// </summary>
        public static Boolean SplitPath(String path, out UInt16 vid, out UInt16 pid, out String unique, out Guid guid)
        {
            try
            {
                String[] splits = path.Split(PATH_SEPARATOR);
                vid = UInt16.Parse(splits[1].Substring(splits[1].IndexOf(VID_PREFIX, StringComparison.InvariantCultureIgnoreCase) + VID_PREFIX.Length, 4), NumberStyles.HexNumber);
                pid = UInt16.Parse(splits[1].Substring(splits[1].IndexOf(PID_PREFIX, StringComparison.InvariantCultureIgnoreCase) + PID_PREFIX.Length, 4), NumberStyles.HexNumber);
                unique = splits[2];
                guid = Guid.Parse(splits[3]);
                return true;
            }
            catch
            {
                vid = 0;
                pid = 0;
                unique = String.Empty;
                guid = new Guid();
                return false;
            }
        }
    }
}
