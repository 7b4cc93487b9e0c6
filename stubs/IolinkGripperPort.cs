// Stand-in IO-Link port with a simulated gripper behind it (ISDU parameters, cyclic process data); compiled into the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Selvinex.IO;
using Selvinex.IOL;
using Selvinex.SMP;

namespace Selvinex.Stubs
{
	/// <summary>
	/// The gripper moves its jaws between 0 and the maximal stroke at SPEED mm/s as time passes between
	/// polls. A command runs on the rising edge of the Release bit of the 8-byte output frame; fast stop
	/// (command 0) acts at once; outside the operational state only acknowledge runs. The 8-byte input frame carries the state (Error while a fault is
	/// pending, MaintenanceRequired once the grip cycles reach the maintenance interval, else
	/// Operational), the flags, the taught workpieces met and the position. A fault is also reported
	/// once as a device error event.
	/// </summary>
	public class IolinkGripperPort : IolinkPort
	{
		public const float SPEED = 100f;
		public const float STROKE = 10f;

		/// <summary>Where a grip towards it meets a part, or null with no part between the jaws.</summary>
		public float? Part { get; set; }

		private class Parameter
		{
			public byte[] Data;
			public bool Writable;
			public int MaxLength;
		}

		private readonly Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
		private readonly Stopwatch clock = Stopwatch.StartNew();
		private double time;
		private float position, target;
		private Action arrive;
		private bool referenced, success, blocked, endStop, release;
		private byte workpieces;
		private SmpErrorCode error, lastError;
		private ushort errors;
		private uint cycles, impulses;
		private IolinkPortEventInfo notice;

		public IolinkGripperPort(string channel) : base(CommunicationPortInterfaceVendor.Simulation, channel)
		{
			Define(IolIsduCode.VendorName, "Selvinex");
			Define(IolIsduCode.VendorText, "Gripper stand-in");
			Define(IolIsduCode.ProductName, "IOL gripper");
			Define(IolIsduCode.ProductId, "IOL-SIM");
			Define(IolIsduCode.ProductText, "Simulated IO-Link gripper");
			Define(IolIsduCode.SerialNumber, "00000001");
			Define(IolIsduCode.HardwareVersion, "1.0");
			Define(IolIsduCode.FirmwareVersion, "1.0.0");
			Define(IolIsduCode.FirmwareTechnosoft, "0");
			Define(IolIsduCode.ApplicationSpecificTag, string.Empty, true, 32);
			Define(IolIsduCode.CurrentVoltage, BigEndian(BitConverter.GetBytes(24f)));
			Define(IolIsduCode.CurrentTemperature, BigEndian(BitConverter.GetBytes(25f)));
			Define(IolIsduCode.HardwareSwitch1, new byte[1]);
			Define(IolIsduCode.HardwareSwitch2, new byte[1]);
			Define(IolIsduCode.DeviceAccessLocks, BitConverter.GetBytes((ushort)IolWriteLock.None), true);
			Define(IolIsduCode.MaintananceCounterInterval, BigEndian(BitConverter.GetBytes(1000000)), true);
			Define(IolIsduCode.ReferenceMode, new[] { (byte)IolGripMode.Outwards }, true);
			Define(IolIsduCode.MaximalStroke, BigEndian(BitConverter.GetBytes(STROKE)));
			for (int i = 0; i < 8; i++)
			{
				Define((IolIsduCode)(0x6501 + i * 0x100), new byte[4], true);
				Define((IolIsduCode)(0x6502 + i * 0x100), new byte[4], true);
				Define((IolIsduCode)(0x6503 + i * 0x100), new byte[1], true);
				Define((IolIsduCode)(0x6504 + i * 0x100), new byte[1], true);
			}
		}

		private void Define(IolIsduCode code, string text, bool writable = false, int max = 63)
		{
			parameters[(int)code] = new Parameter { Data = Encoding.ASCII.GetBytes(text), Writable = writable, MaxLength = max };
		}

		private void Define(IolIsduCode code, byte[] data, bool writable = false)
		{
			parameters[(int)code] = new Parameter { Data = data, Writable = writable, MaxLength = -data.Length };
		}

