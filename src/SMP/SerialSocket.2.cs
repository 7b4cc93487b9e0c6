using System;
using System.Collections.Generic;
using System.Threading;
using Selvinex.IO;
using Selvinex.Common;


namespace Selvinex.SMP {
	public class SerialSocket : FlowSocket {
		public class RequestRepeatEvent : TimeEvent {
			#region Properties
			public RequestMessage Request { get; private set; }
			public int Counter { get; private set; }
			#endregion

			#region Constructors
			internal RequestRepeatEvent(SerialSocket socket, RequestMessage request, int counter) : base(socket) {
				this.Request = request;
				this.Counter = counter;
			}
			#endregion

			public override string ToString() {
				return Strings.WordSequence(new object[] { base.ToString(), Request, Counter });
			}
		}


		private Action<RequestRepeatEvent> _OnRequestRepeat = delegate(RequestRepeatEvent e) { };

		#region Events
		/// <summary>Ereignis für Anfragewiederholung</summary>
		/// <remarks>Angewendet in <see cref="QueryCommand"/></remarks>
		public event Action<RequestRepeatEvent> OnRequestRepeat { add { _OnRequestRepeat += value; } remove { _OnRequestRepeat -= value; } }
		#endregion


		#region Constructors
		public SerialSocket(SerialPort port) : base(port) { }
		#endregion


		#region QueryCommand
		/// <summary>
		/// Sends the request up to five times within an overall limit of at least two seconds, or
		/// the request's processing time if longer; response stays null when nothing matching
		/// arrives.
		/// </summary>
		protected override void QueryCommand(RequestMessage request, out ResponseMessage response) {
			DateTime limit = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 2000));
			for (int counter = 0; counter < 5 && limit > DateTime.Now; counter++) {
				Send(request);
				// The first send is not a repeat, so only counters from one upward raise
				// OnRequestRepeat.
				if (counter > 0) _OnRequestRepeat(new RequestRepeatEvent(this, request, counter));
				// Each attempt waits at least the time to transfer 302 bytes, plus counter cubed
				// and 100 ms; with counter 2 the extra is 8 + 100 = 108 ms.
				DateTime timeout = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, (Port as SerialPort).TransferTime(302)) + Math.Pow(counter, 3) + 100);
				while (timeout > DateTime.Now && limit > DateTime.Now) {
					// Replies that do not match this request are read and dropped, and waiting
					// goes on.
					if (Receive(out response) && request.CanTrigger(response)) return;
					Thread.Sleep((Port as SerialPort).TransferTime(1));
				}
			}

			response = null;
		}
		#endregion

		/// <summary>
		/// Probes all 256 addresses in random order, twice, and returns the addresses that
		/// answered, sorted.
		/// </summary>
		protected override byte[] SearchMembers(SmpCmdCode command) {
			List<byte> list = new List<byte>();
			charge = 0;

			byte[] array = new byte[256];
			// The table is filled with 0 to 255 and then shuffled so every address is probed once
			// per pass in an order that varies between calls.
			for (int i = 0; i < array.Length; i++) array[i] = (byte)i;

			Random random = new Random();
			for (int i = 0; i < array.Length; i++) {
				int j = random.Next(array.Length);
				byte value = array[j];
				array[j] = array[i];
				array[i] = value;
			}

			int index = 0;

			// The second pass only probes addresses that stayed silent in the first.
			for (int u = 0; u < 2; u++) {
				foreach (byte address in array) {
					if (!list.Contains(address)) {
						(Port as SerialPort).Send(Smp.SerializeMessage(new RequestMessage(address, command)));
						// Gives a reply of about ten bytes time to arrive before the next probe.
						Thread.Sleep((Port as SerialPort).TransferTime(10) + 1);

						byte[] received;
						if ((Port as SerialPort).Receive((buffer.Length - index), out received)) {
							Buffer.BlockCopy(received, 0, buffer, index, received.Length);
							index += received.Length;

							int length;
							ProtocolMessage message;
							if (Smp.DeserializeMessage(buffer, 0, index, out length, out message)) {
								// The consumed byte count is the value from DeserializeMessage
								// plus the payload plus six further bytes; the rest is moved to
								// the front of the buffer.
								length += message.Data.Length + 6;
								Buffer.BlockCopy(buffer, length, buffer, 0, (index -= length));
								if (message is ResponseMessage && !list.Contains(message.Address)) {
									list.Add(message.Address);

									// On this port type the first responder ends the search, so at
									// most one address comes back.
									if (Port is SelvinexSerial) return list.ToArray();
								}
							}
							else if (index == buffer.Length) index = 0;
						}
					}
				}
			}

			list.Sort();

			return list.ToArray();
		}




		#region Subscriptions
		public override void Subscribe(IListener listener) {
			base.Subscribe(listener);
			this.OnRequestRepeat += listener.OnEvent;
		}

		public override void Unsubscribe(IListener listener) {
			base.Unsubscribe(listener);
			this.OnRequestRepeat -= listener.OnEvent;
		}
		#endregion
	}
}
