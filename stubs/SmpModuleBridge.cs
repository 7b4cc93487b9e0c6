// Stand-in SMP module on CAN and Profibus: carries the module that stubs/smp_module.py simulates (requests forwarded over its TCP framing) onto the stand-in ports; compiled into the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.IO;

namespace Selvinex.Stubs
{
	/// <summary>
	/// The module's own side of the link to stubs/smp_module.py: whole requests out, whole replies
	/// (address, command, payload) in. The module keeps all state; this only reframes.
	/// </summary>
	public sealed class SmpModuleLink : IDisposable
	{
		private readonly StandInLink link;
		private byte[] pending = new byte[0];

		public SmpModuleLink(int port)
		{
			link = new StandInLink(port);
		}

		public void Request(byte address, byte command, IEnumerable<byte> payload)
		{
			var frame = new byte[] { 5, address, 0, command }.Concat(payload).Concat(new byte[2]).ToArray();
			frame[2] = (byte)(frame.Length - 5);
			ushort crc = 0xFFFF;
			for (int i = 0; i < frame.Length - 2; i++)
			{
				crc ^= frame[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
			}
			BitConverter.GetBytes(crc).CopyTo(frame, frame.Length - 2);
			link.Send(frame);
		}

		/// <summary>The next whole reply, or null while none (or only part of one) has arrived.</summary>
		public Tuple<byte, byte, byte[]> Reply(int wait = 0)
		{
			pending = pending.Concat(link.Take(wait)).ToArray();
			if (pending.Length < 3 || pending.Length < pending[2] + 5)
				return null;
			var reply = Tuple.Create(pending[1], pending[3], pending.Skip(4).Take(pending[2] - 1).ToArray());
			pending = pending.Skip(pending[2] + 5).ToArray();
			return reply;
		}

		/// <summary>A request and its reply payload (null if none came within a second).</summary>
		public byte[] Exchange(byte address, byte command, IEnumerable<byte> payload)
		{
			Request(address, command, payload);
			return Await()?.Item3;
		}

		/// <summary>The next whole reply, waiting up to a second for it.</summary>
		public Tuple<byte, byte, byte[]> Await()
		{
			var end = DateTime.Now.AddSeconds(1);
			Tuple<byte, byte, byte[]> reply;
			while ((reply = Reply(10)) == null && DateTime.Now < end) { }
			return reply;
		}

		public void Dispose()
		{
			link.Dispose();
		}
	}

	/// <summary>
	/// The modules on CAN: requests arrive on 0x500 | address, replies leave on 0x700 | address. A message
	/// with up to six payload bytes is one frame (count of command and payload, command, payload); a longer
	/// one is an initial frame 0x84 (count, marker, command, five bytes), middle frames 0x85 and a final
	/// frame 0x86, each with the count of payload bytes still to come and up to six of them.
	/// </summary>
	public class SmpCanModule : CanDevice, IDisposable
	{
		private readonly SmpModuleLink module;
		private readonly Dictionary<byte, List<byte>> requests = new Dictionary<byte, List<byte>>();
		private readonly Queue<CanFrame> replies = new Queue<CanFrame>();

		public SmpCanModule(int port)
		{
			module = new SmpModuleLink(port);
		}

		public override void Take(CanFrame frame)
		{
			var data = frame.Data;
			if ((frame.Identifier & ~0xFFu) != 0x500 || data.Length < 2)
				return;
			byte address = (byte)frame.Identifier;
			if (data[1] == 0x84)
				requests[address] = data.Skip(2).ToList();
			else if (data[1] == 0x85 && requests.ContainsKey(address))
				requests[address].AddRange(data.Skip(2));
			else if (data[1] == 0x86 && requests.TryGetValue(address, out var request))
			{
				requests.Remove(address);
				request.AddRange(data.Skip(2).Take(data[0]));
				module.Request(address, request[0], request.Skip(1));
			}
			else if (data[1] < 0x84 || data[1] > 0x86)
				module.Request(address, data[1], data.Skip(2).Take(data[0] - 1));
		}

		public override CanFrame Give()
		{
			for (var reply = module.Reply(); reply != null; reply = module.Reply())
			{
				uint id = 0x700u | reply.Item1;
				byte[] payload = reply.Item3;
				int n = payload.Length;
				if (n <= 6)
				{
					replies.Enqueue(new CanFrame(id, new byte[] { (byte)(n + 1), reply.Item2 }.Concat(payload).ToArray()));
					continue;
				}
				replies.Enqueue(new CanFrame(id, new byte[] { (byte)(n + 1), 0x84, reply.Item2 }.Concat(payload.Take(5)).ToArray()));
				for (int i = 5; i < n; i += 6)
					replies.Enqueue(new CanFrame(id, new byte[] { (byte)(n - i), (byte)(n - i > 6 ? 0x85 : 0x86) }.Concat(payload.Skip(i).Take(6)).ToArray()));
			}
			return replies.Count > 0 ? replies.Dequeue() : null;
		}

