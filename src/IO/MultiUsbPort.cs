/*
 * One port over all USB devices of an interface channel. Opening opens every device of the channel
 * that is present as a SingleUsbPort member and starts a watcher that checks once a second for
 * devices that came or went: it opens and adds new ones and closes and removes lost ones, and
 * reports each change as a MemberAttachEvent or MemberDetachEvent. Closing stops the watcher and
 * closes all members. The traffic itself runs through the members.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;

namespace Selvinex.IO
{
    public class MultiUsbPort : CommunicationPort
    {
        public const CommunicationPortInterfaceType INTERFACE_TYPE = CommunicationPortInterfaceType.USB;
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Generic;

        private readonly List<SingleUsbPort> members = new List<SingleUsbPort>();
        private MultiUsbPortWatcher watcher;

        public MultiUsbPortInterfaceChannel InterfaceChannel { get; private set; }

        /// <summary>
        /// The members open at this moment.
        /// </summary>
        public SingleUsbPort[] Members
        {
            get { lock (members) return members.ToArray(); }
        }

        public class MemberAttachEvent : TimeEvent
        {
            public SingleUsbPort Member { get; private set; }

            internal MemberAttachEvent(MultiUsbPort port, SingleUsbPort member) : base(port) => Member = member;

            public override string ToString() => Strings.WordSequence(base.ToString(), Member);
        }

        public class MemberDetachEvent : TimeEvent
        {
            public SingleUsbPort Member { get; private set; }

            internal MemberDetachEvent(MultiUsbPort port, SingleUsbPort member) : base(port) => Member = member;

            public override string ToString() => Strings.WordSequence(base.ToString(), Member);
        }

        public event Action<MemberAttachEvent> OnMemberAttach = a => { };
        public event Action<MemberDetachEvent> OnMemberDetach = a => { };

        public MultiUsbPort(MultiUsbPortInterfaceChannel channel) : base(INTERFACE_TYPE, INTERFACE_VENDOR, channel.ToString())
        {
            InterfaceChannel = channel;
        }

        /// <summary>
        /// Accepts exactly three words: "USB Generic" and the name of an interface channel.
        /// </summary>
        public static bool TryParse(string s, out MultiUsbPort result)
        {
            result = null;
            var words = Strings.GetWords(s);
            if (words.Length == 3 && words[0] == INTERFACE_TYPE.ToString() && words[1] == INTERFACE_VENDOR.ToString() &&
                Enum.TryParse(words[2], out MultiUsbPortInterfaceChannel channel) && Enum.IsDefined(typeof(MultiUsbPortInterfaceChannel), channel) &&
                channel.ToString() == words[2])
                result = new MultiUsbPort(channel);
            return result != null;
        }

        protected override void OpenPort()
        {
            Update();
            watcher = new MultiUsbPortWatcher(this);
            watcher.Launch();
        }

        protected override void ClosePort()
        {
            watcher?.Terminate(2000);
            watcher = null;
            foreach (var member in Members)
                Detach(member);
        }

        protected override void FlushPort()
        {
            foreach (var member in Members)
                member.Flush();
        }

        /// <summary>
        /// The unique parts of the channel's devices that are present.
        /// </summary>
        private string[] FindDevices()
        {
            switch (InterfaceChannel)
            {
                case MultiUsbPortInterfaceChannel.SELVINEX: return SelvinexUsbScan.GetAvailable();
                default: return new string[0];
            }
        }

        private SingleUsbPort CreateMember(string unique)
        {
            switch (InterfaceChannel)
            {
                case MultiUsbPortInterfaceChannel.SELVINEX: return new SelvinexUsb(unique);
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Adds the devices that are present and not yet members, and removes the members whose
        /// device is gone. A device that fails to open is tried again on the next update.
        /// </summary>
        internal void Update()
        {
            var present = FindDevices();
            foreach (var member in Members)
                if (Array.IndexOf(present, member.Channel) < 0)
                    Detach(member);
            foreach (var unique in present)
            {
                if (Array.Exists(Members, i => i.Channel == unique))
                    continue;
                var member = CreateMember(unique);
                try { member.Open(); }
                catch (Exception) { continue; }
                lock (members) members.Add(member);
                OnMemberAttach(new MemberAttachEvent(this, member));
            }
        }

        private void Detach(SingleUsbPort member)
        {
            lock (members) members.Remove(member);
            try { member.Close(); }
            catch (Exception) { }
            OnMemberDetach(new MemberDetachEvent(this, member));
        }

        public override void Subscribe(IListener listener)
        {
            base.Subscribe(listener);
            OnMemberAttach += listener.OnEvent;
            OnMemberDetach += listener.OnEvent;
        }

        public override void Unsubscribe(IListener listener)
        {
            base.Unsubscribe(listener);
            OnMemberAttach -= listener.OnEvent;
            OnMemberDetach -= listener.OnEvent;
        }
    }

    /// <summary>
    /// Updates the members of a MultiUsbPort once a second while the port is open.
    /// </summary>
    internal class MultiUsbPortWatcher : TaskThread
    {
        private readonly MultiUsbPort port;

        public MultiUsbPortWatcher(MultiUsbPort port) => this.port = port;

        protected override void ExecuteTask()
        {
            while (!Terminating)
            {
                Idle(1000);
                if (!Terminating) port.Update();
            }
        }
    }
}
