/*
 * Runs request and response exchanges and module discovery over a serial line on top of
 * FlowSocket. QueryCommand resends a request until a reply passes CanTrigger, for at most five
 * attempts and within an overall deadline, and raises OnRequestRepeat on each resend.
 * SearchMembers probes all 256 addresses in random order, twice. It gathers replies in the
 * inherited buffer, where bytes may arrive across several probes, and collects every address that
 * answered.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{
	/// <summary>
	/// Provides simple data structured communication over a serial interface device.
	/// </summary>
	public class SerialSocket : FlowSocket
	{
		#region Constructor
		/// <summary>
		/// Initiates the socket communication module for this class.
		/// </summary>
		public SerialSocket(SerialPort port)
			: base(port) { }
		#endregion	// Constructor

		#region Socket Business

		/// <summary>
		/// Sends a request over serial port and receives its response.
		/// </summary>
		/// <param name="request">The request message to be send.</param>
		/// <param name="response">The resulting response message or null.</param>
		protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
		{
			// Overall deadline of at least 2000 ms, or Processing when that is longer;
			// CMD_FLASH_MODE gets 4000 ms.
			DateTime timeout = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 2000));
			for (int i = 0; i < 5 && timeout > DateTime.Now; i++)
			{
				Send(request);
				// Only repeat valid messages
				if (i > 0)
					OnRequestRepeat(new RequestRepeatEvent(this, request, i));
				// Per-attempt wait: the larger of Processing and the port's TransferTime for 302
				// bytes, plus 100 ms and i cubed ms. The added back-off grows by 0, 1, 8, 27 and
				// 64 ms over the attempts.
				DateTime acknowledge = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, (Port as SerialPort).TransferTime(302)) + Math.Pow(i, 3) + 100);
				while (acknowledge > DateTime.Now && timeout > DateTime.Now)
				{
					if (Receive(out response) && request.CanTrigger(response))
						return;
					// Pauses for about one byte's transfer time between polls instead of spinning.
					Thread.Sleep((Port as SerialPort).TransferTime(1));
				}
			}
			// All attempts failed or the deadline passed.
			response = null;
		}
		#endregion	// Socket Business

		#region Common Members

		/// <summary>
		/// Performs a discovery of available modules which accept the given command byte.
		/// </summary>
		/// <param name="command">The command to be checked.</param>
		/// <returns>The array of module addresses.</returns>
		protected override byte[] SearchMembers(SmpCmdCode command)
		{
			List<byte> addresses = new List<byte>();
			// charge is reset before the scan starts.
			charge = 0;

			// Every address from 0 to 255, one entry each.
			byte[] mask = new byte[256];
			for (int i = 0; i < mask.Length; i++)
				mask[i] = (byte)i;

			Random seeder = new Random();
			// Swaps each position with a random one, so the probe order changes from call to call.
			for (int i = 0; i < mask.Length; i++)
			{
				int j = seeder.Next(mask.Length);
				byte h = mask[j];
				mask[j] = mask[i];
				mask[i] = h;
			}

			int offset = 0;
			// A second pass gives addresses that did not answer the first time another chance;
			// addresses already found are skipped.
			for (int j = 0; j < 2; j++)
				foreach (byte address in mask)
				{
					if (!addresses.Contains(address))
					{
						// Send discover request
						(Port as SerialPort).Send(Smp.SerializeMessage(new RequestMessage(address, command)));
						// Waits about ten bytes of transfer time plus 1 ms for the probed module
						// to answer.
						Thread.Sleep((Port as SerialPort).TransferTime(10) + 1);

						// Read response
						if ((Port as SerialPort).Receive(buffer.Length - offset, out byte[] response))
						{
							// Cascaded receiving
							Buffer.BlockCopy(response, 0, buffer, offset, response.Length);
							offset += response.Length;

							// Verify current module address
							if (Smp.DeserializeMessage(buffer, 0, offset, out int start, out ProtocolMessage message))
							{
								// start now points just past the frame found. Shifting the rest to
								// the front drops the frame and any noise before it: a
								// 2-byte-payload frame at index 2 gives start 10, and with offset
								// 14 four bytes remain.
								start += message.Data.Length + 6;
								// Flush processed bytes
								Buffer.BlockCopy(buffer, start, buffer, 0, offset -= start);
								// Save address of valid module
								if ((message is ResponseMessage) && !addresses.Contains(message.Address))
								{
									addresses.Add(message.Address);
									// Serial is always single
									if (Port is SelvinexSerial)
										return addresses.ToArray();
								}
							}
							else if (offset == buffer.Length) // May trash the data completely
							{
								// A full buffer with no valid frame is discarded whole so reading
								// can continue.
								offset = 0;
							}
						}
					}
				}

			// Addresses are returned in ascending order.
			addresses.Sort();
			return addresses.ToArray();
		}
		#endregion	// Common Members

		#region Control

		/// <summary>
		/// Adds a listener for the events the Socket provides.
		/// </summary>
		/// <param name="listener">The listener to be registered.</param>
		public override void Subscribe(IListener listener)
		{
			// Registers the listener for the base events and the repeat event.
			base.Subscribe(listener);
			OnRequestRepeat += listener.OnEvent;
		}

		/// <summary>
		/// Removes a previously added listener from the Socket.
		/// </summary>
		/// <param name="listener">The listener to be unregistered.</param>
		public override void Unsubscribe(IListener listener)
		{
			base.Unsubscribe(listener);
			OnRequestRepeat -= listener.OnEvent;
		}

		/// <summary>
		/// The Socket encountered a repetition of the last request.
		/// </summary>
		public event Action<RequestRepeatEvent> OnRequestRepeat = _ => { };

		/// <summary>
		/// An occurred repetition of the last request.
		/// </summary>
		public class RequestRepeatEvent : TimeEvent
		{
			/// <summary>
			/// The occurred request.
			/// </summary>
			public RequestMessage Request { get; private set; }

			/// <summary>
			/// The repetition iteration.
			/// </summary>
			public int Counter { get; private set; }

			/// <summary>
			/// counter is the attempt index, starting at 1 for the first resend.
			/// </summary>
			internal RequestRepeatEvent(SerialSocket socket, RequestMessage request, int counter)
				: base(socket)
			{
				Request = request;
				Counter = counter;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Request, Counter);
			}
		}
		#endregion	// Control
	}
}
