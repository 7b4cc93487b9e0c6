using System;
using System.Threading;

using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract partial class CanPort : CommunicationPort
	{
		public const	CommunicationPortInterfaceType	INTERFACE_TYPE	= CommunicationPortInterfaceType.CAN;

		/// <summary>
		/// Written before the numeric baud value in ToString and expected by the vendor parsers.
		/// </summary>
		protected const	string	BAUD_PREFIX		= "@";

		private CanPortBusState	state;

		protected CanPort(CommunicationPortInterfaceVendor vendor, string channel, CanPortBaudRate rate)
		:	base(INTERFACE_TYPE, vendor, channel)
		{
			Rate	= rate;
		}

		public CanPortBaudRate Rate { get; private set; }

		public override string ToString()
		{
			// The rate is written as its integer value, e.g. "@500" style, which Enum.TryParse
			// reads back.
			return	Strings.WordSequence(base.ToString(), BAUD_PREFIX + (int) Rate);
		}

		/// <summary>
		/// Vendor parsers are tried in turn and the first match wins.
		/// </summary>
		public static new bool TryParse(string s, out CanPort result)
		{
			result	= null;
			EsdCan	e;
			if (EsdCan.TryParse(s, out e))
			{
				result	= e;
			}
			else
			{
				VectorCan	v;
				if (VectorCan.TryParse(s, out v))
				{
					result	= v;
				}
				else
				{
					PeakCan	p;
					if (PeakCan.TryParse(s, out p))
					{
						result	= p;
					}
					else
					{
						IxxatCan i;
						if (IxxatCan.TryParse(s, out i))
						{
							result	= i;
						}
						else
						{
							SoftingCan	so;
							if (SoftingCan.TryParse(s, out so))
							{
								result	= so;
							}
						}
					}
				}
			}
			return	result	!= null;
		}

		protected override void OpenPort()
		{
			OpenCan();
			// The bus is assumed Active after a successful open; only status frames change it
			// afterwards.
			state	= CanPortBusState.Active;
		}

		public void Send(CanFrame frame)
		{
			try
			{
				lock (logger)
				{
					SendFrame(frame);
				}
			}
			catch (Exception e)
			{
				throw	new CommunicationPortError(CanPortErrorCode.SendFailed, this, e);
			}
			OnSendEvent(new SendEvent(this, frame));
		}

		public bool Receive(out CanFrame frame)
		{
			// Taken under the lock so a state change reported by ReceiveFrame raises exactly one
			// StateEvent.
			CanPortBusState	lastState, newState;
			try
			{
				lock (logger)
				{
					lastState	= state;
					// Passes the field by ref; the driver leaves it unchanged unless a status
					// frame arrives.
					ReceiveFrame(out frame, ref state);
					newState	= state;
				}
			}
			catch (Exception e)
			{
				throw	new CommunicationPortError(CanPortErrorCode.ReceiveFailed, this, e);
			}
			if (newState != lastState)
			{
				// Raised before the receive event. When a status frame arrives, the frame is null,
				// so only this event fires.
				OnStateEvent(new StateEvent(this, newState));
			}
			if (frame != null)
			{
				OnReceiveEvent(new ReceiveEvent(this, frame));
			}
			// Returns false both when the queue was empty and when only a status message was read.
			return	frame != null;
		}

		/// <summary>
		/// Wraps any driver failure as AcceptFailed. AcceptEvent is raised only after success.
		/// </summary>
		public void Accept(uint first, uint last)
		{
			try
			{
				lock (logger)
				{
					AcceptRange(first, last);
				}
			}
			catch (Exception e)
			{
				throw	new CommunicationPortError(CanPortErrorCode.AcceptFailed, this, e);
			}
			OnAcceptEvent(new AcceptEvent(this, first, last));
		}
	}

	public partial class CanPort
	{
		public class SendEvent : TimeEvent
		{
			public CanFrame Frame { get; private set; }

			internal SendEvent(CanPort port, CanFrame frame)
			:	base(port)
			{
				Frame	= frame;
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), Frame);
			}
		}

		public class ReceiveEvent : TimeEvent
		{
			public CanFrame Frame { get; private set; }

			internal ReceiveEvent(CanPort port, CanFrame frame)
			:	base(port)
			{
				Frame	= frame;
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), Frame);
			}
		}

		public class StateEvent : TimeEvent
		{
			public CanPortBusState State { get; private set; }

			internal StateEvent(CanPort port, CanPortBusState state)
			:	base(port)
			{
				State	= state;
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), State);
			}
		}

		public class AcceptEvent : TimeEvent
		{
			public uint First { get; private set; }

			public uint Last { get; private set; }

			internal AcceptEvent(CanPort port, uint first, uint last)
			:	base(port)
			{
				First	= first;
				Last	= last;
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), First.ToString("X"), Last.ToString("X"));
			}
		}

		/// <summary>
		/// Each event starts as a no-op delegate so it is never null when raised.
		/// </summary>
		private Action<SendEvent>		OnSendEvent		= a => {};
		private Action<ReceiveEvent>	OnReceiveEvent	= a => {};
		private Action<StateEvent>		OnStateEvent	= a => {};
		private Action<AcceptEvent>		OnAcceptEvent	= a => {};

		public event Action<SendEvent> OnSend
		{
			add {Action<SendEvent> t, c; do {t = OnSendEvent; c = (Action<SendEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnSendEvent, c, t) != t);}
			remove {Action<SendEvent> t, c; do {t = OnSendEvent; c = (Action<SendEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnSendEvent, c, t) != t);}
		}

		public event Action<ReceiveEvent> OnReceive
		{
			add {Action<ReceiveEvent> t, c; do {t = OnReceiveEvent; c = (Action<ReceiveEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnReceiveEvent, c, t) != t);}
			remove {Action<ReceiveEvent> t, c; do {t = OnReceiveEvent; c = (Action<ReceiveEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnReceiveEvent, c, t) != t);}
		}

		public event Action<StateEvent> OnState
		{
			add {Action<StateEvent> t, c; do {t = OnStateEvent; c = (Action<StateEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnStateEvent, c, t) != t);}
			remove {Action<StateEvent> t, c; do {t = OnStateEvent; c = (Action<StateEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnStateEvent, c, t) != t);}
		}

		public event Action<AcceptEvent> OnAccept
		{
			add {Action<AcceptEvent> t, c; do {t = OnAcceptEvent; c = (Action<AcceptEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnAcceptEvent, c, t) != t);}
			remove {Action<AcceptEvent> t, c; do {t = OnAcceptEvent; c = (Action<AcceptEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnAcceptEvent, c, t) != t);}
		}

		/// <summary>
		/// Calls the base first so listeners also get the open, close and flush events.
		/// </summary>
		public override void Subscribe(IListener listener)
		{
			base.Subscribe(listener);
			OnSend		+= listener.OnEvent;
			OnReceive	+= listener.OnEvent;
			OnState		+= listener.OnEvent;
			OnAccept	+= listener.OnEvent;
		}

		public override void Unsubscribe(IListener listener)
		{
			base.Unsubscribe(listener);
			OnSend		-= listener.OnEvent;
			OnReceive	-= listener.OnEvent;
			OnState		-= listener.OnEvent;
			OnAccept	-= listener.OnEvent;
		}

		protected abstract void OpenCan();

		protected abstract void SendFrame(CanFrame frame);

		protected abstract void ReceiveFrame(out CanFrame frame, ref CanPortBusState state);

		protected abstract void AcceptRange(uint first, uint last);
	}
}
