/*
 * Talks to a single module through a USB adapter that moves packets of at most MAX_PACKET bytes,
 * each starting with a length byte and a command or marker byte. Every exchange needs the module
 * address first. DiscoverAddress obtains it by sending a probe and searching the returned bytes,
 * then caches it in address; Address, SendRequest, ReceiveResponse and SearchMembers each call it
 * when the address is missing. SendRequest splits payloads longer than six bytes into start,
 * segment and end packets, and ReceiveResponse joins them again. ReceiveResponse also keeps
 * surplus bytes in overflow for the next call and reports dropped data through events, and
 * QueryCommand retries up to three times within a deadline.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{
	/// <summary>
	/// Provides simple data structured communication over a USB interface device without device identification.
	/// </summary>
	public class SingleUsbSocket : FragmentationSocket
	{
		#region Constants
		/// <summary>
		/// {0} is the discovered module address and {1} is the address the request carried.
		/// </summary>
		private static readonly LocalizerText TEXT_WRONG_IDENTIFIER =
			(
				English : "Module {0} does not accept messages with the address {1}!",
				Deutsch : "Modul {0} akzeptiert keine Befehle mit der Adresse {1}!"
			);
		private static readonly LocalizerText TEXT_UNKNOWN_IDENTIFIER =
			(
				English : "The module address could not be discovered!",
				Deutsch : "Die Moduladresse konnte nicht ermittelt werden!"
			);

		/// <summary>
		/// Packet size limit: an unfragmented packet carries up to six payload bytes, a start
		/// packet five and a segment six.
		/// </summary>
		public const byte MAX_PACKET = 8;
		#endregion	// Constants

		#region Member

		#region Fragmentation
		/// <summary>
		/// Start and segment packets waiting for their end packet, in arrival order.
		/// </summary>
		private readonly List<byte[]> packets = new List<byte[]>();
		/// <summary>
		/// Set to one second after each received packet; MaxValue disables the expiry check until
		/// the next packet arrives.
		/// </summary>
		private DateTime expiration = DateTime.MaxValue;
		#endregion	// Fragmentation

		#region Response Interpreter
		/// <summary>
		/// Prepended to the next read; DiscoverAddress also gathers probe replies here.
		/// </summary>
		private byte[] overflow = null;     // Data unused by last response
		#endregion	// Response Interpreter

		#region Address Discovery
		/// <summary>
		/// Boxed so that null means "not discovered yet"; it is read back with Convert.ToByte.
		/// </summary>
		private object address = null;
		#endregion	// Address Discovery
		#endregion	// Member

		#region Constructor
		/// <summary>
		/// Initiates the socket communication module for this class.
		/// </summary>
		public SingleUsbSocket(SingleUsbPort port)
			: base(port) { }
		#endregion	// Constructor

		#region Access
		/// <summary>
		/// Returns the standard adress of the connected device.
		/// Provides a discovery procedure.
		/// </summary>
		/// <exception cref="InvalidOperationException">If Port has not been opened.</exception>
		public byte Address
		{
			get
			{
				// Only valid for opened port
				if (Port.Active)
				{
					// The discovery result matters
					if (address != null)
						return Convert.ToByte(address);
					// Discovery runs under a lock on logger, so two threads reading Address do not
					// probe at the same time.
					lock (logger)
						// Actively search for the device with inversed communication
						return DiscoverAddress();
				}
				// A closed port has no address.
				throw new InvalidOperationException();
			}
		}
		#endregion

		#region Socket Business

		#region Initialization
		protected override void InitializeSocket()
		{
			// Some virtual drivers require this sequence
			if (!Port.Active)
				Port.Open();
			// Clears the cached address so the next exchange runs discovery again.
			address = null;
		}

		protected override void ResetSocket()
		{
			// Drops buffered bytes, pending fragments and leftovers so a new exchange starts
			// without stale data.
			Port.Flush();
			packets.Clear();
			overflow = null;
		}
		#endregion

		#region Communication
		/// <summary>
		/// Sends the given request through the serial port.
		/// </summary>
		/// <param name="request">The request message to be send.</param>
		protected override void SendRequest(RequestMessage request)
		{
			if (address == null)
				DiscoverAddress();
			// Reading Address here finds the cached value set by the discovery above.
			if (request.Address != Address)
				throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_IDENTIFIER, Address, request.Address));
			// Short form is the length byte (payload plus one), the command and the payload. A
			// 3-byte payload gives [4, command, d0, d1, d2]; six payload bytes fill exactly
			// MAX_PACKET.
			if (request.Data.Length <= 6)
			{
				byte[] data = new byte[request.Data.Length + 2];
				data[0] = (byte)(request.Data.Length + 1);
				data[1] = (byte)request.Command;
				Buffer.BlockCopy(request.Data, 0, data, 2, request.Data.Length);
				(Port as SingleUsbPort).Send(data);
			}
			else
			{
				// Trace for a 14-byte payload: a start packet carries 5 bytes (i=5), then a
				// segment with length byte 9 carries 6 (i=11), then an end packet with length byte
				// 3 carries the last 3. Only the end packet reaches the payload length, so it
				// always ends the loop.
				for (int i = 0; true;)
				{
					// Start packet always longer
					if (i == 0)
					{
						byte[] data = new byte[MAX_PACKET];
						// The start packet's length byte is the total payload plus one, which lets
						// the receiver size the whole message.
						data[0] = (byte)(request.Data.Length + 1);
						data[1] = 0x84;
						data[2] = (byte)request.Command;
						Buffer.BlockCopy(request.Data, i, data, 3, data.Length - 3);
						i += data.Length - 3;
						(Port as SingleUsbPort).Send(data);
					}
					// Segment packet at least one more
					else if (request.Data.Length - i > 6)
					{
						byte[] data = new byte[MAX_PACKET];
						// The length byte of a segment or end packet counts the payload bytes
						// still outstanding, this packet included; the receiver checks continuity
						// from the difference between consecutive length bytes.
						data[0] = (byte)(request.Data.Length - i);
						data[1] = 0x85;
						Buffer.BlockCopy(request.Data, i, data, 2, data.Length - 2);
						i += data.Length - 2;
						(Port as SingleUsbPort).Send(data);
					}
					// End packet may fill gap
					else
					{
						byte[] data = new byte[request.Data.Length - i + 2];
						data[0] = (byte)(request.Data.Length - i);
						data[1] = 0x86;
						Buffer.BlockCopy(request.Data, i, data, 2, request.Data.Length - i);
						i = request.Data.Length;
						(Port as SingleUsbPort).Send(data);
					}
					if (i >= request.Data.Length)
						break;
				}
			}
		}

		/// <summary>
		/// Checks for a valid response from the serial port.
		/// </summary>
		/// <param name="response">The resulting response message or null.</param>
		protected override void ReceiveResponse(out ResponseMessage response)
		{
			#region Initiation
			response = null;
			if (address == null)
				DiscoverAddress();

			// Initial packet may be complete
			if (overflow != null && ValidFragment(overflow, MAX_PACKET))
			{
				response = ResponseMessage.Interpret(Address,
					(SmpCmdCode)overflow[1],
					overflow, 2, overflow[0] - 1);
				overflow = overflow.Length > overflow[0] + 1 ?
					Bytes.Extract(overflow, overflow[0] + 1, overflow.Length - overflow[0] - 1) : null;
			}
			// A leftover longer than one packet that is no fragment cannot be completed
			else if (overflow != null && overflow.Length > MAX_PACKET)
			{
				OnDataTrash(new DataTrashEvent(this, overflow));
				overflow = null;
			}
			#endregion

			#region Packet interpretation
			while (response == null)
			{
				// Reads at most what fills one packet together with the leftover; a failed read
				// ends the loop with no response.
				if (!(Port as SingleUsbPort).Receive(overflow != null ? MAX_PACKET - overflow.Length : MAX_PACKET, out byte[] packet))
					break;
				// Reset RX time limitation
				expiration = DateTime.Now.AddSeconds(1);

				// Join fragmented packets
				if (overflow != null)
				{
					// The leftover forms the front of the packet.
					packet = Bytes.Combine(overflow, packet);
					overflow = null;
				}

				// Fragmentation protocol supported by device
				if (ValidFragment(packet, MAX_PACKET))
				{
					// Start fragment with additional data
					if (packet[1] == 0x84)
					{
						// Unexpected start fragment
						FlushFragmentation();
						packets.Add(packet);
					}
					// Follows Segments without end fragment
					else if (packet[1] == 0x85)
					{
						// Continuity check: the previous length byte minus this one must equal the
						// previous packet's payload bytes. For a start packet [15, 0x84, cmd, 5
						// bytes] followed by a segment with length byte 9, 15 - 9 = 6 = 8 - 2.
						if (packets.Count > 0 && packets[packets.Count - 1][0] - packet[0] == packets[packets.Count - 1].Length - 2)
							packets.Add(packet);
						else
						{
							// A segment that does not follow is kept with the chain and then the
							// whole chain is reported and dropped.
							packets.Add(packet);
							FlushFragmentation();
						}
					}
					// End fragment with possible data overflow
					else if (packet[1] == 0x86)
					{
						if (packets.Count > 0 && packets[packets.Count - 1][0] - packet[0] == packets[packets.Count - 1].Length - 2)
						{
							// Allocate enough memory for complete response message
							byte[] message = new byte[packets[0][0] - 1];
							// Copy the beginning: init
							int target = packets[0].Length - 3;
							// The start packet's payload begins after its length, marker and
							// command bytes.
							Buffer.BlockCopy(packets[0], 3, message, 0, target);

							// Copy segment remaining
							for (int i = 1; i < packets.Count; i++)
							{
								Buffer.BlockCopy(packets[i], 2, message, target, packets[i].Length - 2);
								target += packets[i].Length - 2;
							}

							// Copy end fragment
							Buffer.BlockCopy(packet, 2, message, target, packet[0]);

							response = ResponseMessage.Interpret(Address,
								(SmpCmdCode)packets[0][2], message);
							// Ensure packet alignment
							overflow = packet.Length > packet[0] + 2 ?
								Bytes.Extract(packet, packet[0] + 2, packet.Length - packet[0] - 2) : null;
							// Some garbage bytes may be concatenated
							if (overflow != null && packet.Length < MAX_PACKET)
							{
								OnDataTrash(new DataTrashEvent(this, overflow));
								overflow = null;
							}
							packets.Clear();
						}
						else
						{
							packets.Add(packet);
							FlushFragmentation();
						}
					}
					// Default response
					else
					{
						// A plain unfragmented response; fragments still pending are reported and
						// dropped first.
						FlushFragmentation();
						response = ResponseMessage.Interpret(Address,
							(SmpCmdCode)packet[1],
							packet, 2, packet[0] - 1);
						// Ensure packet alignment
						overflow = packet.Length > packet[0] + 1 ?
							Bytes.Extract(packet, packet[0] + 1, packet.Length - packet[0] - 1) : null;
						// Some garbage bytes may be concatenated
						if (overflow != null)
						{
							// Trailing bytes of a short packet are kept only if they form a valid
							// fragment on their own.
							if (packet.Length < MAX_PACKET)
							{
								if (!ValidFragment(overflow, MAX_PACKET))
								{
									OnDataTrash(new DataTrashEvent(this, overflow));
									overflow = null;
								}
							}
						}
					}
				}
				// May be a data packet from discontinued prior discovery
				else
					OnDataTrash(new DataTrashEvent(this, packet));
			}
			#endregion

			#region Expire packets
			// After more than one second without a packet, pending fragments and leftovers are
			// discarded.
			if (expiration < DateTime.Now)
			{
				FlushFragmentation();
				// Overriden overflow means that the USB interface is running out of sync: may remove bytes
				if (overflow != null)
				{
					OnDataTrash(new DataTrashEvent(this, overflow));
					overflow = null;
				}
				// Disarms the expiry until the next packet arrives.
				expiration = DateTime.MaxValue;
			}
			#endregion
		}

		/// <summary>
		/// Sends a request over a USB port and receives its response.
		/// </summary>
		/// <param name="request">The request message to be send.</param>
		/// <param name="response">The resulting response message or null.</param>
		protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
		{
			// Overall deadline of at least 1000 ms, or Processing when that is longer.
			DateTime timeout = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 1000));
			for (int i = 0; i < 3 && timeout > DateTime.Now; i++)
			{
				Send(request);
				// Only repeat valid messages
				if (i > 0)
					OnRequestRepeat(new RequestRepeatEvent(this, request, i));
				// Per-attempt wait grows to 200, 400 and 600 ms unless Processing is larger.
				DateTime acknowledge = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, (i + 1) * 200));
				while (acknowledge > DateTime.Now && timeout > DateTime.Now)
				{
					if (Receive(out response) && request.CanTrigger(response))
						return;
					// Gives up the rest of the time slice between polls, with no fixed delay.
					Thread.Sleep(0);
				}
			}
			response = null;
		}
		#endregion
		#endregion	// Socket Business

		#region Common Members
		protected override byte[] SearchMembers(SmpCmdCode command)
		{
			if (address == null)
				DiscoverAddress();

			// Sends a bare command with length byte 1. Any single byte received within 100 ms
			// counts as an answer; the port and leftovers are then cleared and the one known
			// address is returned, otherwise an empty array.
			packets.Clear();
			(Port as SingleUsbPort).Send(new byte[] { 0x01, (byte)command });
			DateTime timeout = DateTime.Now.AddMilliseconds(100);
			while (timeout > DateTime.Now)
			{
				Thread.Sleep(1);
				while ((Port as SingleUsbPort).Receive(1, out byte[] response))
				{
					Port.Flush();
					overflow = null;
					return new byte[] { Address };
				}
			}
			return new byte[] { };
		}

		/// <summary>
		/// Reports each pending packet in arrival order and leaves the list empty.
		/// </summary>
		private void FlushFragmentation()
		{
			while (packets.Count > 0)
			{
				OnFragmentationTrash(new FragmentationTrashEvent(this, packets[0]));
				packets.RemoveAt(0);
			}
		}

		/// <summary>
		/// Tries to read the device address by sending an invalid device response.
		/// If it succeeds, it can be concluded that writing is permitted.
		/// </summary>
		private byte DiscoverAddress()
		{
			// Up to three rounds, each with a 200 ms read window. Any exception during probing is
			// swallowed, so every failure path ends in the same error below.
			try
			{
				for (int i = 0; i < 3; i++)
				{
					// Invalid request containing the delimiter
					byte[] request = new byte[4];
					// The probe is [3, 0x82, two constant bytes].
					request[0] = (byte)(request.Length - 1);
					request[1] = 0x82;
					Buffer.BlockCopy(BitConverter.GetBytes((ushort)0x7D88), 0, request, 2, 2);
					(Port as SingleUsbPort).Send(request);

					// Continue sending the command and scan for possible pattern
					byte[] pattern = new byte[5];
					// The search pattern is 5, the probe's last three bytes, then 1; the byte
					// right after a match is taken as the address.
					pattern[0] = (byte)pattern.Length;
					Buffer.BlockCopy(request, 1, pattern, 1, 3);
					pattern[4] = 0x01;

					// Combine received data from broken packets
					DateTime timeout = DateTime.Now.AddMilliseconds(200);
					while (timeout > DateTime.Now)
					{
						// Reads up to 255 bytes, reusing the request variable for the received
						// data.
						if ((Port as SingleUsbPort).Receive(255, out request))
						{
							// Reads accumulate, so a pattern split across several reads is still
							// found.
							overflow = overflow != null ? Bytes.Combine(overflow, request) : request;

							int offset = Bytes.Search(overflow, pattern);
							// We have delimiter and the following byte
							if (offset >= 0 && overflow.Length - offset > pattern.Length)
							{
								// The device responds with good formatted packets
								address = overflow[offset + pattern.Length];

								// Filter for additional data, scan all packets
								while (overflow != null)
								{
									// Cuts the six bytes of pattern and address out and joins what
									// remains, then repeats for further matches until none remain.
									overflow = overflow.Length > pattern.Length + 1 ? Bytes.Combine(Bytes.Extract(overflow, offset),
										Bytes.Extract(overflow, offset + pattern.Length + 1, overflow.Length - offset - pattern.Length - 1)) : null;
									if (overflow == null)
										break;
									offset = Bytes.Search(overflow, pattern);
									if (offset < 0 || overflow.Length - offset <= pattern.Length)
										break;
								}

								// Listeners hear about the address before it is returned.
								OnAddressDiscover(new AddressDiscoverEvent(this, Convert.ToByte(address)));
								return Convert.ToByte(address);
							}
							// After data arrives the loop reads again without sleeping.
							continue;
						}
						// No busy loop
						Thread.Sleep(1);
					}
				}
			}
			catch (Exception) { }

			// A leftover longer than 255 bytes is reported and dropped; a shorter one is kept for
			// later reads.
			if (overflow != null && overflow.Length > 0xff)
			{
				OnDataTrash(new DataTrashEvent(this, overflow));
				overflow = null;
			}

			// Waits 100 ms before failing.
			Thread.Sleep(100);
			throw new ErrorInfo(Localizer.GetString(TEXT_UNKNOWN_IDENTIFIER));
		}
		#endregion	// Common Members

		#region Control

		/// <summary>
		/// Adds a listener for the events the Socket provides.
		/// </summary>
		/// <param name="listener">The listener to be registered.</param>
		public override void Subscribe(IListener listener)
		{
			// Registers the listener for the base events and all four events of this socket;
			// Unsubscribe removes the same set.
			base.Subscribe(listener);
			OnDataTrash += listener.OnEvent;
			OnRequestRepeat += listener.OnEvent;
			OnFragmentationTrash += listener.OnEvent;
			OnAddressDiscover += listener.OnEvent;
		}

		/// <summary>
		/// Removes a previously added listener from the Socket.
		/// </summary>
		/// <param name="listener">The listener to be unregistered.</param>
		public override void Unsubscribe(IListener listener)
		{
			base.Unsubscribe(listener);
			OnDataTrash -= listener.OnEvent;
			OnRequestRepeat -= listener.OnEvent;
			OnFragmentationTrash -= listener.OnEvent;
			OnAddressDiscover -= listener.OnEvent;
		}

		/// <summary>
		/// The Socket encountered a packet incompatible with the protocol.
		/// </summary>
		public event Action<DataTrashEvent> OnDataTrash = _ => { };

		/// <summary>
		/// The Socket encountered a repetition of the last request.
		/// </summary>
		public event Action<RequestRepeatEvent> OnRequestRepeat = _ => { };

		/// <summary>
		/// The Socket encountered an incomplete packet.
		/// </summary>
		public event Action<FragmentationTrashEvent> OnFragmentationTrash = _ => { };

		/// <summary>
		/// The Socket managed to discover the device address.
		/// </summary>
		public event Action<AddressDiscoverEvent> OnAddressDiscover = _ => { };

		/// <summary>
		/// An occurred incompatible packet.
		/// </summary>
		public class DataTrashEvent : TimeEvent
		{
			/// <summary>
			/// The data packet data.
			/// </summary>
			public byte[] Packet { get; private set; }

			internal DataTrashEvent(SingleUsbSocket socket, byte[] packet)
				: base(socket)
			{
				Packet = packet;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Packet));
			}
		}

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
			internal RequestRepeatEvent(SingleUsbSocket socket, RequestMessage request, int counter)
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

		/// <summary>
		/// An occured incomplete packet.
		/// </summary>
		public class FragmentationTrashEvent : TimeEvent
		{
			/// <summary>
			/// The incomplete packet data.
			/// </summary>
			public byte[] Packet { get; private set; }

			internal FragmentationTrashEvent(SingleUsbSocket socket, byte[] packet)
				: base(socket)
			{
				Packet = packet;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), BitConverter.ToString(Packet));
			}
		}

		/// <summary>
		/// An occured address discovery.
		/// </summary>
		public class AddressDiscoverEvent : TimeEvent
		{
			/// <summary>
			/// The discovered address.
			/// </summary>
			public byte Address { get; private set; }

			internal AddressDiscoverEvent(SingleUsbSocket socket, byte address)
				: base(socket)
			{
				Address = address;
			}

			public override string ToString()
			{
				return Strings.WordSequence(base.ToString(), Address);
			}
		}
		#endregion	// Control
	}
}