		private static byte[] BigEndian(byte[] data)
		{
			Array.Reverse(data);
			return data;
		}

		private float Float(IolIsduCode code) => BitConverter.ToSingle(BigEndian((byte[])parameters[(int)code].Data.Clone()), 0);

		private int Maintenance => BitConverter.ToInt32(BigEndian((byte[])parameters[(int)IolIsduCode.MaintananceCounterInterval].Data.Clone()), 0) - (int)cycles;

		protected override void OpenPort() { }

		protected override void ClosePort() { }

		protected override void SendData(byte[] data)
		{
			if (data.Length != IolSocketInput.DATA_LENGTH) throw new ArgumentException("process data length");
			Update();
			var command = (IolCyclicCommand)(data[0] & 0x7F);
			bool edge = (data[0] & 0x80) != 0 && !release;
			release = (data[0] & 0x80) != 0;
			if (command == IolCyclicCommand.FastStop || command == IolCyclicCommand.Stop && edge)
			{
				arrive = null;
				success = command == IolCyclicCommand.Stop;
			}
			else if (edge)
			{
				Execute(command, (data[1] & 0x1) != 0, BitConverter.ToSingle(BigEndian(data.Skip(4).ToArray()), 0));
			}
		}

		private void Execute(IolCyclicCommand command, bool inwards, float value)
		{
			impulses++;
			success = blocked = endStop = false;
			workpieces = 0;
			if (command == IolCyclicCommand.Acknowlege)
			{
				error = SmpErrorCode.NO_ERROR;
				success = true;
				return;
			}
			if (State != IolCyclicState.Operational) return;
			if (command == IolCyclicCommand.Reference)
			{
				float end = parameters[(int)IolIsduCode.ReferenceMode].Data[0] == (byte)IolGripMode.Inwards ? 0 : STROKE;
				Move(end, () => { referenced = success = blocked = endStop = true; });
				return;
			}
			if (!referenced)
			{
				Fault(SmpErrorCode.INFO_NOT_REFERENCED);
				return;
			}
			switch (command)
			{
				case IolCyclicCommand.Stroke:
					Move(position < STROKE / 2 ? STROKE : 0, () => { success = blocked = endStop = true; });
					break;
				case IolCyclicCommand.AbsolutePosition:
				case IolCyclicCommand.RelativePosition:
					float goal = command == IolCyclicCommand.RelativePosition ? position + value : value;
					if (goal < 0) Fault(SmpErrorCode.ERROR_SOFT_LOW);
					else if (goal > STROKE) Fault(SmpErrorCode.ERROR_SOFT_HIGH);
					else Move(goal, () => { success = true; });
					break;
				case IolCyclicCommand.Grip:
					float stop = inwards ? 0 : STROKE;
					if (Part is float part && (inwards ? part <= position && part > 0 : part >= position && part < STROKE))
					{
						Move(part, () => { success = blocked = true; cycles++; workpieces = Taught(part); });
					}
					else
					{
						Move(stop, () => { blocked = endStop = true; });
					}
					break;
			}
		}

		/// <summary>The bits of the taught workpieces whose desired position, within its tolerance, holds the grip position.</summary>
		private byte Taught(float at)
		{
			byte bits = 0;
			for (int i = 0; i < 8; i++)
			{
				float desired = Float((IolIsduCode)(0x6501 + i * 0x100)), tolerance = Float((IolIsduCode)(0x6502 + i * 0x100));
				if (tolerance > 0 && Math.Abs(at - desired) <= tolerance) bits |= (byte)(1 << i);
			}
			return bits;
		}

		private void Move(float goal, Action done)
		{
			target = goal;
			arrive = done;
		}

		private void Fault(SmpErrorCode code)
		{
			arrive = null;
			error = lastError = code;
			errors++;
			notice = new IolinkPortEventInfo((ushort)code, IolinkPortEventInstance.Application, IolinkPortEventSource.Device, IolinkPortEventType.Error, IolinkPortEventMode.Appears);
		}

