using System;
using System.Threading;

using Selvinex.Common;

namespace Selvinex.IO
{
	public abstract partial class CommunicationPort
	{
		public CommunicationPortInterfaceType Type { get; private set; }

		public CommunicationPortInterfaceVendor Vendor { get; private set; }

		public string Channel { get; private set; }

		/// <summary>
		/// Set only after OpenPort succeeds, and cleared at the start of Close.
		/// </summary>
		public bool Active { get; protected set; }

		public string Name { get { return Strings.WordSequence(Type, Vendor, Channel); } }

		/// <summary>
		/// Also serves as the lock object, so all port operations on one instance are serialized.
		/// </summary>
		internal DebugLogger	logger;
	}

	public partial class CommunicationPort
	{
		public class OpenEvent : TimeEvent
		{
			public string Port { get; private set; }

			internal OpenEvent(CommunicationPort port)
				:	base(port)
			{
				Port = port.ToString();
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), Port);
			}
		}

		public class CloseEvent : TimeEvent
		{
			public string Port { get; private set; }

			internal CloseEvent(CommunicationPort port)
				:	base(port)
			{
				Port = port.ToString();
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), Port);
			}
		}

		public class FlushEvent : TimeEvent
		{
			public string Port { get; private set; }

			internal FlushEvent(CommunicationPort port)
				:	base(port)
			{
				Port = port.ToString();
			}

			public override string ToString()
			{
				return	Strings.WordSequence(base.ToString(), Port);
			}
		}

		/// <summary>
		/// Starts as a no-op delegate so it can be invoked without a null check. Removing every
		/// subscriber still leaves the no-op in place.
		/// </summary>
		private Action<OpenEvent>	OnOpenEvent	= a => {};

		public event Action<OpenEvent> OnOpen
		{
			// Lock-free add: the combine is retried until no other thread has swapped the delegate
			// in between.
			add {Action<OpenEvent> t, c; do {t = OnOpenEvent; c = (Action<OpenEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnOpenEvent, c, t) != t);}
			remove {Action<OpenEvent> t, c; do {t = OnOpenEvent; c = (Action<OpenEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnOpenEvent, c, t) != t);}
		}

		private Action<CloseEvent>	OnCloseEvent	= a => {};

		public event Action<CloseEvent> OnClose
		{
			add {Action<CloseEvent> t, c; do {t = OnCloseEvent; c = (Action<CloseEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnCloseEvent, c, t) != t);}
			remove {Action<CloseEvent> t, c; do {t = OnCloseEvent; c = (Action<CloseEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnCloseEvent, c, t) != t);}
		}

		private Action<FlushEvent>	OnFlushEvent	= a => {};

		public event Action<FlushEvent> OnFlush
		{
			add {Action<FlushEvent> t, c; do {t = OnFlushEvent; c = (Action<FlushEvent>) Delegate.Combine(t, value);} while (Interlocked.CompareExchange(ref OnFlushEvent, c, t) != t);}
			remove {Action<FlushEvent> t, c; do {t = OnFlushEvent; c = (Action<FlushEvent>) Delegate.Remove(t, value);} while (Interlocked.CompareExchange(ref OnFlushEvent, c, t) != t);}
		}
	}

	public partial class CommunicationPort
	{
		protected CommunicationPort(CommunicationPortInterfaceType type, CommunicationPortInterfaceVendor vendor, string channel)
		{
			logger		= new DebugLogger(this);
			Type		= type;
			Vendor		= vendor;
			Channel		= channel;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Parsers are tried in a fixed order and the first match wins. Reordering changes which
		/// type wins for input that several parsers accept. Returns false with a null result when
		/// none match.
		/// </summary>
		public static bool TryParse(string s, out CommunicationPort result)
		{
			result	= null;
			FlowPort	f;
			if (FlowPort.TryParse(s, out f))
			{
				result	= f;
			}
			else
			{
				CanPort	c;
				if (CanPort.TryParse(s, out c))
				{
					result	= c;
				}
				else
				{
					CyclicPort	y;
					if (CyclicPort.TryParse(s, out y))
					{
						result	= y;
					}
					else
					{
						SingleUsbPort	su;
						if (SingleUsbPort.TryParse(s, out su))
						{
							result	= su;
						}
						else
						{
							MultiUsbPort	mu;
							if (MultiUsbPort.TryParse(s, out mu))
							{
								result	= mu;
							}
							else
							{
								TcpPort	tcp;
								if (TcpPort.TryParse(s, out tcp))
								{
									result	= tcp;
								}
								else
								{
									IolinkPort	io;
									if (IolinkPort.TryParse(s, out io))
									{
										result	= io;
									}
									else
									{
										GenericEthernet	g;
										if (GenericEthernet.TryParse(s, out g))
										{
											result	= g;
										}
									}
								}
							}
						}
					}
				}
			}
			return	result	!= null;
		}

		protected abstract void OpenPort();

		protected abstract void ClosePort();

		protected abstract void FlushPort();

		public void Open()
		{
			try
			{
				lock (logger)
				{
					// Runs under the logger lock so it cannot interleave with send, receive or
					// flush on the same port.
					OpenPort();
				}
			}
			catch (Exception e)
			{
				// Any failure is wrapped with OpenFailed. Active stays unchanged and no OpenEvent
				// is raised.
				throw	new CommunicationPortError(CommunicationPortErrorCode.OpenFailed, this, e);
			}
			Active	= true;
			// Raised outside the lock, so handlers may call back into the port without
			// deadlocking.
			OnOpenEvent(new OpenEvent(this));
		}

		public void Close()
		{
			// Cleared before ClosePort, so the port reads inactive even if closing then throws.
			Active	= false;
			try
			{
				lock (logger)
				{
					ClosePort();
				}
			}
			catch (Exception e)
			{
				throw	new CommunicationPortError(CommunicationPortErrorCode.CloseFailed, this, e);
			}
			OnCloseEvent(new CloseEvent(this));
		}

		public void Flush()
		{
			try
			{
				lock (logger)
				{
					FlushPort();
				}
			}
			catch (Exception e)
			{
				throw	new CommunicationPortError(CommunicationPortErrorCode.FlushFailed, this, e);
			}
			// Raised only after a successful flush.
			OnFlushEvent(new FlushEvent(this));
		}

		/// <summary>
		/// Derived ports override this to add their own events; overrides must call the base.
		/// </summary>
		public virtual void Subscribe(IListener listener)
		{
			OnOpen	+= listener.OnEvent;
			OnClose	+= listener.OnEvent;
			OnFlush	+= listener.OnEvent;
		}

		public virtual void Unsubscribe(IListener listener)
		{
			OnOpen	-= listener.OnEvent;
			OnClose	-= listener.OnEvent;
			OnFlush	-= listener.OnEvent;
		}
	}
}
