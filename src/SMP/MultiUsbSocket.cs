/*
 * Spreads one protocol socket over several USB connections, keeping one SingleUsbSocket per
 * channel of a MultiUsbPort. Each connection is wrapped in a MultiUsbSocketMember thread that
 * polls until the connection's address can be read. Only members whose thread has stopped take
 * part in sending, querying, receiving, resetting and searching. Requests go to members with the
 * matching address, and receiving polls the members in rotating order. Port attach and detach
 * events add and remove members at runtime, and every access to the member list happens under a
 * lock on that list.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Selvinex.SMP
{
	/// <summary>
	/// Smp socket for multi USB connections, i.e. each member has its own USB connection.
	/// </summary>
	public class MultiUsbSocket : ProtocolSocket, IListener
	{
		/// <summary>
		/// Rotating start index for ReceiveResponse; its remainder by the member count picks the
		/// member tried first.
		/// </summary>
		private ushort access = 0;

		/// <summary>
		/// One entry per USB channel; guarded by locking this list itself.
		/// </summary>
		private readonly List<MultiUsbSocketMember> members = new List<MultiUsbSocketMember>();

		private static readonly LocalizerText TEXT_UNKNOWN_MEMBER = ("An access to the non-connected member {0}!", "Ein Zugriff auf den nicht angeschlossenen Teilnehmer {0}!");

		/// <summary>
		/// Create a multi USB socket.
		/// </summary>
		/// <param name="port">base USB port</param>
		public MultiUsbSocket(MultiUsbPort port) : base(port)
		{
		}

		protected override void InitializeSocket()
		{
			// The port is opened and subscribed before its members are read, so later attach and
			// detach events reach OnEvent.
			if (!Port.Active) Port.Open();
			Port.Subscribe(this);
			lock (members)
			{
				// Adds a member for every connection the port already has; AttachMember skips
				// channels that are already present.
				Array.ForEach(((MultiUsbPort)Port).Members, (i) => AttachMember(i));
				// Waits up to about one second for all member threads to finish reading their
				// address; members still starting after that stay excluded until their thread
				// ends.
				DateTime guard = DateTime.Now.AddSeconds(1);
				do
				{
					Thread.Sleep(1);
					if (guard <= DateTime.Now) break;
				} while (!members.TrueForAll((i) => !i.Running));
			}
		}

		protected override void DeinitializeSocket()
		{
			Port.Unsubscribe(this);
			// Iterates over a copy because DetachMember removes entries from the list.
			lock (members) Array.ForEach(members.ToArray(), (i) => DetachMember((SingleUsbPort)i.Connection.Port));
			if (Port.Active) Port.Close();
		}

		protected override void ResetSocket()
		{
			// Only ready members are reset; members still waiting for their address are left
			// alone.
			lock (members) members.FindAll((i) => !i.Running).ForEach((i) => i.Connection.Reset());
		}

		protected override void SendRequest(RequestMessage request)
		{
			int selected = 0;
			lock (members)
			{
				// Every ready member with the request's address gets the request, so two members
				// sharing an address both receive it.
				MultiUsbSocketMember[] target = members.FindAll((i) => !i.Running && i.Connection.Address == request.Address).ToArray();
				Array.ForEach(target, (i) => { i.Connection.Send(request); selected++; });
			}
			// Thrown after the lock is released when no ready member matched, including while all
			// matching members are still starting.
			if (selected == 0) throw new ErrorInfo(Localizer.GetString(TEXT_UNKNOWN_MEMBER, request.Address));
		}

		protected override void ReceiveResponse(out ResponseMessage response)
		{
			response = null;

			lock (members)
			{
				for (int index = 0; index < members.Count; index++)
				{
					// Starts at a different member on each call: with three members and access at
					// 4, the order is members 1, 2, 0 and access ends at 7.
					MultiUsbSocketMember member = members[access++ % members.Count];
					try
					{
						// Returns at the first member that yields a response; an exception from
						// one member is caught so the others are still tried, and response stays
						// null if none answered.
						if (!member.Running && member.Connection.Receive(out response)) return;
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
		{
			response = null;

			int selected = 0;
			lock (members)
			{
				MultiUsbSocketMember[] target = members.FindAll((i) => !i.Running && i.Connection.Address == request.Address).ToArray();
				// If several members match, each is queried and response holds the answer of the
				// last one.
				foreach (MultiUsbSocketMember member in target) { member.Connection.Query(request, out response); selected++; }
			}
			if (selected == 0) throw new ErrorInfo(Localizer.GetString(TEXT_UNKNOWN_MEMBER, request.Address));
		}

		protected override byte[] SearchMembers(SmpCmdCode command)
		{
			List<byte> result = new List<byte>();

			// Concatenates the search results of all ready members in list order.
			lock (members) members.FindAll((i) => !i.Running).ForEach((i) => result.AddRange(i.Connection.Search()));

			return result.ToArray();
		}

		public void OnEvent(TimeEvent e)
		{
			// Takes the member lock so attach and detach cannot interleave with requests or
			// initialization.
			if (e is MultiUsbPort.MemberAttachEvent) lock (members) AttachMember(((MultiUsbPort.MemberAttachEvent)e).Member);
			else if (e is MultiUsbPort.MemberDetachEvent) lock (members) DetachMember(((MultiUsbPort.MemberDetachEvent)e).Member);
		}

		private void AttachMember(SingleUsbPort port)
		{
			MultiUsbSocketMember member = new MultiUsbSocketMember(new SingleUsbSocket(port));

			// For a channel already present, the existing member is kept and the new socket is
			// dropped without launching; otherwise the thread starts and listeners are notified
			// while the lock is still held.
			if (!members.Exists((i) => i.Connection.Port.Channel == member.Connection.Port.Channel))
			{
				members.Add(member);
				member.Launch();
				OnMemberAttach(new MemberAttachEvent(this, member.Connection));
			}
		}

		private void DetachMember(SingleUsbPort port)
		{
			MultiUsbSocketMember member = members.Find((i) => i.Connection.Port.Channel == port.Channel);
			if (member != null)
			{
				// Stops the member thread before removing it, so the thread no longer polls the
				// connection, then informs listeners.
				member.Terminate(0);
				members.Remove(member);
				OnMemberDetach(new MemberDetachEvent(this, member.Connection));
			}
		}

		public override void Subscribe(IListener listener)
		{
			base.Subscribe(listener);
			// Listeners get member events in addition to the base socket's events; Unsubscribe
			// removes both.
			OnMemberAttach += listener.OnEvent;
			OnMemberDetach += listener.OnEvent;
		}

		public override void Unsubscribe(IListener listener)
		{
			base.Unsubscribe(listener);
			OnMemberAttach -= listener.OnEvent;
			OnMemberDetach -= listener.OnEvent;
		}

		/// <summary>
		/// Initialized with empty handlers so raising them needs no null check.
		/// </summary>
		public event Action<MemberAttachEvent> OnMemberAttach = (a) => { };
		public event Action<MemberDetachEvent> OnMemberDetach = (a) => { };

		/// <summary>
		/// Time event, that is call if the contained member has been attached.
		/// </summary>
		public class MemberAttachEvent : TimeEvent
		{
			/// <summary>
			/// Connected member.
			/// </summary>
			public SingleUsbSocket Member { get; private set; }

			internal MemberAttachEvent(MultiUsbSocket socket, SingleUsbSocket member) : base(socket) => Member = member;

			public override string ToString() => Strings.WordSequence(base.ToString(), Member.Port);
		}

		/// <summary>
		/// Time event, that is call if the contained member has been detached.
		/// </summary>
		public class MemberDetachEvent : TimeEvent
		{
			/// <summary>
			/// Disconnected member.
			/// </summary>
			public SingleUsbSocket Member { get; private set; }

			internal MemberDetachEvent(MultiUsbSocket socket, SingleUsbSocket member) : base(socket) => Member = member;

			public override string ToString() => Strings.WordSequence(base.ToString(), Member.Port);
		}
	}

	internal class MultiUsbSocketMember : TaskThread
	{
		public SingleUsbSocket Connection { get; private set; }

		public MultiUsbSocketMember(SingleUsbSocket connection) => Connection = connection;

		/// <summary>
		/// Runs until the connection's Address can be read. Each failure retries one second later,
		/// and success ends the thread, which is what marks the member as ready (not Running).
		/// </summary>
		protected override void ExecuteTask()
		{
			DateTime guard = DateTime.Now;
			while (!Terminating)
			{
				if (guard < DateTime.Now)
				{
					try { _ = Connection.Address; } catch { guard = DateTime.Now.AddSeconds(1); continue; }
					break;
				}

				Thread.Sleep(1);
			}
		}
	}
}
