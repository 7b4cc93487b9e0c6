// Stand-in flash bootloader on CAN and Profibus: carries the bootloader that stubs/bootloader.py simulates (its byte stream over TCP) onto the stand-in ports; compiled into the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.Flash;
using Selvinex.IO;

namespace Selvinex.Stubs
{
	/// <summary>
	/// The bootloader on CAN: the data bytes of the frames on one identifier are its input stream, its
	/// answer goes out in frames of up to 8 bytes on the other identifier.
	/// </summary>
	public class BootloaderCan : CanDevice, IDisposable
	{
		private readonly StandInLink link;
		private readonly uint listen, answer;
		private readonly Queue<CanFrame> frames = new Queue<CanFrame>();

		public BootloaderCan(int port, uint listen, uint answer)
		{
			link = new StandInLink(port);
			this.listen = listen;
			this.answer = answer;
		}

		public override void Take(CanFrame frame)
		{
			if (frame.Identifier == listen)
				link.Send(frame.Data);
		}

		public override CanFrame Give()
		{
			var data = link.Take();
			for (int i = 0; i < data.Length; i += 8)
				frames.Enqueue(new CanFrame(answer, data, i, Math.Min(8, data.Length - i)));
			return frames.Count > 0 ? frames.Dequeue() : null;
		}

		public void Dispose()
		{
			link.Dispose();
		}
	}

	/// <summary>
	/// The bootloader behind a Profibus box (8-byte output and input images). An output image with a new
	/// counter in its last two bytes hands the bytes before it to the bootloader, but only the message's own:
	/// the master zero pads a message's last image and sends no length, so the box takes the lengths from the
	/// bootloader's 12-byte headers (a Program's data words and CRC follow its header), and an image of
	/// 0x12 0x34 and zeros between messages is the two-byte resynchronisation. The box answers each such
	/// image, and then puts up the rest of the bootloader's answer, six bytes at a time (zero padded), each
	/// time the master has read the image before: the input image is those six bytes and the box's own
	/// counter, so each new image differs from the last.
	/// </summary>
	public class BootloaderBox : CyclicDevice, IDisposable
	{
		private readonly StandInLink link;
		private byte[] output, pending = new byte[0], header = new byte[0];
		private int remaining;
		private bool owed;
		private ushort counter;

		public BootloaderBox(int port)
		{
			link = new StandInLink(port);
		}

		public override void Output(byte[] data)
		{
			if (output != null && BitConverter.ToUInt16(data, data.Length - 2) == BitConverter.ToUInt16(output, output.Length - 2))
				return;
			output = data;
			var message = data.Take(data.Length - 2).ToArray();
			if (remaining > 0)
				remaining -= (message = message.Take(remaining).ToArray()).Length;
			else if (header.Length == 0 && message.SequenceEqual(new byte[] { 0x12, 0x34, 0, 0, 0, 0 }))
				message = message.Take(2).ToArray();
			else if ((header = header.Concat(message).ToArray()).Length == 12)
			{
				if (BitConverter.ToUInt16(header, 8) == (ushort)CommandHeaderFlashCode.Program)
					remaining = BitConverter.ToUInt16(header, 4) * 2 + 2;
				header = new byte[0];
			}
			link.Send(message);
			owed = true;
		}

		public override byte[] Input()
		{
			pending = pending.Concat(link.Take()).ToArray();
			if (pending.Length > 0 && pending.Length < 6)
				pending = pending.Concat(link.Take(20)).ToArray();
			if (!owed && pending.Length == 0)
				return null;
			owed = false;
			var image = pending.Concat(new byte[6]).Take(6).Concat(BitConverter.GetBytes(++counter)).ToArray();
			pending = pending.Skip(6).ToArray();
			return image;
		}

		public void Dispose()
		{
			link.Dispose();
		}
	}
}
