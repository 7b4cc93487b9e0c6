namespace Selvinex.SMP
{
    public class ProfibusSocket : FragmentationSocket
    {
        public ProfibusSocket(Selvinex.IO.ProfibusPort port) : base(port) { }

        protected override void InitializeSocket()
        {
            if (!Port.Active)
                Port.Open();

            devices = new System.Collections.Generic.List<ProfibusSocketDevice>();
            responses = new System.Collections.Generic.Queue<ResponseMessage>();

            // Only slaves with 8 output and 16 input bytes from the listed vendor IDs are used;
            // others on the bus are ignored.
            foreach (Selvinex.IO.ProfibusPortSlave slave in (Port as Selvinex.IO.ProfibusPort).Slaves)
                if (slave.OutputLength == 8 && slave.InputLength == 16 && System.Array.Exists(new ushort[] { 0xB11, 0xD05, 0xD93, 0xEC0 }, i => i == slave.Vendor))
                    devices.Add(new ProfibusSocketDevice(slave));

            // With no matching slave the socket cannot work, so initialization fails.
            if (devices.Count == 0)
                throw new Selvinex.Common.ErrorInfo(Selvinex.Common.Localizer.GetString(SMP.ProfibusSocketErrorCode.NoSlaves));
        }

        protected override void ResetSocket()
        {
            // Pending fieldbus data, partial fragments and queued responses are all discarded so
            // nothing from before the reset is delivered.
            Port.Flush();
            foreach (ProfibusSocketDevice device in devices)
                device.Fragments.Clear();
            responses.Clear();
        }

        protected override void SendRequest(RequestMessage request)
        {
            //select destination device
            ProfibusSocketDevice destination = devices.Find(i => i.Slave.Address == request.Address);
            if (destination == null)
                throw new Selvinex.Common.ErrorInfo(Selvinex.Common.Localizer.GetString(SMP.ProfibusSocketErrorCode.UnknownSlave, request.Address));

            //prepare data
            byte[] data = new byte[destination.Slave.OutputLength];

            // Two bytes go to length and command, so data up to output length minus two fits in
            // one frame; longer data is split into 0x84, 0x85 and 0x86 fragments.
            if (request.Data.Length <= data.Length - 2)
            {
                // The length byte counts the command byte as well, so it is data length plus one.
                data[0] = (byte)(request.Data.Length + 1);
                data[1] = (byte)request.Command;
                System.Buffer.BlockCopy(request.Data, 0, data, 2, request.Data.Length);

                //append acknowledge to short packets
                if (request.Data.Length < data.Length - 2 && destination.Output != null)
                    data[data.Length - 1] = ++destination.Output[data.Length - 1];

                //transmit data object
                (Port as Selvinex.IO.ProfibusPort).Send(destination.Slave, data);
                // The sent frame is kept so the next acknowledge byte can be derived from it.
                destination.Output = data;
            }
            else
            {
                //prepare home location
                int offset = 0;

                //send fragment data
                do
                {
                    //prepare next fragment
                    if (offset == 0)
                    {
                        // The first fragment states the whole length plus one for the command, and
                        // gives up one payload byte to the 0x84 marker.
                        data[0] = (byte)(request.Data.Length + 1);
                        data[1] = 0x84;
                        data[2] = (byte)request.Command;
                        System.Buffer.BlockCopy(request.Data, offset, data, 3, data.Length - 3);
                        offset += data.Length - 3;
                    }
                    else if (request.Data.Length - offset > data.Length - 2)
                    {
                        // Later fragments give the count of bytes still to send, which the
                        // receiver uses to check that none was lost.
                        data[0] = (byte)(request.Data.Length - offset);
                        data[1] = 0x85;
                        System.Buffer.BlockCopy(request.Data, offset, data, 2, data.Length - 2);
                        offset += data.Length - 2;
                    }
                    else
                    {
                        data[0] = (byte)(request.Data.Length - offset);
                        data[1] = 0x86;
                        System.Buffer.BlockCopy(request.Data, offset, data, 2, request.Data.Length - offset);
                        offset = request.Data.Length;
                    }

                    //transmit fragment
                    (Port as Selvinex.IO.ProfibusPort).Send(destination.Slave, data);
                    destination.Output = data;

                    //wait for response
                    if (data[1] != 0x86)
                    {
                        //prepare timeout
                        System.DateTime abort = System.DateTime.Now.AddMilliseconds(500);
                        System.Collections.Generic.List<ResponseMessage> deferred = new System.Collections.Generic.List<ResponseMessage>();

                        //process events
                        ResponseMessage response;
                        do
                        {
                            //process abort
                            if (abort <= System.DateTime.Now)
                            {
                                foreach (ResponseMessage held in deferred)
                                    responses.Enqueue(held);
                                throw new Selvinex.Common.ErrorInfo(Selvinex.Common.Localizer.GetString(SMP.ProfibusSocketErrorCode.NoAcknowledge));
                            }

                            //process nap
                            System.Threading.Thread.Sleep(1);

                            //query events
                            ReceiveResponse(out response);

                            //filter forein events
                            if (response != null && (response.Address != destination.Slave.Address || response.Command != SmpCmdCode.FRAG_ACK))
                            {
                                // Replies other than the acknowledge that arrive meanwhile are held
                                // and queued afterwards so ReceiveResponse hands them out later
                                // instead of losing them.
                                deferred.Add(response);
                                response = null;
                            }
                        }
                        while (response == null || response.Data.Length != 1 || response.Command != SmpCmdCode.FRAG_ACK || response.Data[0] != data[0]);
                        foreach (ResponseMessage held in deferred)
                            responses.Enqueue(held);
                    }
                }
                while (offset < request.Data.Length);
            }
        }

        protected override void ReceiveResponse(out ResponseMessage response)
        {
            // Responses held back while waiting for an acknowledge are returned before any device
            // is polled again.
            response = responses.Count > 0 ? responses.Dequeue() : null;

            // At most one pass over all devices, stopping at the first response; the shared
            // rotating index spreads polling so one busy device cannot starve the rest.
            for (int i = 0; i < devices.Count && response == null; ++i)
            {
                //selecet device
                ProfibusSocketDevice device = devices[access++ % devices.Count];

                //parse byte from fieldbus
                byte[] data = null;
                // The index keeps turning across calls, so each call starts at the device after
                // the last one polled.
                if ((Port as Selvinex.IO.ProfibusPort).Receive(device.Slave, out data))
                {
                    if (ValidFragment(data, device.Slave.InputLength))
                    {
                        //first fragment received
                        if (data[1] == 0x84)
                        {
                            //clear fragmentation buffer
                            FlushFragmentation(device);

                            //store first fragment
                            device.Fragments.Add((byte[])data.Clone());

                            //prepare expiration timeout
                            device.Expiration = System.DateTime.Now.AddSeconds(1);

                            //send acknowledge
                            SendRequest(new RequestMessage(device.Slave.Address, SMP.SmpCmdCode.FRAG_ACK, new byte[] { data[0] }));
                        }
                        else if (data[1] == 0x85)
                        {
                            // A continuation fits only if the previous fragment's remaining count
                            // minus this one equals the payload that fragment carried, e.g. 20
                            // left, 6 carried in an 8-byte frame, so this one must say 14; any gap
                            // or repeat drops the whole buffer.
                            if (device.Fragments.Count > 0 && device.Fragments[device.Fragments.Count - 1][0] - data[0] == device.Fragments[device.Fragments.Count - 1].Length - 2)
                            {
                                //append fragment
                                device.Fragments.Add((byte[])data.Clone());

                                //prepare expiration timeout
                                device.Expiration = System.DateTime.Now.AddSeconds(1);

                                //send acknowledge
                                SendRequest(new RequestMessage(device.Slave.Address, SMP.SmpCmdCode.FRAG_ACK, new byte[] { data[0] }));
                            }
                            else
                            {
                                //append fragment
                                device.Fragments.Add((byte[])data.Clone());

                                //drop buffer
                                FlushFragmentation(device);
                            }
                        }
                        else if (data[1] == 0x86)
                        {
                            // Same continuity rule as for 0x85; only an unbroken chain of
                            // fragments is reassembled into one response.
                            if (device.Fragments.Count > 0 && device.Fragments[device.Fragments.Count - 1][0] - data[0] == device.Fragments[device.Fragments.Count - 1].Length - 2)
                            {
                                //alloc buffer
                                byte[] defragmentation = new byte[device.Fragments[0][0] - 1];
                                // The first fragment carries length, 0x84 marker and command
                                // before its payload, hence three header bytes; later fragments
                                // carry only two.
                                int offset = device.Fragments[0].Length - 3;
                                System.Buffer.BlockCopy(device.Fragments[0], 3, defragmentation, 0, offset);
                                for (int h = 1; h < device.Fragments.Count; ++h)
                                {
                                    System.Buffer.BlockCopy(device.Fragments[h], 2, defragmentation, offset, device.Fragments[h].Length - 2);
                                    offset += device.Fragments[h].Length - 2;
                                }
                                // In the last fragment byte 0 is the exact number of bytes still
                                // left, so it is copied as is rather than the whole frame.
                                System.Buffer.BlockCopy(data, 2, defragmentation, offset, data[0]);

                                //defragment
                                response = ResponseMessage.Interpret(device.Slave.Address, (SMP.SmpCmdCode)device.Fragments[0][2], defragmentation);

                                //clear fragmentation buffer
                                device.Fragments.Clear();
                            }
                            else
                            {
                                //append fragment
                                device.Fragments.Add((byte[])data.Clone());

                                //drop buffer
                                FlushFragmentation(device);
                            }
                        }
                        else
                        {
                            //drop fragmentation of last query
                            FlushFragmentation(device);

                            //process request response
                            if (device.Counter != data[data.Length - 1] || device.Input == null || !Selvinex.Common.Bytes.Identical(device.Input, data, data[0] + 1))
                                response = ResponseMessage.Interpret(device.Slave.Address, (SMP.SmpCmdCode)data[1], data, 2, data[0] - 1);

                            //process counter
                            if (device.Counter != data[data.Length - 1])
                                OnCounterChange(new ProfibusSocket.CounterChangeEvent(this, device.Slave, device.Counter = data[data.Length - 1]));

                            //process state
                            if (device.State != data[data.Length - 2])
                                OnStateChange(new ProfibusSocket.StateChangeEvent(this, device.Slave, device.State = data[data.Length - 2]));

                            //filter position
                            if (data.Length - data[0] > 6 && device.Position != System.BitConverter.ToInt32(data, data.Length - 6))
                                OnPositionChange(new ProfibusSocket.PositionChangeEvent(this, device.Slave, device.Position = System.BitConverter.ToInt32(data, data.Length - 6)));
                        }
                    }
                    else if (System.Array.Exists(data, value => value != 0))
                        //process trash event
                        OnDataTrash(new ProfibusSocket.DataTrashEvent(this, device.Slave, data));

                    // Kept even for invalid frames so the next frame is compared against what was
                    // really last seen.
                    device.Input = (byte[])data.Clone();
                }
                else if (device.Expiration < System.DateTime.Now)
                {
                    //drop fragmentation with expired tiemout
                    FlushFragmentation(device);
                    // MaxValue disarms the timer until a new first fragment arrives.
                    device.Expiration = System.DateTime.MaxValue;
                }
            }
        }

        #region Events

        public event System.Action<CounterChangeEvent> OnCounterChange = new System.Action<CounterChangeEvent>(a => { });
        public event System.Action<StateChangeEvent> OnStateChange = new System.Action<StateChangeEvent>(a => { });
        public event System.Action<PositionChangeEvent> OnPositionChange = new System.Action<PositionChangeEvent>(a => { });
        public event System.Action<DataTrashEvent> OnDataTrash = new System.Action<DataTrashEvent>(a => { });

        #endregion

        protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
        {
            //issue command
            Send(request);

            //select destination device
            ProfibusSocketDevice destination = devices.Find(i => i.Slave.Address == request.Address);

            //shadow counter
            byte counter = destination.Counter;

            //prepare timeout
            System.DateTime timeout = System.DateTime.Now.AddMilliseconds(System.Math.Max(request.Processing, 1000));

            //wait for response
            while (timeout > System.DateTime.Now)
            {
                //query response
                if (Receive(out response))
                    //filter response
                    if (request.CanTrigger(response) || destination.Counter != counter)
                        return;

                //nap some time
                System.Threading.Thread.Sleep(0);
            }

            //clear response
            response = null;
        }

        protected override byte[] SearchMembers(SmpCmdCode command)
        {
            //bind result
            System.Collections.Generic.List<byte> members = new System.Collections.Generic.List<byte>();

            //clear pending responses
            responses.Clear();

            //request each device
            foreach (ProfibusSocketDevice device in devices)
            {
                //clear fragment buffer
                device.Fragments.Clear();

                //recognize and ignore problematic devices
                try
                {
                    //prepare command
                    byte[] data = new byte[device.Slave.OutputLength];
                    // A query command with no data, so the length byte counts only the command.
                    data[0] = 1;
                    data[1] = (byte)command;

                    //append acknowledge while connecting as a team
                    if (device.Output != null)
                        data[data.Length - 1] = ++device.Output[data.Length - 1];

                    //send message
                    (Port as Selvinex.IO.ProfibusPort).Send(device.Slave, data);
                    device.Output = data;

                    //wait for response
                    System.Threading.Thread.Sleep(50);

                    //select receiving device
                    byte[] input = null;
                    // A device counts as a member only if it answered with a well-formed frame.
                    if ((Port as Selvinex.IO.ProfibusPort).Receive(device.Slave, out input) && ValidFragment(input, device.Slave.InputLength))
                        members.Add(device.Slave.Address);
                }
                catch
                {
                    //do not abort discovery (maybe a device has a bad configuration, set wrong access range and so on, we don't want to care about this troubleshooting here)
                }
            }

            return members.ToArray();
        }

        /// <summary>
        /// Each dropped fragment is reported to listeners before removal, so partial messages are
        /// never lost silently.
        /// </summary>
        private void FlushFragmentation(ProfibusSocketDevice device)
        {
            while (device.Fragments.Count > 0)
            {
                //trigger event
                OnFragmentationTrash(new ProfibusSocket.FragmentationTrashEvent(this, device.Slave, device.Fragments[0]));

                //drop first fragment object
                device.Fragments.RemoveAt(0);
            }
        }

        public event System.Action<FragmentationTrashEvent> OnFragmentationTrash = new System.Action<FragmentationTrashEvent>(a => { });

        /// <summary>
        /// Listeners receive both the base socket events and all events raised here; Unsubscribe
        /// must remove the same set.
        /// </summary>
        public override void Subscribe(Selvinex.Common.IListener listener)
        {
            base.Subscribe(listener);

            OnCounterChange += listener.OnEvent;
            OnStateChange += listener.OnEvent;
            OnPositionChange += listener.OnEvent;
            OnDataTrash += listener.OnEvent;
            OnFragmentationTrash += listener.OnEvent;
        }

        public override void Unsubscribe(Selvinex.Common.IListener listener)
        {
            base.Unsubscribe(listener);

            OnCounterChange -= listener.OnEvent;
            OnStateChange -= listener.OnEvent;
            OnPositionChange -= listener.OnEvent;
            OnDataTrash -= listener.OnEvent;
            OnFragmentationTrash -= listener.OnEvent;
        }

        #region Events
        public class CounterChangeEvent : Selvinex.Common.TimeEvent
        {
            public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
            public byte Counter { get; private set; }

            internal CounterChangeEvent(ProfibusSocket socket, Selvinex.IO.ProfibusPortSlave slave, byte counter) : base(socket)
            {
                Slave = slave;
                Counter = counter;
            }

            public override string ToString()
            {
                return Selvinex.Common.Strings.WordSequence(base.ToString(), Slave.Address, Counter.ToString("X2"));
            }
        }

        public class StateChangeEvent : Selvinex.Common.TimeEvent
        {
            public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
            public byte State { get; private set; }

            internal StateChangeEvent(ProfibusSocket socket, Selvinex.IO.ProfibusPortSlave slave, byte state) : base(socket)
            {
                Slave = slave;
                State = state;
            }

            public override string ToString()
            {
                return Selvinex.Common.Strings.WordSequence(base.ToString(), Slave.Address, State.ToString("X2"));
            }
        }

        public class PositionChangeEvent : Selvinex.Common.TimeEvent
        {
            public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
            /// <summary>
            /// Stored as the four bytes of the position so ToString can print them as hex.
            /// </summary>
            public byte[] Position { get; private set; }

            internal PositionChangeEvent(ProfibusSocket socket, Selvinex.IO.ProfibusPortSlave slave, int position) : base(socket)
            {
                Slave = slave;
                Position = System.BitConverter.GetBytes(position);
            }

            public override string ToString()
            {
                return Selvinex.Common.Strings.WordSequence(base.ToString(), Slave.Address, System.BitConverter.ToString(Position));
            }
        }

        public class DataTrashEvent : Selvinex.Common.TimeEvent
        {
            public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
            public byte[] Data { get; private set; }

            internal DataTrashEvent(ProfibusSocket socket, Selvinex.IO.ProfibusPortSlave slave, byte[] data) : base(socket)
            {
                Slave = slave;
                Data = data;
            }

            public override string ToString()
            {
                return Selvinex.Common.Strings.WordSequence(base.ToString(), Slave.Address, System.BitConverter.ToString(Data));
            }
        }

        public class FragmentationTrashEvent : Selvinex.Common.TimeEvent
        {
            public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
            public byte[] Data { get; private set; }

            internal FragmentationTrashEvent(ProfibusSocket socket, Selvinex.IO.ProfibusPortSlave slave, byte[] data) : base(socket)
            {
                Slave = slave;
                Data = data;
            }

            public override string ToString()
            {
                return Selvinex.Common.Strings.WordSequence(base.ToString(), Slave.Address, System.BitConverter.ToString(Data));
            }
        }
        #endregion

        private System.Collections.Generic.List<ProfibusSocketDevice> devices;
        private System.Collections.Generic.Queue<ResponseMessage> responses;

        /// <summary>
        /// Grows without bound and wraps at 65536; the modulo keeps the index in range.
        /// </summary>
        private ushort access;
    }

    /// <summary>
    /// Per-slave state: last frames sent and received, pending fragments with their expiry, and the
    /// last counter, state and position reported.
    /// </summary>
    internal class ProfibusSocketDevice
    {
        public Selvinex.IO.ProfibusPortSlave Slave { get; private set; }
        public System.Collections.Generic.List<byte[]> Fragments { get; private set; }
        public System.DateTime Expiration { get; set; }

        public byte[] Output { get; set; }
        public byte[] Input { get; set; }
        public byte Counter { get; set; }
        public byte State { get; set; }
        public int Position { get; set; }

        public ProfibusSocketDevice(Selvinex.IO.ProfibusPortSlave slave)
        {
            Slave = slave;
            Fragments = new System.Collections.Generic.List<byte[]>();
            Expiration = System.DateTime.MaxValue;
        }
    }
}
