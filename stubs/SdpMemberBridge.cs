// Stand-in SDP member: the module that stubs/smp_module.py simulates, as a slave with the SDP images (24-byte output, 18-byte input) and acyclic parameter records; compiled into the tests.
using System;
using System.Linq;
using Selvinex.SMP;

namespace Selvinex.Stubs
{
	/// <summary>
	/// Cyclic output: control word (little endian), a byte, the digital outputs, then position, velocity,
	/// current, acceleration and jerk as big-endian floats. An output whose signal bits (A, B) changed is a
	/// new command: without DeactivateFastStop the module stops fast, else QuitError acknowledges,
	/// ExecuteReference references and MoveToPosition moves. Cyclic input: status word (the signal bits of
	/// the last command, Referenced, Error or Operational), motion, digitals, position, velocity and current
	/// (big-endian floats, from the module's GET_STATE) and the error code; it is reported when it changed.
	/// Acyclic records sit at 0x100 plus the low byte of the parameter code (0x7Dxx): type, read and write
	/// level (not known over SMP: 0), length, minimum and maximum (0), then a numeric value as a big-endian
	/// float or the raw bytes. Writing the User record changes the user with the password; the status word
	/// (StatusWord) reads as the cyclic one.
	/// </summary>
	public class SdpModuleMember : CyclicDevice, IDisposable
	{
		private readonly SmpModuleLink module;
		private readonly byte address;
		private byte[] input;
		private int signals = -1;
		private ushort status;

		public SdpModuleMember(int port, byte address)
		{
			module = new SmpModuleLink(port);
			this.address = address;
		}

		public override void Output(byte[] data)
		{
			var control = BitConverter.ToUInt16(data, 0);
			if ((control & 3) == signals)
				return;
			signals = control & 3;
			if ((control & 0x8000) == 0)
				module.Exchange(address, 0x90, new byte[0]);
			else
			{
				if ((control & 0x2000) != 0)
					module.Exchange(address, 0x8B, new byte[0]);
				if ((control & 0x0200) != 0)
					module.Exchange(address, 0x92, new byte[0]);
				if ((control & 0x0040) != 0)
					module.Exchange(address, 0xB0, data.Skip(4).Take(4).Reverse());
			}
		}

		public override byte[] Input()
		{
			var state = module.Exchange(address, 0x95, new byte[] { 0, 0, 0, 0, 7 });
			if (state == null || state.Length != 14)
				return null;
			status = (ushort)(Math.Max(signals, 0) | ((state[12] & 1) != 0 ? 0x1000 : 0) | (state[13] != 0 ? 0x8000 : 0x0040));
			var image = BitConverter.GetBytes(status).Concat(new byte[2])
				.Concat(state.Take(4).Reverse()).Concat(state.Skip(4).Take(4).Reverse()).Concat(state.Skip(8).Take(4).Reverse())
				.Concat(new byte[] { state[13], 0 }).ToArray();
			if (input != null && image.SequenceEqual(input))
				return null;
			input = image;
			return (byte[])image.Clone();
		}

		public override byte[] Read(ushort index, byte length)
		{
			var code = (SmpAdiParamCode)(0x7D00 | (index & 0xFF));
			byte type;
			byte[] value;
			if (code == SmpAdiParamCode.StatusWord)
			{
				type = (byte)SmpDataType.DT_UINT16;
				value = BitConverter.GetBytes(status);
			}
			else
			{
				var reply = module.Exchange(address, 0x82, BitConverter.GetBytes((ushort)code));
				if (reply == null || reply.Length < 4)
					throw new InvalidOperationException($"record 0x{index:X} refused");
				type = reply[2];
				value = reply.Skip(reply.Length - 3 == Size(type) ? 3 : 4).ToArray();
			}
			float number = 0;
			bool numeric = Size(type) > 0 && Size(type) <= 4;
			if (numeric)
			{
				var v = value.Concat(new byte[4]).ToArray();
				var t = (SmpDataType)type;
				number = t == SmpDataType.DT_FLOAT ? BitConverter.ToSingle(v, 0) : t == SmpDataType.DT_INT8 ? (sbyte)v[0]
					: t == SmpDataType.DT_INT16 ? BitConverter.ToInt16(v, 0) : t == SmpDataType.DT_INT32 ? BitConverter.ToInt32(v, 0)
					: (float)BitConverter.ToUInt32(v, 0);
				value = BitConverter.GetBytes(number).Reverse().ToArray();
			}
			return new byte[] { type, 0, 0, (byte)value.Length }.Concat(new byte[8]).Concat(value).Take(length).ToArray();
		}

		public override void Write(ushort index, byte[] data)
		{
			var code = (ushort)(0x7D00 | (index & 0xFF));
			byte type = data[0];
			var value = data.Skip(2).Take(data[1]).ToArray();
			byte[] reply;
			if (code == (ushort)SmpAdiParamCode.User)
				reply = module.Exchange(address, 0xE3, value);
			else
			{
				if (Size(type) > 0 && Size(type) <= 4 && value.Length == 4)
				{
					float number = BitConverter.ToSingle(value.Reverse().ToArray(), 0);
					var t = (SmpDataType)type;
					value = t == SmpDataType.DT_FLOAT ? BitConverter.GetBytes(number)
						: t == SmpDataType.DT_INT8 || t == SmpDataType.DT_INT16 || t == SmpDataType.DT_INT32 ? BitConverter.GetBytes((int)number)
						: BitConverter.GetBytes((uint)number);
					value = value.Take(Size(type)).ToArray();
				}
				else
					value = new[] { (byte)value.Length }.Concat(value).ToArray();
				reply = module.Exchange(address, 0x83, BitConverter.GetBytes(code).Concat(new[] { type }).Concat(value));
			}
			if (reply == null || reply.Length < 3)
				throw new InvalidOperationException($"record 0x{index:X} refused");
		}

		/// <summary>Bytes of a fixed-size value, 0 for a string or binary value.</summary>
		private static int Size(byte type)
		{
			switch ((SmpDataType)type)
			{
				case SmpDataType.DT_UINT8: case SmpDataType.DT_INT8: case SmpDataType.DT_BOOL: return 1;
				case SmpDataType.DT_UINT16: case SmpDataType.DT_INT16: case SmpDataType.DT_ENUM: return 2;
				case SmpDataType.DT_UINT32: case SmpDataType.DT_INT32: case SmpDataType.DT_FLOAT: return 4;
				case SmpDataType.DT_UINT64: case SmpDataType.DT_INT64: case SmpDataType.DT_DOUBLE: return 8;
				default: return 0;
			}
		}

		public void Dispose()
		{
			module.Dispose();
		}
	}
}
