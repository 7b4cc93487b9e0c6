namespace Selvinex.IO {
    using Selvinex.Common;
    using Selvinex.Wrapping;
    using System;

    /// <summary>
    /// An advantechsocket object represents a physical data acquisition device, opened through the Biodaq driver,
    /// on which digital and analog data may be written and read.
    /// AdvantechSockets are used to implement Inputs and Outputs; they never initiate action on their own.
    /// </summary>
    public class AdvantechSocket {

        #region Resources

        /// <summary>
        /// This advantechsocket's local logger.
        /// </summary>
        internal DebugLogger logger;

        /// <summary>
        /// The underlying device of this socket.
        /// </summary>
        private IntPtr device;

        /// <summary>
        /// DIO folder, if any.
        /// </summary>
        private IntPtr dio;

        /// <summary>
        /// AI folder, if any.
        /// </summary>
        private IntPtr ai;

        /// <summary>
        /// AO folder, if any.
        /// </summary>
        private IntPtr ao;

        #endregion

        #region Properties

        /// <summary>
        /// The device index of this socket. SHOULD NOT CHANGE OVER THE LIFETIME OF THE OBJECT.
        /// </summary>
        public byte Index { get; private set; }

        #region Threadsafe
        /// <summary>
        /// Whether this advantechsocket is currently active or not. Call Initialize() to activate this advantechsocket.
        /// </summary>
        public bool Active { get; private set; }
        #endregion

        #endregion

        /// <summary>
        /// Create a new advantechsocket object. This advantechsocket will communicate via the device of the specified index.
        /// </summary>
        /// <param name="index">The device to communicate with.</param>
        public AdvantechSocket(byte index) {
            logger = new DebugLogger(this);
            Index = index;
        }

        #region Events

        #region OnInitialize
        /// <summary>
        /// The field starts as an empty lambda, so invoking it never needs a null check. Because
        /// that lambda is private, Delegate.Remove can never strip it, and the delegate never
        /// becomes null.
        /// </summary>
        private Action<InitializeEvent> onInitialize = (a) => { };
        public class InitializeEvent : TimeEvent { internal InitializeEvent(AdvantechSocket socket) : base(socket) { } }
        /// <summary>
        /// Event raised after this socket is successfully initialized.
        /// </summary>
        public event Action<InitializeEvent> OnInitialize {
            add {
                Action<InitializeEvent> snapshot, update;
                // This is a lock-free add. If another thread changes the delegate between the read
                // and the CompareExchange, the loop retries against the new value, so concurrent
                // subscriptions are not lost.
                do {
                    snapshot = onInitialize;
                    update = (Action<InitializeEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onInitialize, update, snapshot) != snapshot);
            }
            remove {
                Action<InitializeEvent> snapshot, update;
                // This is a lock-free remove that follows the same retry rule as add. Removing a
                // handler that was never added leaves the delegate unchanged.
                do {
                    snapshot = onInitialize;
                    update = (Action<InitializeEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onInitialize, update, snapshot) != snapshot);
            }
        }

        #endregion

        #region OnDeinitialize
        private Action<DeinitializeEvent> onDeinitialize = (a) => { };
        public class DeinitializeEvent : TimeEvent { internal DeinitializeEvent(AdvantechSocket socket) : base(socket) { } }
        /// <summary>
        /// Event raised after this socket is successfully deinitialized.
        /// </summary>
        public event Action<DeinitializeEvent> OnDeinitialize {
            add {
                Action<DeinitializeEvent> snapshot, update;
                do {
                    snapshot = onDeinitialize;
                    update = (Action<DeinitializeEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onDeinitialize, update, snapshot) != snapshot);
            }
            remove {
                Action<DeinitializeEvent> snapshot, update;
                do {
                    snapshot = onDeinitialize;
                    update = (Action<DeinitializeEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onDeinitialize, update, snapshot) != snapshot);
            }
        }

        #endregion

        #region OnSetDigital
        private Action<SetDigitalEvent> onSetDigital = (a) => { };
        public class SetDigitalEvent : TimeEvent {
            public byte[] Data { get; private set; }
            /// <summary>
            /// The event keeps the caller's array itself, not a copy. Changing the array after the
            /// call also changes what listeners see in Data.
            /// </summary>
            internal SetDigitalEvent(AdvantechSocket socket, byte[] data) : base(socket) { Data = data; }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }
        /// <summary>
        /// Event raised after digital data is successfully output on this socket.
        /// </summary>
        public event Action<SetDigitalEvent> OnSetDigital {
            add {
                Action<SetDigitalEvent> snapshot, update;
                do {
                    snapshot = onSetDigital;
                    update = (Action<SetDigitalEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onSetDigital, update, snapshot) != snapshot);
            }
            remove {
                Action<SetDigitalEvent> snapshot, update;
                do {
                    snapshot = onSetDigital;
                    update = (Action<SetDigitalEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onSetDigital, update, snapshot) != snapshot);
            }
        }

        #endregion

        #region OnGetDigital
        private Action<GetDigitalEvent> onGetDigital = (a) => { };
        public class GetDigitalEvent : TimeEvent {
            public byte[] Data { get; private set; }
            internal GetDigitalEvent(AdvantechSocket socket, byte[] data) : base(socket) { Data = data; }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), BitConverter.ToString(Data));
            }
        }
        /// <summary>
        /// Event raised after digital data is successfully input on this socket.
        /// </summary>
        public event Action<GetDigitalEvent> OnGetDigital {
            add {
                Action<GetDigitalEvent> snapshot, update;
                do {
                    snapshot = onGetDigital;
                    update = (Action<GetDigitalEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onGetDigital, update, snapshot) != snapshot);
            }
            remove {
                Action<GetDigitalEvent> snapshot, update;
                do {
                    snapshot = onGetDigital;
                    update = (Action<GetDigitalEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onGetDigital, update, snapshot) != snapshot);
            }
        }

        #endregion

        #region OnSetAnalog
        private Action<SetAnalogEvent> onSetAnalog = (a) => { };
        public class SetAnalogEvent : TimeEvent {
            public uint Index { get; private set; }
            public double Value { get; private set; }
            internal SetAnalogEvent(AdvantechSocket socket, uint index, double value) : base(socket) { Index = index; Value = value; }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Index, Value);
            }
        }
        /// <summary>
        /// Event raised after analog data is successfully output on this socket.
        /// </summary>
        public event Action<SetAnalogEvent> OnSetAnalog {
            add {
                Action<SetAnalogEvent> snapshot, update;
                do {
                    snapshot = onSetAnalog;
                    update = (Action<SetAnalogEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onSetAnalog, update, snapshot) != snapshot);
            }
            remove {
                Action<SetAnalogEvent> snapshot, update;
                do {
                    snapshot = onSetAnalog;
                    update = (Action<SetAnalogEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onSetAnalog, update, snapshot) != snapshot);
            }
        }

        #endregion

        #region OnGetAnalog
        private Action<GetAnalogEvent> onGetAnalog = (a) => { };
        public class GetAnalogEvent : TimeEvent {
            public uint Index { get; private set; }
            public double Value { get; private set; }
            internal GetAnalogEvent(AdvantechSocket socket, uint index, double value) : base(socket) { Index = index; Value = value; }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Index, Value);
            }
        }
        /// <summary>
        /// Event raised after analog data is successfully input on this socket.
        /// </summary>
        public event Action<GetAnalogEvent> OnGetAnalog {
            add {
                Action<GetAnalogEvent> snapshot, update;
                do {
                    snapshot = onGetAnalog;
                    update = (Action<GetAnalogEvent>) Delegate.Combine(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onGetAnalog, update, snapshot) != snapshot);
            }
            remove {
                Action<GetAnalogEvent> snapshot, update;
                do {
                    snapshot = onGetAnalog;
                    update = (Action<GetAnalogEvent>) Delegate.Remove(snapshot, value);
                } while(System.Threading.Interlocked.CompareExchange(ref onGetAnalog, update, snapshot) != snapshot);
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Open and connect to the physical device of this socket's index. On failure, throw an AdvantechSocketError with the<br/>
        /// code AdvantechSocketErrorCode.InitializeFailed. On success, raise OnInitialize.<br/>
        /// 
        /// The device is opened (and, if requested, reset), then its DIO module is obtained. Its AI and AO modules are obtained<br/>
        /// where the device supports them, and all of their channels are configured.
        /// </summary>
        /// <param name="reset">Whether to reset the device after opening it.</param>
        public void Initialize(bool reset) {
            bool opened = false;
            try {
                if(reset) {
                    // With reset requested, the device is opened in the reset-capable access mode
                    // first, because AdxDeviceReset needs the handle returned here.
                    Biodaq.Assert(Biodaq.AdxDeviceOpen(Index, BiodaqAccessMode.WriteWithReset, out device));
                    opened = true;
                    Biodaq.Assert(Biodaq.AdxDeviceReset(device, 1u));
                } else {
                    Biodaq.Assert(Biodaq.AdxDeviceOpen(Index, BiodaqAccessMode.Write, out device));
                    opened = true;
                }
                // The DIO module is mandatory. If the card lacks it, Assert throws and the whole
                // initialization fails, unlike the optional AI and AO modules.
                Biodaq.Assert(Biodaq.AdxDeviceGetModuleHandle(device, BiodaqModuleType.Dio, 0, out dio));
                BiodaqReturnCode rc;
                // ErrorFunctionNotSupported means the card has no analog input module, which is
                // not an error. The handle is zeroed so that GetAnalog can recognise the missing
                // module and fail with NotSupportedException. Any other return code still goes
                // through Assert and aborts initialization.
                if((rc = Biodaq.AdxDeviceGetModuleHandle(device, BiodaqModuleType.Ai, 0, out ai)) == BiodaqReturnCode.ErrorFunctionNotSupported) {
                    ai = IntPtr.Zero;
                } else {
                    Biodaq.Assert(rc);
                    int channelCount;
                    Biodaq.Assert(Biodaq.GetProperty(ai, BiodaqDeviceProperty.FeatureChannelNumberMax, out channelCount));
                    // FeatureChannelNumberMax is treated as the highest channel index, not a
                    // count, so the array holds one entry per channel including index zero. For
                    // example, a reported maximum of 15 gives 16 entries.
                    int[] array = new int[channelCount + 1];
                    // Every channel gets the same type code of 1. The whole array is then written
                    // in a single SetProperty call.
                    for(int i = 0; i < array.Length; i++) {
                        array[i] = 1;
                    }
                    Biodaq.Assert(Biodaq.SetProperty(ai, BiodaqDeviceProperty.VrgTypeOfChannels, array.Length, array));
                }
                // This mirrors the analog input case. A card without analog output leaves ao as
                // IntPtr.Zero, and SetAnalog then refuses every write.
                if((rc = Biodaq.AdxDeviceGetModuleHandle(device, BiodaqModuleType.Ao, 0, out ao)) == BiodaqReturnCode.ErrorFunctionNotSupported) {
                    ao = IntPtr.Zero;
                } else {
                    Biodaq.Assert(rc);
                    int channelCount;
                    Biodaq.Assert(Biodaq.GetProperty(ao, BiodaqDeviceProperty.FeatureChannelNumberMax, out channelCount));
                    int[] array = new int[channelCount + 1];
                    for(int i = 0; i < array.Length; i++) {
                        array[i] = 1;
                    }
                    Biodaq.Assert(Biodaq.SetProperty(ao, BiodaqDeviceProperty.VrgTypeOfChannels, array.Length, array));
                }
            } catch(Exception exc) {
                // Every driver failure, including a partial one after the device was already
                // opened, is reported through the single InitializeFailed code. The original
                // exception is kept as the inner error. A device opened here is closed again.
                if(opened) {
                    Biodaq.AdxDeviceClose(device);
                }
                throw new AdvantechSocketError(AdvantechSocketErrorCode.InitializeFailed, this, exc);
            }
            // Active is set and listeners are notified only after every step above has succeeded.
            // A failed Initialize leaves Active at its previous value and raises no event.
            Active = true;
            onInitialize(new InitializeEvent(this));
        }

        /// <summary>
        /// Close the physical device of this socket. On failure, throw an AdvantechSocketError with the code<br/>
        /// AdvantechSocketErrorCode.DeinitializeFailed. On success, raise OnDeinitialize.
        /// </summary>
        public void Deinitialize() {
            try {
                // The device handle is closed but the module handles are not cleared.
                Biodaq.Assert(Biodaq.AdxDeviceClose(device));
            } catch(Exception exc) {
                throw new AdvantechSocketError(AdvantechSocketErrorCode.DeinitializeFailed, this, exc);
            }
            // Active becomes false only after a successful close. A failed close leaves it true.
            Active = false;
            onDeinitialize(new DeinitializeEvent(this));
        }

        /// <summary>
        /// Write digital data to the ports of this advantechsocket, starting at port 0. On failure, throw an AdvantechSocketError<br/>
        /// with the code AdvantechSocketErrorCode.SetDigitalFailed. On success, raise OnSetDigital.
        /// </summary>
        /// <param name="data">The binary data to transmit.</param>
        public void SetDigital(byte[] data) {
            try {
                // The write always starts at port 0 and covers data.Length consecutive ports. A
                // null array fails inside the try block and is reported as SetDigitalFailed.
                Biodaq.Assert(Biodaq.AdxDoWritePorts(dio, 0, (uint) data.Length, data));
            } catch(Exception exc) {
                throw new AdvantechSocketError(AdvantechSocketErrorCode.SetDigitalFailed, this, exc);
            }
            // The event is raised only after the driver accepted the write. A failed write raises
            // nothing.
            onSetDigital(new SetDigitalEvent(this, data));
        }
        /// <summary>
        /// This writes the single byte to port 0 only.
        /// </summary>
        public void SetDigital(byte data) { SetDigital(new byte[] { data }); }

        /// <summary>
        /// Read digital data from the ports of this advantechsocket, starting at port 0. On failure, throw an AdvantechSocketError<br/>
        /// with the code AdvantechSocketErrorCode.GetDigitalFailed. On success, raise OnGetDigital.
        /// </summary>
        /// <param name="length">The number of bytes to receive.</param>
        /// <returns>The digital data received, which will be `length` bytes long.</returns>
        public byte[] GetDigital(byte length) {
            // The buffer is allocated before the read. A length of zero yields an empty array,
            // whatever the driver does with a zero-port read.
            byte[] data = new byte[length];
            try {
                Biodaq.Assert(Biodaq.AdxDiReadPorts(dio, 0, length, data));
            } catch(Exception exc) {
                throw new AdvantechSocketError(AdvantechSocketErrorCode.GetDigitalFailed, this, exc);
            }
            // Listeners receive the same array that is returned to the caller.
            onGetDigital(new GetDigitalEvent(this, data));
            return data;
        }
        
        /// <summary>
        /// Write an analog value to a channel of this advantechsocket. If the device has no analog output, or the write fails,<br/>
        /// throw an AdvantechSocketError with the code AdvantechSocketErrorCode.SetAnalogFailed. On success, raise OnSetAnalog.
        /// </summary>
        /// <param name="index">The index of the port to output to.</param>
        /// <param name="value">The analog data to transmit.</param>
        public void SetAnalog(uint index, double value) {
            try {
                if(ao != IntPtr.Zero) {
                    Biodaq.Assert(Biodaq.WriteAnalogPort(ao, index, value));
                } else {
                    // This is thrown inside the try block on purpose, so a missing analog output
                    // is reported as SetAnalogFailed like any driver failure.
                    throw new NotSupportedException();
                }
            } catch(Exception exc) {
                throw new AdvantechSocketError(AdvantechSocketErrorCode.SetAnalogFailed, this, exc);
            }
            onSetAnalog(new SetAnalogEvent(this, index, value));
        }

        /// <summary>
        /// Read an analog value from a channel of this advantechsocket. If the device has no analog input, or the read fails,<br/>
        /// throw an AdvantechSocketError with the code AdvantechSocketErrorCode.GetAnalogFailed. On success, raise OnGetAnalog.
        /// </summary>
        /// <param name="index">The index of the port to read from.</param>
        /// <returns>The analog data received.</returns>
        public double GetAnalog(uint index) {
            double value;
            try {
                if(ai != IntPtr.Zero) {
                    Biodaq.Assert(Biodaq.ReadAnalogPort(ai, index, out value));
                } else {
                    // A missing analog input is wrapped as GetAnalogFailed in the same way.
                    throw new NotSupportedException();
                }
            } catch(Exception exc) {
                throw new AdvantechSocketError(AdvantechSocketErrorCode.GetAnalogFailed, this, exc);
            }
            // This runs only when the read succeeded, so value is always assigned by the driver
            // here.
            onGetAnalog(new GetAnalogEvent(this, index, value));
            return value;
        }
        #endregion

        #region Eventing

        /// <summary>
        /// Subscribe all active methods of the specified listener to all events on this object.
        /// </summary>
        public virtual void Subscribe(IListener listener) {
            // Each call adds the listener again, so subscribing twice delivers every event twice.
            // The same OnEvent method is used for all six event types.
            OnInitialize      += listener.OnEvent;
            OnDeinitialize    += listener.OnEvent;
            OnSetDigital      += listener.OnEvent;
            OnGetDigital      += listener.OnEvent;
            OnSetAnalog       += listener.OnEvent;
            OnGetAnalog       += listener.OnEvent;
        }

        /// <summary>
        /// Remove the specified listener from the event lists of all events on this object.
        /// </summary>
        public virtual void Unsubscribe(IListener listener) {
            // Each call removes one occurrence of the listener per event. A listener subscribed
            // twice needs two calls to be removed completely.
            OnInitialize      -= listener.OnEvent;
            OnDeinitialize    -= listener.OnEvent;
            OnSetDigital      -= listener.OnEvent;
            OnGetDigital      -= listener.OnEvent;
            OnSetAnalog       -= listener.OnEvent;
            OnGetAnalog       -= listener.OnEvent;
        }
        #endregion
    }

    public class AdvantechSocketError : ErrorInfo {
        public AdvantechSocket Socket { get; private set; }
        /// <summary>
        /// The message is looked up by error code and formatted with the device index, so it
        /// identifies both the failed action and the card.
        /// </summary>
        internal AdvantechSocketError(Enum code, AdvantechSocket socket, Exception inner) : base(Localizer.GetString(code, socket.Index), inner) { Socket = socket; }
    }
}
