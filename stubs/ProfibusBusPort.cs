// Stand-in Profibus master: a simulated bus whose slaves are stand-in devices (cyclic images, acyclic records); compiled into the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.IO;

namespace Selvinex.Stubs
{
	/// <summary>
	/// A slave device on the stand-in bus. Input gives a new input image, or null while it is unchanged
	/// (as the real masters report only changed input).
	/// </summary>
	public abstract class CyclicDevice
	{
		public abstract void Output(byte[] data);
		public abstract byte[] Input();
		public virtual byte[] Read(ushort index, byte length) { throw new NotSupportedException("no acyclic records"); }
		public virtual void Write(ushort index, byte[] data) { throw new NotSupportedException("no acyclic records"); }
	}

	public class ProfibusBusPort : ProfibusPort
	{
		private readonly List<ProfibusPortSlave> slaves = new List<ProfibusPortSlave>();
		private readonly Dictionary<CyclicPortSlave, CyclicDevice> devices = new Dictionary<CyclicPortSlave, CyclicDevice>();

		public ProfibusBusPort(string channel) : base(CommunicationPortInterfaceVendor.Simulation, channel) { }

		/// <summary>Puts a slave on the bus; its images follow those of the slaves before it.</summary>
		public void Attach(byte address, ushort vendor, ushort outputLength, ushort inputLength, CyclicDevice device)
		{
			var slave = new ProfibusPortSlave(address, vendor, outputLength, (ushort)slaves.Sum(s => s.OutputLength),
				inputLength, (ushort)slaves.Sum(s => s.InputLength));
			slaves.Add(slave);
			devices[slave] = device;
		}

		public override uint GetBaudRate() => 1500000;

		protected override CyclicPortSlave[] OpenCyclicPort() => slaves.ToArray();

		protected override void ClosePort() { }

		protected override void SendData(CyclicPortSlave slave, byte[] data)
		{
			if (data.Length != slave.OutputLength) throw new ArgumentException("output length");
			devices[slave].Output((byte[])data.Clone());
		}

		protected override void ReceiveData(CyclicPortSlave slave, out byte[] data, out CyclicPortDiagnostics diagnostics)
		{
			diagnostics = null;
			data = devices[slave].Input();
		}

		protected override void WriteData(CyclicPortSlave slave, ushort index, byte[] data) => devices[slave].Write(index, data);

		protected override byte[] ReadData(CyclicPortSlave slave, ushort index, byte length) => devices[slave].Read(index, length);
	}
}