		/// <summary>Moves the jaws by the time passed since the last call.</summary>
		private void Update()
		{
			double now = clock.Elapsed.TotalSeconds, step = (now - time) * SPEED;
			time = now;
			if (arrive == null) return;
			if (Math.Abs(target - position) > step)
			{
				position += (float)(Math.Sign(target - position) * step);
				return;
			}
			position = target;
			var done = arrive;
			arrive = null;
			done();
		}

		private IolCyclicState State => error != SmpErrorCode.NO_ERROR ? IolCyclicState.Error : Maintenance <= 0 ? IolCyclicState.MaintenanceRequired : IolCyclicState.Operational;

		protected override void ReceiveData(out byte[] data, out IolinkPortEventInfo info)
		{
			Update();
			data = new byte[IolSocketInput.DATA_LENGTH];
			data[0] = (byte)((int)State | (release ? 0x80 : 0) | (blocked ? 0x40 : 0) | (endStop ? 0x20 : 0) | (success ? 0x10 : 0) | (referenced ? 0x08 : 0));
			data[1] = workpieces;
			data[2] = (byte)(parameters[(int)IolIsduCode.HardwareSwitch1].Data[0] | parameters[(int)IolIsduCode.HardwareSwitch2].Data[0] << 1);
			Buffer.BlockCopy(BigEndian(BitConverter.GetBytes(position)), 0, data, 4, 4);
			info = notice;
			notice = null;
		}

		protected override byte[] ReadData(ushort index, byte subindex)
		{
			Update();
			switch ((IolIsduCode)(index << 8 | subindex))
			{
				case IolIsduCode.CurrentPosition: return BigEndian(BitConverter.GetBytes(position));
				case IolIsduCode.InstantCurrent: return BigEndian(BitConverter.GetBytes(arrive != null ? 0.5f : 0f));
				case IolIsduCode.DeviceStatus: return new[] { (byte)(error != SmpErrorCode.NO_ERROR ? IolDeviceStatus.Error : State == IolCyclicState.MaintenanceRequired ? IolDeviceStatus.MaintenancePending : IolDeviceStatus.Ok) };
				case IolIsduCode.DetailledDeviceStatusAll: return new byte[] { 0, 0, (byte)error }.Concat(new byte[9]).ToArray();
				case IolIsduCode.DetailledDeviceStatus1: return new byte[] { 0, 0, (byte)error };
				case IolIsduCode.DetailledDeviceStatus2:
				case IolIsduCode.DetailledDeviceStatus3:
				case IolIsduCode.DetailledDeviceStatus4: return new byte[3];
				case IolIsduCode.LastError: return new[] { (byte)lastError };
				case IolIsduCode.ErrorCounter: return BigEndian(BitConverter.GetBytes(errors));
				case IolIsduCode.CycleCounter: return BigEndian(BitConverter.GetBytes(cycles));
				case IolIsduCode.ImpulseCounter: return BigEndian(BitConverter.GetBytes(impulses));
				case IolIsduCode.MaintenanceCounter: return BigEndian(BitConverter.GetBytes(Maintenance));
			}
			if (!parameters.TryGetValue(index << 8 | subindex, out var parameter)) throw new InvalidOperationException($"ISDU index {index:X} subindex {subindex} not supported");
			return (byte[])parameter.Data.Clone();
		}

		protected override void WriteData(ushort index, byte subindex, byte[] data)
		{
			int code = index << 8 | subindex;
			if (!parameters.TryGetValue(code, out var parameter) || !parameter.Writable) throw new InvalidOperationException($"ISDU index {index:X} subindex {subindex} not writable");
			if (code != (int)IolIsduCode.DeviceAccessLocks && (BitConverter.ToUInt16(parameters[(int)IolIsduCode.DeviceAccessLocks].Data, 0) & (ushort)IolWriteLock.ParameterWriteAccess) != 0) throw new InvalidOperationException("parameter write access locked");
			if (parameter.MaxLength < 0 ? data.Length != -parameter.MaxLength : data.Length > parameter.MaxLength) throw new InvalidOperationException("ISDU data length");
			parameter.Data = (byte[])data.Clone();
		}
	}
}