		public void Dispose()
		{
			module.Dispose();
		}
	}

	/// <summary>
	/// One module as a Profibus slave with an 8-byte output and a 16-byte input image. A changed output
	/// image is a new request: count, command, payload, or a fragment 0x84/0x85/0x86 that the module
	/// acknowledges with FRAG_ACK (0x87) echoing its count. A reply image holds count, command and
	/// payload from byte 0, the position (the float bytes of the module's state) at bytes 10-13, the
	/// state byte at 14 and a counter at 15 that grows with every reply, as far as the payload leaves
	/// them free. A payload of more than 14 bytes goes out as 16-byte fragments, the next one after the
	/// master's FRAG_ACK. The module puts up its next reply once the master has read the current one.
	/// </summary>
	public class SmpProfibusModule : CyclicDevice, IDisposable
	{
		private const byte FRAG_ACK = 0x87;
		private readonly SmpModuleLink module, status;
		private readonly byte address;
		private readonly Queue<byte[]> fragments = new Queue<byte[]>();
		private readonly Queue<Tuple<byte, byte, byte[]>> replies = new Queue<Tuple<byte, byte, byte[]>>();
		private byte[] output, input;
		private List<byte> request;
		private bool fresh;
		private byte counter;

		public SmpProfibusModule(int port, byte address)
		{
			module = new SmpModuleLink(port);
			status = new SmpModuleLink(port);
			this.address = address;
		}

		public override void Output(byte[] data)
		{
			if (output != null && data.SequenceEqual(output))
				return;
			output = data;
			if (data[1] == 0x84)
			{
				request = data.Skip(2).ToList();
				Show(Plain(FRAG_ACK, new[] { data[0] }));
			}
			else if (data[1] == 0x85 && request != null)
			{
				request.AddRange(data.Skip(2));
				Show(Plain(FRAG_ACK, new[] { data[0] }));
			}
			else if (data[1] == 0x86 && request != null)
			{
				request.AddRange(data.Skip(2).Take(data[0]));
				Forward(request[0], request.Skip(1));
				request = null;
			}
			else if (data[1] == FRAG_ACK)
			{
				if (fragments.Count > 0 && data[2] == input[0])
					Show(fragments.Dequeue());
			}
			else if (data[0] > 0)
				Forward(data[1], data.Skip(2).Take(data[0] - 1));
		}

		public override byte[] Input()
		{
			Tuple<byte, byte, byte[]> reply;
			if (!fresh && fragments.Count == 0 && (reply = replies.Count > 0 ? replies.Dequeue() : module.Reply()) != null)
			{
				byte[] payload = reply.Item3;
				int n = payload.Length;
				if (n <= 14)
					Show(Plain(reply.Item2, payload));
				else
				{
					Show(new byte[] { (byte)(n + 1), 0x84, reply.Item2 }.Concat(payload.Take(13)).ToArray());
					for (int i = 13; i < n; i += 14)
						fragments.Enqueue(new byte[] { (byte)(n - i), (byte)(n - i > 14 ? 0x85 : 0x86) }.Concat(payload.Skip(i).Take(14)).Concat(new byte[16]).Take(16).ToArray());
				}
			}
			if (!fresh)
				return null;
			fresh = false;
			return (byte[])input.Clone();
		}

		/// <summary>The module answers within the bus cycle: its reply is there before the next image is read.</summary>
		private void Forward(byte command, IEnumerable<byte> payload)
		{
			module.Request(address, command, payload);
			var reply = module.Await();
			if (reply != null)
				replies.Enqueue(reply);
		}

		private void Show(byte[] image)
		{
			input = image;
			fresh = true;
		}

		private byte[] Plain(byte command, byte[] payload)
		{
			// The module's position and state, from its own GET_STATE (position asked for).
			var state = status.Exchange(address, 0x95, new byte[] { 0, 0, 0, 0, 1 });
			var image = new byte[16];
			if (state != null)
				Array.Copy(state, 0, image, 10, 5);
			image[15] = ++counter;
			image[0] = (byte)(payload.Length + 1);
			image[1] = command;
			payload.CopyTo(image, 2);
			return image;
		}

		public void Dispose()
		{
			module.Dispose();
			status.Dispose();
		}
	}
}
