// Stand-in CAN port: a simulated bus that hands each sent frame to the stand-in devices on it and delivers their frames; compiled into the tests.
using System.Collections.Generic;
using Selvinex.IO;

namespace Selvinex.Stubs
{
	/// <summary>
	/// A device on the stand-in bus: takes every frame sent and gives its own frames one by one (null: none).
	/// </summary>
	public abstract class CanDevice
	{
		public abstract void Take(CanFrame frame);
		public abstract CanFrame Give();
	}

	/// <summary>
	/// Like a real adapter, the port lets no frame in until identifier windows are accepted, keeps the
	/// frames of the open port in arrival order and drops them on flush.
	/// </summary>
	public class CanBusPort : CanPort
	{
		private readonly CanDevice[] devices;
		private readonly List<uint[]> windows = new List<uint[]>();
		private readonly Queue<CanFrame> incoming = new Queue<CanFrame>();

		public CanBusPort(string channel, params CanDevice[] devices)
			: base(CommunicationPortInterfaceVendor.Simulation, channel, CanPortBaudRate.KBaud500)
		{
			this.devices = devices;
		}

		protected override void OpenCan()
		{
			windows.Clear();
			incoming.Clear();
		}

		protected override void ClosePort() { }

		protected override void FlushPort()
		{
			Collect();
			incoming.Clear();
		}

		protected override void SendFrame(CanFrame frame)
		{
			foreach (var device in devices)
				device.Take(frame);
		}

		protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
		{
			Collect();
			frame = incoming.Count > 0 ? incoming.Dequeue() : null;
		}

		protected override void AcceptRange(uint first, uint last)
		{
			windows.Add(new[] { first, last });
		}

		private void Collect()
		{
			foreach (var device in devices)
				for (var frame = device.Give(); frame != null; frame = device.Give())
					if (windows.Exists(w => w[0] <= frame.Identifier && frame.Identifier <= w[1]))
						incoming.Enqueue(frame);
		}
	}
}
