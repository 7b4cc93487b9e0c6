// Stand-in IXTEREN gripper on CAN, Profibus and IO-Link: carries the project's in-memory gripper (VirtualSocket, loaded from a parameter set) onto the stand-in ports as the gripper's CAN service, fieldbus slave and IO-Link device; compiled into the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Selvinex.IO;
using Selvinex.IXTEREN;

namespace Selvinex.Stubs
{
	/// <summary>
	/// The gripper's parameters by code, as raw bytes in the gripper's byte order. All state stays in
	/// the gripper; a refused read or write throws. Writes go to the gripper's device side as they
	/// arrive: its caller-side WriteParameter would add the authority bits of a port once more.
	/// </summary>
	public class GripperParameters
	{
		public IxterenSocket Gripper { get; private set; }

		public GripperParameters(IxterenSocket gripper)
		{
			Gripper = gripper;
		}

		public byte[] Read(ushort code) => Gripper.ReadParameter((IxterenParameterCode)code).Data;

		public void Write(ushort code, byte[] data)
		{
			var parameter = Gripper.CreateParameter((IxterenParameterCode)code);
			parameter.Data = data;
			try
			{
				typeof(IxterenSocket).GetMethod("WriteParameterCustom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Gripper, new object[] { parameter });
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}
	}

	/// <summary>
	/// The gripper's CAN parameter service. A request (0x207) with first word 0 is answered by an
	/// information frame (0x440) with the parameter count at bytes 2-3, one with first word 1 by one
	/// descriptor frame per parameter (code, element count at bytes 2-3 and 4-5, SMP data type, read and
	/// write level as nibbles), one with first word 3 and a code at bytes 2-3 by an information frame with
	/// the code and the value length, then the value in 8-byte frames (0x441). A change frame (0x206: code,
	/// type, bytes remaining, up to four bytes) is echoed as confirmation (0x404), the last one only if the
	/// gripper took the value; ctrl_authority writes are not confirmed.
	/// </summary>
	public class GripperCanService : CanDevice
	{
		private readonly GripperParameters gripper;
		private readonly Queue<CanFrame> frames = new Queue<CanFrame>();
		private List<byte> change;

		public GripperCanService(GripperParameters gripper)
		{
			this.gripper = gripper;
		}

		public override void Take(CanFrame frame)
		{
			var data = frame.Data;
			if (frame.Identifier == 0x207 && data.Length == 8)
			{
				var parameters = gripper.Gripper.CreateParameters();
				ushort what = BitConverter.ToUInt16(data, 0), code = BitConverter.ToUInt16(data, 2);
				if (what == 0)
					Information(0, parameters.Length);
				else if (what == 1)
					foreach (var descriptor in parameters.Select(p => p.Descriptor))
					{
						var count = BitConverter.GetBytes((ushort)descriptor.Elements[0].Quantity);
						frames.Enqueue(new CanFrame(0x440, BitConverter.GetBytes((ushort)descriptor.Code).Concat(count).Concat(count)
							.Concat(new[] { (byte)Ixteren.ConvertDataType(descriptor.Elements[0].Type), (byte)((int)descriptor.Read << 4 | (int)descriptor.Write) }).ToArray()));
					}
				else if (what == 3)
				{
					byte[] value;
					try { value = gripper.Read(code); }
					catch (Exception) { return; }
					Information(code, value.Length);
					for (int i = 0; i < value.Length; i += 8)
						frames.Enqueue(new CanFrame(0x441, value.Skip(i).Concat(new byte[8]).Take(8).ToArray()));
				}
			}
			else if (frame.Identifier == 0x206 && data.Length == 8)
			{
				ushort code = BitConverter.ToUInt16(data, 0);
				change = change ?? new List<byte>();
				change.AddRange(data.Skip(4).Take(Math.Min((int)data[3], 4)));
				if (data[3] <= 4)
				{
					var value = change.ToArray();
					change = null;
					try { gripper.Write(code, value); }
					catch (Exception) { return; }
				}
				if (code != (ushort)IxterenParameterCode.ctrl_authority)
					frames.Enqueue(new CanFrame(0x404, data));
			}
		}

		private void Information(int code, int length)
		{
			frames.Enqueue(new CanFrame(0x440, BitConverter.GetBytes((ushort)code).Concat(BitConverter.GetBytes((ushort)length)).Concat(new byte[4]).ToArray()));
		}

		public override CanFrame Give() => frames.Count > 0 ? frames.Dequeue() : null;
	}

	/// <summary>
	/// The gripper as a fieldbus slave: the output image is its control (plc_sync_output), the input image
	/// its status (plc_sync_input, reported when it changed), acyclic records are its parameters by code.
	/// </summary>
	public class GripperBusSlave : CyclicDevice
	{
		private readonly GripperParameters gripper;
		private byte[] input;

		public GripperBusSlave(GripperParameters gripper)
		{
			this.gripper = gripper;
		}

		public override void Output(byte[] data) => gripper.Write((ushort)IxterenParameterCode.plc_sync_output, data);

		public override byte[] Input()
		{
			var status = gripper.Read((ushort)IxterenParameterCode.plc_sync_input);
			if (input != null && status.SequenceEqual(input))
				return null;
			return input = status;
		}

		public override byte[] Read(ushort index, byte length) => gripper.Read(index).Take(length).ToArray();

		public override void Write(ushort index, byte[] data) => gripper.Write(index, data);
	}

	/// <summary>
	/// An IO-Link port with the gripper as its device: process data out is the control, process data in
	/// the status (reported when it changed), the ISDU index is the parameter code.
	/// </summary>
	public class GripperIolinkPort : IolinkPort
	{
		private readonly GripperBusSlave device;

		public GripperIolinkPort(string channel, GripperParameters gripper) : base(CommunicationPortInterfaceVendor.Simulation, channel)
		{
			device = new GripperBusSlave(gripper);
		}

		protected override void OpenPort() { }

		protected override void ClosePort() { }

		protected override void FlushPort() { }

		protected override void SendData(byte[] data) => device.Output(data);

		protected override void ReceiveData(out byte[] data, out IolinkPortEventInfo info)
		{
			info = null;
			data = device.Input();
		}

		protected override void WriteData(ushort index, byte subindex, byte[] data) => device.Write(index, data);

		protected override byte[] ReadData(ushort index, byte subindex) => device.Read(index, byte.MaxValue);
	}
}
