/*
 * Frames SMP requests onto a CAN port and reassembles replies, keeping one fragment list per
 * module address, taken from the low byte of the CAN identifier. A short message fits one frame: a
 * length byte counting command plus payload, the command, then up to six payload bytes. Longer
 * messages become an initial frame marked 0x84, middle frames marked 0x85 and a final frame marked
 * 0x86. ReceiveResponse drains the port until one reply is complete, reporting unusable frames
 * through OnDataTrash and abandoned fragments through OnFragmentationTrash. QueryCommand and
 * SearchMembers use the same port and buffers.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.SMP
{
	/// <summary>
	/// Defines a SMP socket with a CAN communication port.
	/// </summary>
	public class CanSocket : FragmentationSocket
	{
		/// <summary>
		/// Defines a time event associated with the discarding of an erroneous data frame.
		/// </summary>
		public class DataTrashEvent : TimeEvent
		{
			/// <summary>
			/// Gets the data frame discarded.
			/// </summary>
			public CanFrame Frame { get; private set; }
			/// <summary>
			/// The constructor is internal, so only this assembly creates these events;
			/// ReceiveResponse raises one for each whole frame it cannot use.
			/// </summary>
			internal DataTrashEvent(CanSocket socket, CanFrame frame) : base(socket)
			{ this.Frame = frame; }
			/// <summary>
			/// Returns the textual representation.
			/// </summary>
			/// <returns>The textual representation.</returns>
			public override string ToString()
			{ return Strings.WordSequence(base.ToString(), this.Frame); }
		}

		/// <summary>
		/// Defines a time event associated with the discarding of an erroneous data frame fragment.
		/// </summary>
		public class FragmentationTrashEvent : TimeEvent
		{
			/// <summary>
			/// Gets the data frame fragment discarded.
			/// </summary>
			public CanFrame Frame { get; private set; }
			/// <summary>
			/// One event is raised per buffered fragment, so abandoning a single partial reply can
			/// produce several of these.
			/// </summary>
			internal FragmentationTrashEvent(CanSocket socket, CanFrame frame) : base(socket)
			{ this.Frame = frame; }
			/// <summary>
			/// Returns the textual representation.
			/// </summary>
			/// <returns>The textual representation.</returns>
			public override string ToString()
			{ return Strings.WordSequence(base.ToString(), this.Frame); }
		}

		/// <summary>
		/// Frames are buffered per address, indexed by the identifier's low byte, so replies from
		/// different modules reassemble independently. The constructor fills every slot, so no
		/// entry is null.
		/// </summary>
		private readonly List<CanFrame>[] buffer = new List<CanFrame>[0x100];
		/// <summary>
		/// Single deadline shared by all addresses: each accepted initial or middle fragment pushes
		/// it one second ahead, so traffic from one module also keeps other modules' partial
		/// replies alive. MaxValue means no timeout is pending.
		/// </summary>
		private DateTime expiration = DateTime.MaxValue;
		
		/// <summary>
		/// Occurs when an erroneous data frame is discarded.
		/// </summary>
		public event Action<DataTrashEvent> OnDataTrash = a => { };

		/// <summary>
		/// Occurs when an erroneous data frame fragment is discarded.
		/// </summary>
		public event Action<FragmentationTrashEvent> OnFragmentationTrash = a => { };
		
		/// <summary>
		/// Initializes a new instance of the CanSocket class.
		/// </summary>
		/// <param name="port">Specifies the underlying port instance.</param>
		public CanSocket(CanPort port) : base(port)
		{ for (int i = 0; i < this.buffer.Length; i++) this.buffer[i] = new List<CanFrame>(); }

		/// <summary>
		/// Initializes the underlying data port device in the manner of SMP protocol.
		/// </summary>
		protected override void InitializeSocket()
		{
			// Opens the port only when it is inactive, so an already open port is reused, then
			// passes both identifier ranges to Accept.
			if (!this.Port.Active) this.Port.Open();
			((CanPort)this.Port).Accept(0x0300, 0x03FF);
			((CanPort)this.Port).Accept(0x0700, 0x07FF);
		}

		/// <summary>
		/// Flushes all pending data frames awaiting to be transferred.
		/// </summary>
		protected override void ResetSocket()
		{
			this.Port.Flush();
			// Partial replies are dropped here without raising fragmentation events.
			foreach (var frames in this.buffer) frames.Clear();
		}

		/// <summary>
		/// Transfers a request message in the manner of SMP protocol.
		/// </summary>
		/// <param name="request">Excpects the request object to be transferred.</param>
		protected override void SendRequest(RequestMessage request)
		{
			// The address is ORed into 0x500, so address 0x12 is sent on identifier 0x512. Frames
			// go out in split order, which the receiver's continuity check depends on.
			foreach (var frame in CanSocket.SplitRequest(request, 0x500u | request.Address))
				((CanPort)this.Port).Send(frame);
		}

		/// <summary>
		/// Receives a response message in the manner of SMP protocol.
		/// </summary>
		/// <param name="response">Returns the received response object, or null if no complete response is available.</param>
		protected override void ReceiveResponse(out ResponseMessage response)
		{
			response = null;
			// Stops once one response is complete, leaving later frames queued on the port for the
			// next call.
			while (response == null && ((CanPort)this.Port).Receive(out CanFrame frame))
			{
				if (ValidFragment(frame.Data, CanPort.CAN_FRAME_SIZE))
				{
					// Only the identifier's low byte picks the slot, so identifiers 0x312 and
					// 0x712 share slot 0x12.
					var frames = this.buffer[(byte)frame.Identifier];
					// An initial fragment always restarts reassembly for this address, and any
					// unfinished earlier reply is reported as fragmentation trash.
					if (frame.Data[1] == (byte)SmpCmdCode.FRAG_START)
					{
						// *** LONG/INCOMPLETE - INITIAL FRAME ***
						this.FlushFragmentation(frames);
						frames.Add(frame);
						this.expiration = DateTime.Now.AddSeconds(1);
					}
					else if (frame.Data[1] == (byte)SmpCmdCode.FRAG_MIDDLE)
					{
						// *** LONG/INCOMPLETE - DUMMY FRAME ***
						if (frames.Count > 0 && frames[frames.Count - 1].Data[0] - frame.Data[0] == frames[frames.Count - 1].Data.Length - 2)
						{
							// The previous fragment's count minus this one's must equal the
							// payload bytes the previous fragment carried. Example with 8-byte
							// frames and a 12-byte reply: the initial frame has count 13 and
							// carries 5 bytes, the middle frame has count 7 and carries 6, the
							// final frame has count 1. Then 13-7=6 and 7-1=6.
							frames.Add(frame);
							this.expiration = DateTime.Now.AddSeconds(1);
						}
						else
						{
							// An out-of-sequence fragment is added before the flush, so it is
							// reported together with the fragments it failed to follow.
							frames.Add(frame);
							this.FlushFragmentation(frames);
						}
					}
					else if (frame.Data[1] == (byte)SmpCmdCode.FRAG_END)
					{
						// *** LONG/COMPLETE - FINAL FRAME ***
						if (frames.Count > 0 && frames[frames.Count - 1].Data[0] - frame.Data[0] == frames[frames.Count - 1].Data.Length - 2 && CanSocket.ConsistentFragmentation(frames, frame))
						{
							// The size is the initial frame's count minus the command byte.
							// ConsistentFragmentation has shown the pieces add up to it, so the
							// copies stay in bounds. In the example: 5 bytes from offset 3 of the
							// initial frame, 6 from the middle frame, then 1 from the final frame.
							byte[] data = new byte[frames[0].Data[0] - 1];
							int offset = frames[0].Data.Length - 3;
							Buffer.BlockCopy(frames[0].Data, 3, data, 0, offset);
							for (int i = 1; i < frames.Count; i++)
							{
								Buffer.BlockCopy(frames[i].Data, 2, data, offset, frames[i].Data.Length - 2);
								offset += frames[i].Data.Length - 2;
							}
							Buffer.BlockCopy(frame.Data, 2, data, offset, frame.Data[0]);
							// The command comes from the initial fragment, because middle and
							// final fragments carry none. The buffer is cleared only after a
							// successful assembly.
							response = ResponseMessage.Interpret((byte)frame.Identifier, (SmpCmdCode)frames[0].Data[2], data);
							frames.Clear();
						}
						else
						{
							frames.Add(frame);
							this.FlushFragmentation(frames);
						}
					}
					else
					{
						// *** LONG/COMPLETE - EMPTY PAYLOAD ***
						// *** SHORT/COMPLETE - REGULAR PAYLOAD ***
						FlushFragmentation(frames);
						// Data[0] counts command plus payload: Data[0]=3 means two payload bytes
						// at offsets 2 and 3, so the frame needs at least four bytes. A zero or
						// overlong count is data trash.
						if (frame.Data[0] >= 1 && frame.Data[0] + 1 <= frame.Data.Length)
							response = ResponseMessage.Interpret((byte)frame.Identifier, (SmpCmdCode)frame.Data[1], frame.Data, 2, frame.Data[0] - 1);
						else this.OnDataTrash(new DataTrashEvent(this, frame));
					}
				}
				else this.OnDataTrash(new DataTrashEvent(this, frame));
			}
			// Checked on every call, even one that returned a response; once the deadline has
			// passed, every address is flushed at once.
			if (this.expiration < DateTime.Now)
			{ foreach (var frames in buffer) this.FlushFragmentation(frames); this.expiration = DateTime.MaxValue; }
		}

		/// <summary>
		/// Communicates a request and waits for the according response in the manner of SMP protocol.
		/// </summary>
		/// <param name="request">Provides the request being communicated.</param>
		/// <param name="response">Returns the received response object, or null if none arrived in time.</param>
		protected override void QueryCommand(RequestMessage request, out ResponseMessage response)
		{
			this.Send(request);
			// Waits at least one second, and a larger request.Processing, taken as milliseconds,
			// extends this, e.g. 2500 gives 2.5 s.
			DateTime expiration = DateTime.Now.AddMilliseconds(Math.Max(request.Processing, 1000));
			while (expiration > DateTime.Now)
			{
				// Responses that fail CanTrigger are consumed and dropped by this loop.
				if (this.Receive(out response) && request.CanTrigger(response)) return;
				// Sleep(0) only yields the thread, so the wait is a busy poll.
				System.Threading.Thread.Sleep(0);
			}
			response = null;
		}

		/// <summary>
		/// Seeks for all members found on the communication line in the manner of SMP protocol.
		/// </summary>
		/// <param name="command">Expects the command code associated with linear member search.</param>
		/// <returns>Returns the list of discovered addresses of all found members.</returns>
		protected override byte[] SearchMembers(SmpCmdCode command)
		{
			List<byte> addresses = new List<byte>();
			// Buffered fragments are discarded without fragmentation events.
			foreach (var frames in this.buffer) frames.Clear();
			// A failure to send this first frame is swallowed; the search pauses one second and
			// continues.
			try { ((CanPort)this.Port).Send(new CanFrame(0x000, 0x00)); }
			catch { System.Threading.Thread.Sleep(1000); }
			// The counter is uint because a byte would wrap from 0xFF to 0x00 and never end the
			// loop. All 256 addresses are queried on identifier 0x500 | address.
			for (uint address = 0x00; address <= 0xFF; address++)
				((CanPort)this.Port).Send(new CanFrame(0x500 | address, 0x01, (byte)command));
			DateTime expiration = DateTime.Now.AddSeconds(1);
			while (expiration > DateTime.Now)
			{
				// Replies are collected for one second, and the port is drained roughly every 100
				// ms.
				System.Threading.Thread.Sleep(100);
				while (((CanPort)this.Port).Receive(out CanFrame frame))
				{
					if (CanSocket.ValidFragment(frame.Data, CanPort.CAN_FRAME_SIZE))
					{
						// Any valid frame counts, whatever it contains. Each address is kept once,
						// in order of first reply.
						if (!addresses.Contains((byte)frame.Identifier))
							addresses.Add((byte)frame.Identifier);
					}
				}
			}
			return addresses.ToArray();
		}

		/// <summary>
		/// Reports fragments oldest first, removing each after its event, and always leaves the
		/// list empty.
		/// </summary>
		private void FlushFragmentation(List<CanFrame> frames)
		{ while (frames.Count > 0) { OnFragmentationTrash(new FragmentationTrashEvent(this, frames[0])); frames.RemoveAt(0); } }

		/// <summary>
		/// The caller guarantees frames is non-empty. Each piece must be long enough for its header
		/// bytes, and the final frame's count must fit inside it. The payload carried by all pieces
		/// must equal the initial frame's count minus the command byte.
		/// </summary>
		private static bool ConsistentFragmentation(List<CanFrame> frames, CanFrame frame)
		{
			if (frames[0].Data.Length < 3 || frame.Data.Length < 2 || frame.Data[0] > frame.Data.Length - 2) return false;
			int length = frames[0].Data.Length - 3 + frame.Data[0];
			for (int i = 1; i < frames.Count; i++)
			{
				if (frames[i].Data.Length < 2) return false;
				length += frames[i].Data.Length - 2;
			}
			return length == frames[0].Data[0] - 1;
		}
		
		/// <summary>
		/// Subscribes listener functions to events invoked by core dispatcher.
		/// </summary>
		/// <param name="listener">Expects the object context to be invoked on listener function.</param>
		public override void Subscribe(IListener listener)
		{
			// Listeners receive the base events plus both trash events. The events start with an
			// empty handler, so raising them never needs a null check.
			base.Subscribe(listener);
			this.OnDataTrash += listener.OnEvent;
			this.OnFragmentationTrash += listener.OnEvent;
		}

		/// <summary>
		/// Unsubscribes listener functions bound to events invoked by core dispatcher.
		/// </summary>
		/// <param name="listener">Expects the object context to be invoked on listener function.</param>
		public override void Unsubscribe(IListener listener)
		{
			// Removes exactly the handlers Subscribe added; the empty initial handler stays in
			// place.
			base.Unsubscribe(listener);
			this.OnDataTrash -= listener.OnEvent;
			this.OnFragmentationTrash -= listener.OnEvent;
		}
		
		/// <summary>
		/// Splits a request into logical data frames in the manner of SMP protocol.
		/// </summary>
		/// <param name="request">Expects the request to be splitted.</param>
		/// <param name="identifier">Expects the address as identifier of the data frame.</param>
		/// <returns>Returns the logical data frames split.</returns>
		public static CanFrame[] SplitRequest(RequestMessage request, uint identifier)
		{
			List<CanFrame> frames = new List<CanFrame>();
			// Up to six payload bytes fit one frame with the length and command bytes; a 2-byte
			// payload gives a 4-byte frame with count 3.
			if (request.Data.Length <= 0x06)
			{
				// *** SHORT MESSAGE ***
				CanFrame frame = new CanFrame((uint)identifier, request.Data.Length + 2);
				frame.Data[0] = (byte)(request.Data.Length + 1);
				frame.Data[1] = (byte)request.Command;
				Buffer.BlockCopy(request.Data, 0, frame.Data, 2, request.Data.Length);
				frames.Add(frame);
			}
			else
			{
				// *** LONG MESSAGE ***
				int offset = 0x00;
				do
				{
					CanFrame frame;
					if (offset == 0x00)
					{
						// *** INITIAL FRAME ***
						frame = new CanFrame(identifier, CanPort.CAN_FRAME_SIZE);
						// The initial frame's count includes the command byte, which the receiver
						// subtracts again when sizing its buffer.
						frame.Data[0] = (byte)(request.Data.Length + 1);
						frame.Data[1] = (byte)SmpCmdCode.FRAG_START;
						frame.Data[2] = (byte)request.Command;
						Buffer.BlockCopy(request.Data, offset, frame.Data, 3, frame.Data.Length - 3);
						offset += frame.Data.Length - 3;
					}
					else if (request.Data.Length - offset > 0x06)
					{
						// *** DUMMY FRAME ***
						frame = new CanFrame(identifier, CanPort.CAN_FRAME_SIZE);
						// A middle frame counts the bytes still to send, starting with its own,
						// and carries no command byte.
						frame.Data[0] = (byte)(request.Data.Length - offset);
						frame.Data[1] = (byte)SmpCmdCode.FRAG_MIDDLE;
						Buffer.BlockCopy(request.Data, offset, frame.Data, 2, frame.Data.Length - 2);
						offset += frame.Data.Length - 2;
					}
					else
					{
						// *** FINAL FRAME ***
						frame = new CanFrame(identifier, request.Data.Length - offset + 2);
						frame.Data[0] = (byte)(request.Data.Length - offset);
						frame.Data[1] = (byte)SmpCmdCode.FRAG_END;
						Buffer.BlockCopy(request.Data, offset, frame.Data, 2, request.Data.Length - offset);
						// Setting offset to the full length ends the do-while after the final
						// frame.
						offset = request.Data.Length;
					}
					frames.Add(frame);
				}
				while (offset < request.Data.Length);
			}
			return frames.ToArray();
		}
	}
}
