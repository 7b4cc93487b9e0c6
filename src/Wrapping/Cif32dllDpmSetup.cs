using System;

namespace Selvinex.Wrapping {
	/// <summary>
	/// No StructLayout attribute is given, so the default sequential layout and packing apply when
	/// this struct is marshalled.
	/// </summary>
	public struct Cif32dllDpmSetup {
		public Cif32dllProcessMode Mode;

		public byte Cycle;

		public byte Format;

		public UInt16 Watchdog;

		public byte Redundancy;

		public byte Update;

		public byte Flags;

		public UInt16 Id;

		public UInt16 Reserved1;

		public UInt16 Reserved2;

		public UInt16 Reserved3;
	}
}
