using System;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;

namespace Selvinex.SDP {
    /// <summary>
    /// Wraps a cyclic port and keeps the members found on it. All port access is serialized by
    /// locking on the logger instance, so Initialize, Deinitialize and each Set/Get/Search call
    /// never touch the port at the same time.
    /// </summary>
    public class SdpSocket {
        internal DebugLogger logger;
        public CyclicPort Port { get; private set; }
        public SdpMember[] Members { get; private set; }
        
        public class InitializeEvent : TimeEvent {
            internal InitializeEvent(SdpSocket socket) : base(socket) { }
        }
        /// <summary>
        /// Each event delegate starts with an empty handler, so raising it never needs a null
        /// check, even after every subscriber has been removed.
        /// </summary>
        private Action<InitializeEvent> xInitialize = _ => { };
        public event Action<InitializeEvent> OnInitialize {
            add { xInitialize += value; }
            remove { xInitialize -= value; }
        }
        public class DeinitializeEvent : TimeEvent {
            internal DeinitializeEvent(SdpSocket socket) : base(socket) { }
        }
        private Action<DeinitializeEvent> xDeinitialize = _ => { };
        public event Action<DeinitializeEvent> OnDeinitialize {
            add { xDeinitialize += value; }
            remove { xDeinitialize -= value; }
        }
        public class SetCyclicEvent : TimeEvent {
            public SdpMember Member { get; private set; }
            public CyclicOutput Output { get; private set; }
            internal SetCyclicEvent(SdpSocket socket, SdpMember member, CyclicOutput output) : base(socket) {
                Member = member;
                Output = output;
            }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Member, Output);
            }
        }
        private Action<SetCyclicEvent> xSetCyclic = _ => { };
        public event Action<SetCyclicEvent> OnSetCyclic {
            add { xSetCyclic += value; }
            remove { xSetCyclic -= value; }
        }
        public class GetCyclicEvent : TimeEvent {
            public SdpMember Member { get; private set; }
            public CyclicInput Input { get; private set; }
            internal GetCyclicEvent(SdpSocket socket, SdpMember member, CyclicInput input) : base(socket) {
                Member = member;
                Input = input;
            }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Member, Input);
            }
        }
        private Action<GetCyclicEvent> xGetCyclic = _ => { };
        public event Action<GetCyclicEvent> OnGetCyclic {
            add { xGetCyclic += value; }
            remove { xGetCyclic -= value; }
        }
        public class SetAcyclicEvent : TimeEvent {
            public SdpMember Member { get; private set; }
            public SmpAdiParamCode Code { get; private set; }
            public AcyclicOutput Output { get; private set; }
            internal SetAcyclicEvent(
                SdpSocket socket, SdpMember member, SmpAdiParamCode code, AcyclicOutput output) : base(socket) {
                    Member = member;
                    Code = code;
                    Output = output;
            }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Member, Code, Output);
            }
        }
        private Action<SetAcyclicEvent> xSetAcyclic = _ => { };
        public event Action<SetAcyclicEvent> OnSetAcyclic {
            add { xSetAcyclic += value; }
            remove { xSetAcyclic -= value; }
        }
        public class GetAcyclicEvent : TimeEvent {
            public SdpMember Member { get; private set; }
            public SmpAdiParamCode Code { get; private set; }
            public AcyclicInput Input { get; private set; }
            internal GetAcyclicEvent(
                SdpSocket socket, SdpMember member, SmpAdiParamCode code, AcyclicInput input) : base(socket) {
                    Member = member;
                    Code = code;
                    Input = input;
            }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), Member, Code, Input);
            }
        }
        private Action<GetAcyclicEvent> xGetAcyclic = _ => { };
        public event Action<GetAcyclicEvent> OnGetAcyclic {
            add { xGetAcyclic += value; }
            remove { xGetAcyclic -= value; }
        }
        public class SearchEvent : TimeEvent {
            public SdpMember[] Members { get; private set; }
            internal SearchEvent(SdpSocket socket, SdpMember[] members) : base(socket) {
                Members = members;
            }
            public override string ToString() {
                return Strings.WordSequence(base.ToString(), String.Join(" ", Members));
            }
        }
        private Action<SearchEvent> xSearch = _ => { };
        public event Action<SearchEvent> OnSearch {
            add { xSearch += value; }
            remove { xSearch -= value; }
        }
        public SdpSocket(CyclicPort port) {
            logger = new DebugLogger(this);
            Port = port;
            // Starts empty so Search returns an empty array before Initialize has run.
            Members = new SdpMember[] { };
        }
        /// <summary>
        /// Opens the port if needed and rebuilds Members from the slaves it reports. Any failure is
        /// wrapped in an SdpSocketError, and the event is raised only on success, outside the lock.
        /// </summary>
        public void Initialize() {
            try {
                lock(logger) {
                    if(!Port.Active) {
                        Port.Open();
                    }
                    List<SdpMember> members = new List<SdpMember>();
                    foreach(var slave in Port.Slaves) {
                        // A slave counts as a member only with exactly 24 output bytes, 18 input
                        // bytes and one of the listed vendor ids. Every other slave is skipped.
                        if(slave.OutputLength == 24 && slave.InputLength == 18) {
		                    var vendors = new ushort[] { 0xec0, 0x2c3 };
		                    if(Array.Exists(vendors, _ => _ == slave.Vendor)) {
		                        members.Add(new SdpMember(this, slave));
		                    }
		                }
                    }
                    // Members is replaced in one assignment, so readers see either the old list or
                    // the complete new one.
                    Members = members.ToArray();
                }
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.InitializeFailed,
                    this,
                    x);
            }
            xInitialize(new InitializeEvent(this));
        }
        /// <summary>
        /// Closes the port only if it is active, so calling this twice does not fail.
        /// </summary>
        public void Deinitialize() {
            try {
                lock(logger) {
                    if(Port.Active) {
                        Port.Close();
                    }
                }
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.DeinitializeFailed,
                    this,
                    x);
            }
            xDeinitialize(new DeinitializeEvent(this));
        }
        public void SetCyclic(SdpMember member, CyclicOutput output) {
            try {
                lock(logger) {
                    Port.Send(member.Slave, output.ToBytes());
                }
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.SetCyclicFailed,
                    this,
                    x);
            }
            xSetCyclic(new SetCyclicEvent(this, member, output));
        }
        /// <summary>
        /// Returns false and leaves input null when the port has no data for this slave. The event
        /// is raised only when data arrived.
        /// </summary>
        public bool GetCyclic(SdpMember member, out CyclicInput input) {
            input = null;
            try {
                lock(logger) {
                    byte[] data;
                    if(Port.Receive(member.Slave, out data)) {
                        input = new CyclicInput(data);
                    }
                }
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.GetCyclicFailed,
                    this,
                    x);
            }
            if(input != null) {
                xGetCyclic(new GetCyclicEvent(this, member, input));
            }
            return input != null;
        }
        public void SetAcyclic(SdpMember member, SmpAdiParamCode code, AcyclicOutput output) {
            try {
                lock(logger) {
                    // The acyclic index is 0x100 plus the parameter code taken as a byte. For
                    // example, code 5 gives index 0x105.
                    Port.Write(member.Slave, (ushort) (0x100 + (byte) code), output.ToBytes());
                }
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.SetAcyclicFailed,
                    this,
                    x);
            }
            xSetAcyclic(new SetAcyclicEvent(this, member, code, output));
        }
        /// <summary>
        /// Reads up to 80 bytes. Parsing happens outside the lock but inside the try, so a short or
        /// malformed reply is also reported as GetAcyclicFailed.
        /// </summary>
        public AcyclicInput GetAcyclic(SdpMember member, SmpAdiParamCode code) {
            AcyclicInput input;
            try {
                byte[] data;
                lock(logger) {
                    data = Port.Read(member.Slave, (ushort) (0x100 + (byte) code), 80);
                }
                input = new AcyclicInput(data);
            } catch(Exception x) {
                throw new SdpSocketError(
                    SdpSocketErrorCode.GetAcyclicFailed,
                    this,
                    x);
            }
            xGetAcyclic(new GetAcyclicEvent(this, member, code, input));
            return input;
        }
        /// <summary>
        /// A member counts as present when a 16 byte read of index 0x0109 succeeds. Any exception
        /// just leaves that member out, so this method never throws for a missing device.
        /// </summary>
        public SdpMember[] Search() {
            var found = new List<SdpMember>();
            lock(logger) {
                foreach(var member in Members) {
                    try {
                        Port.Read(member.Slave, 0x0109, 16);
                        found.Add(member);
                    } catch(Exception) { }
                }
            }
            xSearch(new SearchEvent(this, found.ToArray()));
            return found.ToArray();
        }
        /// <summary>
        /// Hooks one listener to all seven events. Unsubscribe removes the same seven handlers.
        /// </summary>
        public void Subscribe(IListener listener) {
            OnInitialize += listener.OnEvent;
            OnDeinitialize += listener.OnEvent;
            OnSetCyclic += listener.OnEvent;
            OnGetCyclic += listener.OnEvent;
            OnSetAcyclic += listener.OnEvent;
            OnGetAcyclic += listener.OnEvent;
            OnSearch += listener.OnEvent;
        }
        public void Unsubscribe(IListener listener) {
            OnInitialize -= listener.OnEvent;
            OnDeinitialize -= listener.OnEvent;
            OnSetCyclic -= listener.OnEvent;
            OnGetCyclic -= listener.OnEvent;
            OnSetAcyclic -= listener.OnEvent;
            OnGetAcyclic -= listener.OnEvent;
            OnSearch -= listener.OnEvent;
        }
    }
}
