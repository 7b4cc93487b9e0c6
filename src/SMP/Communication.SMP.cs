using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;
namespace Selvinex.SMP {
	/// <summary>Implements basic SMP-protocol stack on SingleUSB port.</summary>
	public class SingleUsbSocket : FragmentationSocket {
		#region Constants
		/// <summary>The maximum bytes count in packed packets.</summary>
		public const Byte MAX_PACKET = 8;
		#endregion
		#region Nested Types
		/// <summary>A class representing the event of data trash.</summary>
		public class DataTrashEvent : TimeEvent {
			/// <summary>Gets the packet bytes.</summary>
			public Byte[] Packet { get; private set; }
			/// <summary>
			/// Carries the raw bytes that were dropped because they could not be framed or
			/// completed.
			/// </summary>
			internal DataTrashEvent(SingleUsbSocket socket, Byte[] packet) : base(socket) { Packet = packet; }
			/// <summary>Returns a string that represents the current event.</summary>
			/// <returns>A string that represents the current event.</returns>
			public override String ToString() {
				return Strings.WordSequence(
					base.ToString(),
					BitConverter.ToString(Packet)
				);
			}
		}
		/// <summary>A class representing the event of request repeat.</summary>
		public class RequestRepeatEvent : TimeEvent {
			/// <summary>Gets the request message.</summary>
			public RequestMessage Request { get; private set; }
			/// <summary>Gets the repeat counter.</summary>
			public Int32 Counter { get; private set; }
			internal RequestRepeatEvent(SingleUsbSocket socket, RequestMessage request, Int32 counter) : base(socket) { Request = request; Counter = counter; }
			/// <summary>Returns a string that represents the current event.</summary>
			/// <returns>A string that represents the current event.</returns>
			public override String ToString() {
				return Strings.WordSequence(
					base.ToString(),
					Request,
					Counter
				);
			}
		}
		/// <summary>A class representing the event of fragmentation trash.</summary>
		public class FragmentationTrashEvent : TimeEvent {
			/// <summary>Gets the packet bytes.</summary>
			public Byte[] Packet { get; private set; }
			/// <summary>
			/// Carries one buffered fragment that was dropped before its packed response could be
			/// completed.
			/// </summary>
			internal FragmentationTrashEvent(SingleUsbSocket socket, Byte[] packet) : base(socket) { Packet = packet; }
			/// <summary>Returns a string that represents the current event.</summary>
			/// <returns>A string that represents the current event.</returns>
			public override String ToString() {
				return Strings.WordSequence(
					base.ToString(),
					BitConverter.ToString(Packet)
				);
			}
		}
		/// <summary>A class representing the event of address discover.</summary>
		public class AddressDiscoverEvent : TimeEvent {
			/// <summary>Gets the device address.</summary>
			public Byte Address { get; private set; }
			internal AddressDiscoverEvent(SingleUsbSocket socket, Byte address) : base(socket) { Address = address; }
			/// <summary>Returns a string that represents the current event.</summary>
			/// <returns>A string that represents the current event.</returns>
			public override String ToString() {
				return Strings.WordSequence(
					base.ToString(),
					Address
				);
			}
		}
		#endregion
		#region Fields
		/// <summary>
		/// Holds the 0x84/0x85 fragments of one packed response, in arrival order, until the 0x86
		/// fragment arrives.
		/// </summary>
		private List<Byte[]> packets = new List<Byte[]>();						// Fragmentation queue
		/// <summary>
		/// Received bytes past the end of the last decoded frame, kept for the next receive call.
		/// </summary>
		private Byte[] overflow;												// Buffer overflow
		/// <summary>
		/// Null means the module address has not been discovered yet; set only by DiscoverAddress.
		/// </summary>
		private Object address;													// The address value
		/// <summary>
		/// MaxValue means no fragmentation timeout is pending.
		/// </summary>
		private DateTime expiration = DateTime.MaxValue;						// The packet expiration time
		#endregion
		#region Properties
		/// <summary>Gets the module address.</summary>
		public Byte Address {
			get {
				// An inactive port throws InvalidOperationException even if an address was found
				// earlier.
				if (Port.Active) {
					if (address != null) { return Convert.ToByte(address); }
					// Discovery is serialized on the logger object so concurrent readers do not
					// send discovery frames at the same time.
					lock (logger) {
						return DiscoverAddress();
					}
				}
				throw new InvalidOperationException();
			}
		}
		#endregion
		#region Constructors
		/// <summary>Initializes the SingleUsbSocket class instance.</summary>
		/// <param name="port">Reference to a SingleUSB port instance.</param>
		public SingleUsbSocket(SingleUsbPort port) : base(port) {
		}
		#endregion
		#region Overrides
		/// <summary>Called for initialization.</summary>
		protected override void InitializeSocket() {
			// Check port activity
			if (!Port.Active) { Port.Open(); }

			// Reset initialization
			address = null;
		}
		/// <summary>Called for protocol reset.</summary>
		protected override void ResetSocket() {
			// Reset protocol state
			Port.Flush();
			// Pending fragments and leftover bytes belong to the flushed stream and would corrupt
			// the next frame.
			packets.Clear();
			overflow = null;
		}
		/// <summary>Called for single request processing.</summary>
		/// <param name="request">The packet that contains command for module.</param>
		protected override void SendRequest(RequestMessage request) {
			// SingleUSB devices accept requests for unknown address
			if (address == null) { DiscoverAddress(); }

			// Check target address
			if (request.Address != Address) {
				// Only the discovered address is accepted; requests for any other address fail
				// here.
				throw new ErrorInfo(Localizer.GetString(SingleUsbSocketErrorCode.WrongIdentifier, Address, request.Address));
			}

			// Not packing request
			if (request.Data.Length <= MAX_PACKET - 2) {
				// Frame is [count, command, data...], with count covering the command plus data,
				// e.g. 4 data bytes give [5, cmd, d0..d3].
				Byte[] packed = new Byte[request.Data.Length + 2];
				packed[0] = Convert.ToByte(request.Data.Length + 1);
				packed[1] = Convert.ToByte(request.Command);
				Buffer.BlockCopy(request.Data, 0, packed, 2, request.Data.Length);
				(Port as SingleUsbPort).Send(packed);
				return;
			}

			// Packing request
			Int32 offset = 0;
			Byte[] data;
			// Packed layout for 14 data bytes: [15,0x84,cmd,5 bytes], then [9,0x85,6 bytes], then
			// [3,0x86,3 bytes]; the header of each later frame is the number of data bytes still
			// to send.
			do {
				// First packed request
				if (offset == 0) {
					data = new Byte[MAX_PACKET];
					data[0] = Convert.ToByte(request.Data.Length + 1);
					data[1] = 0x84;
					data[2] = Convert.ToByte(request.Command);
					Buffer.BlockCopy(request.Data, offset, data, 3, data.Length - 3);
					offset += data.Length - 3;
				} else if (request.Data.Length - offset > MAX_PACKET - 2) {
					// Next packed request
					data = new Byte[MAX_PACKET];
					data[0] = Convert.ToByte(request.Data.Length - offset);
					data[1] = 0x85;
					Buffer.BlockCopy(request.Data, offset, data, 2, data.Length - 2);
					offset += data.Length - 2;
				} else {
					// Last packed request
					data = new Byte[request.Data.Length - offset + 2];
					data[0] = Convert.ToByte(request.Data.Length - offset);
					data[1] = 0x86;
					Buffer.BlockCopy(request.Data, offset, data, 2, request.Data.Length - offset);
					offset = request.Data.Length;
				}
				(Port as SingleUsbPort).Send(data);
			} while (offset < request.Data.Length);
		}
		/// <summary>Called for single response processing.</summary>
		/// <param name="response">The packet that contains response of module.</param>
		protected override void ReceiveResponse(out ResponseMessage response) {
			// Null is returned when no complete frame is available yet.
			response = null;
			if (address == null) { DiscoverAddress(); }
			// Overcome real fragmentation
			if ((overflow != null) && ValidFragment(overflow, MAX_PACKET)) {
				response = ResponseMessage.Interpret(
					Address,
					(SmpCmdCode)overflow[1],
					overflow,
					2,
					(Int32)overflow[0] - 1
				);
				// Anything past this frame stays in overflow for the next call.
				overflow = (overflow.Length > (Int32)overflow[0] + 1) ? Bytes.Extract(overflow, (Int32)overflow[0] + 1, overflow.Length - (Int32)overflow[0] - 1) : null;
			}
			// Loading one packed response from port
			Byte[] buffer;
			// The read size is reduced by the leftover length, but at least one byte is read,
			// so the combined buffer exceeds MAX_PACKET bytes only if the leftovers already do.
			while ((response == null) && (Port as SingleUsbPort).Receive((overflow != null) ? Math.Max(1, MAX_PACKET - overflow.Length) : MAX_PACKET, out buffer)) {
				// Check for successive fragmentation timeout
				expiration = DateTime.Now.AddSeconds(1);
				// Combining partial packed response
				if (overflow != null) {
					buffer = Bytes.Combine(overflow, buffer);
					overflow = null;
				}
				// Fragmentation diagnostics
				if (ValidFragment(buffer, MAX_PACKET)) {
					// ----------------------------------------------------------------
					// Handling single packed response / first packed request
					if (buffer[1] == 0x84) {
						// A new 0x84 start frame discards any unfinished sequence.
						FlushFragmentation();
						packets.Add(buffer);
						continue;
					}
					// Handling first packed response / later packed request
					if (buffer[1] == 0x85) {
						// The frame continues the sequence only if the previous header minus this
						// header equals the previous frame's payload length (Length - 2), e.g. 15
						// - 9 = 6.
						if ((packets.Count > 0) && ((Int32)packets[packets.Count - 1][0] - buffer[0] == packets[packets.Count - 1].Length - 2)) {
							packets.Add(buffer);
							continue;
						}
						// Restart fragmentation
						packets.Add(buffer);
						// A frame that does not fit is queued and then flushed along with the rest
						// of the broken sequence.
						FlushFragmentation();
						continue;
					}
					// Handling last packed response
					if (buffer[1] == 0x86) {
						if ((packets.Count > 0) && ((Int32)packets[packets.Count - 1][0] - buffer[0] == packets[packets.Count - 1].Length - 2)) {
							// Defraggmentation
							Byte[] uncompressed = new Byte[(Int32)packets[0][0] - 1];
							Int32 offset = packets[0].Length - 3;
							Buffer.BlockCopy(packets[0], 3, uncompressed, 0, offset);
							for (Int32 i = 1; i < packets.Count; ++i) {
								Buffer.BlockCopy(packets[i], 2, uncompressed, offset, packets[i].Length - 2);
								offset += packets[i].Length - 2;
							}
							// Last packed response
							Buffer.BlockCopy(buffer, 2, uncompressed, offset, (Int32)buffer[0]);
							response = ResponseMessage.Interpret(
								Address,
								(SmpCmdCode)packets[0][2],
								uncompressed
							);
							// Trailing bytes are kept only when the read filled all MAX_PACKET
							// bytes; bytes left after a short read are reported as trash.
							overflow = (buffer.Length > (Int32)buffer[0] + 2) ? Bytes.Extract(buffer, (Int32)buffer[0] + 2, buffer.Length - (Int32)buffer[0] - 2) : null;
							if ((overflow != null) && (buffer.Length < MAX_PACKET)) {
								OnDataTrash(new DataTrashEvent(this, overflow));
								overflow = null;
							}
							packets.Clear();
							continue;
						}
						// Restart fragmentation
						packets.Add(buffer);
						FlushFragmentation();
						continue;
					}
					// Handling complete unpacked response
					FlushFragmentation();
					response = ResponseMessage.Interpret(
						Address,
						(SmpCmdCode)buffer[1],
						buffer,
						2,
						(Int32)buffer[0] - 1
					);
					overflow = (buffer.Length > (Int32)buffer[0] + 1) ? Bytes.Extract(buffer, (Int32)buffer[0] + 1, buffer.Length - (Int32)buffer[0] - 1) : null;
					// After a short read, trailing bytes are kept only if they already form a
					// valid frame.
					if ((overflow != null) && (buffer.Length < MAX_PACKET) && !ValidFragment(overflow, MAX_PACKET)) {
						OnDataTrash(new DataTrashEvent(this, overflow));
						overflow = null;
					}
					continue;
				}
				// Trash packet
				OnDataTrash(new DataTrashEvent(this, buffer));
			}
			// Process fragmentation timeout
			if (expiration < DateTime.Now) {
				// No data has arrived for over a second, so the incomplete sequence and leftovers
				// are discarded.
				FlushFragmentation();
				if (overflow != null) {
					OnDataTrash(new DataTrashEvent(this, overflow));
					overflow = null;
				}
				expiration = DateTime.MaxValue;
			}
		}
		/// <summary>Entities to handle trash event.</summary>
		public event Action<DataTrashEvent> OnDataTrash = a => { };
		/// <summary>Called for query command execution.</summary>
		/// <param name="request">The packet that contains command for module.</param>
		/// <param name="response">The packet that contains response of module.</param>
		protected override void QueryCommand(RequestMessage request, out ResponseMessage response) {
			// The whole query gets at most max(Processing, 1000) ms and at most 3 sends.
			DateTime expiration = DateTime.Now;													// The query expiration time
			expiration = expiration.AddMilliseconds(Math.Max(request.Processing, 1000));
			for (Int32 i = 0; (i < 3) && (expiration > DateTime.Now); ++i) {					// Sending request with limited repeating
				Send(request);
				if (i > 0) { OnRequestRepeat(new RequestRepeatEvent(this, request, i)); }
				// Each attempt waits max(Processing, 200*(i+1)) ms; with Processing 0 that is 200,
				// 400 and 600 ms, but the third attempt is cut off by the 1000 ms total.
				DateTime completion = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, (i + 1) * 200));
				while ((completion > DateTime.Now) && (expiration > DateTime.Now)) {
					// Responses that cannot trigger this request are skipped and the wait
					// continues.
					if (Receive(out response) && request.CanTrigger(response)) { return; } // Accepting response
					Thread.Sleep(0);
				}
			}
			// Null signals that all attempts expired without a matching response.
			response = null;
		}
		/// <summary>Entities to handle request repeat event.</summary>
		public event Action<RequestRepeatEvent> OnRequestRepeat = a => { };
		/// <summary>Called for bus members discovering.</summary>
		/// <param name="command">SMP command code.</param>
		/// <returns>The array of address numbers.</returns>
		protected override Byte[] SearchMembers(SmpCmdCode command) {
			if (address == null) { DiscoverAddress(); }
			packets.Clear();
			(Port as SingleUsbPort).Send(new Byte[] { 0x01, Convert.ToByte(command) });
			// Any single byte arriving within 100 ms counts as the one module answering; its
			// content is not checked.
			DateTime expiration = DateTime.Now.AddMilliseconds(100);
			Byte[] response;
			while (expiration > DateTime.Now) {
				Thread.Sleep(1);
				while ((Port as SingleUsbPort).Receive(1, out response)) {
					// The remaining reply is discarded so it is not parsed as a response later.
					Port.Flush();
					overflow = null;
					return new Byte[] { Address }; // Only one device
				}
			}
			// Empty result when nothing answered in time.
			return new Byte[] { };
		}
		#endregion
		#region Methods
		private void FlushFragmentation() {
			while (packets.Count > 0) {
				// Every fragment is reported in order before the queue is emptied.
				OnFragmentationTrash(new FragmentationTrashEvent(this, packets[0])); // Trash packet
				packets.RemoveAt(0);
			}
		}
		#endregion
		#region Events
		/// <summary>Entities to handle fragmentation trash event.</summary>
		public event Action<FragmentationTrashEvent> OnFragmentationTrash = a => { };
		#endregion
		#region Methods
		private Byte DiscoverAddress() {
			try {
				// Up to 3 attempts, each waiting 200 ms for the reply.
				for (Int32 i = 0; i < 3; ++i) {
					Byte[] buffer = new Byte[] { 0x03, 0x82, 0x00, 0x00 };
					Buffer.BlockCopy(BitConverter.GetBytes((UInt16)0x7D88), 0, buffer, 2, 2);
					(Port as SingleUsbPort).Send(buffer);
					// The reply must start with this 5-byte header echoing the request; the
					// address is the byte right after it.
					Byte[] header = new Byte[] { 0x05, buffer[1], buffer[2], buffer[3], 0x01 };
					DateTime expiration = DateTime.Now.AddMilliseconds(200);
					while (expiration > DateTime.Now) {
						if ((Port as SingleUsbPort).Receive(255, out buffer)) {
							// Reads accumulate in overflow, so a reply split across reads is still
							// found.
							overflow = (overflow != null) ? Bytes.Combine(overflow, buffer) : buffer;
							Int32 position = Bytes.Search(overflow, header);
							// The header has not arrived yet, or the address byte after it is
							// still missing.
							if ((position < 0) || (overflow.Length - position <= header.Length)) { continue; }
							address = overflow[position + header.Length];
							do {
								// Cuts the matched reply out of overflow, repeating for any
								// further copies, so leftover bytes are not parsed as a response.
								overflow = (overflow.Length > header.Length + 1) ? Bytes.Combine(Bytes.Extract(overflow, position), Bytes.Extract(overflow, position + header.Length + 1, overflow.Length - position - header.Length - 1)) : null;
								if (overflow == null) { break; }
								position = Bytes.Search(overflow, header);
							} while ((position >= 0) && (overflow.Length - position > header.Length));
							OnAddressDiscover(new AddressDiscoverEvent(this, Convert.ToByte(address)));
							return Convert.ToByte(address);
						}
						Thread.Sleep(1);
					}
				}
			} catch (Exception) {
				// Probably Read-Timeout
			}
			// Exceptions end discovery quietly. Leftovers are kept for later parsing unless they
			// exceed 255 bytes.
			if ((overflow != null) && (overflow.Length > 0xFF)) {
				OnDataTrash(new DataTrashEvent(this, overflow));
				overflow = null;
			}
			// Pauses before throwing so that callers retrying in a loop do not flood the port.
			Thread.Sleep(100);
			throw new ErrorInfo(Localizer.GetString(SingleUsbSocketErrorCode.UnknownIdentifier));
		}
		#endregion
		#region Events
		/// <summary>Entities to handle address discover event.</summary>
		public event Action<AddressDiscoverEvent> OnAddressDiscover = a => { };
		#endregion
		#region Subscribing
		/// <summary>Subscribes event for listener.</summary>
		/// <param name="listener">The listener that subscribes to event.</param>
		public override void Subscribe(IListener listener) {
			// Handlers added here must mirror Unsubscribe exactly, or the listener stays attached.
			base.Subscribe(listener);
			OnDataTrash += listener.OnEvent;
			OnRequestRepeat += listener.OnEvent;
			OnFragmentationTrash += listener.OnEvent;
			OnAddressDiscover += listener.OnEvent;
		}
		/// <summary>Unsubscribes event for listener.</summary>
		/// <param name="listener">The listener that unsubscribes from event.</param>
		public override void Unsubscribe(IListener listener) {
			base.Unsubscribe(listener);
			OnDataTrash -= listener.OnEvent;
			OnRequestRepeat -= listener.OnEvent;
			OnFragmentationTrash -= listener.OnEvent;
			OnAddressDiscover -= listener.OnEvent;
		}
		#endregion
	}
}
