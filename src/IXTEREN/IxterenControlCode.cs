using System;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Numeric codes are sent to the device, so changing a value changes the command sent.
	/// </summary>
	public enum IxterenCommandCode
	{
		TestComponents = 0x00F1,
		Reboot = 0x00E0,
		PrepareShutdown = 0x00E6,
		FastStop = 0x0090,
		ControlledStop = 0x0091,

		Reference = 0x0092,
		EraseWebContent = 0x0013,
		ErasePersistentUserData = 0x0012,
		ReleaseBrake = 0x0019,
		JogModeNegativeDirection = 0x0018,
		JogModePositiveDirection = 0x0017,
		MoveWithRotatingVector = 0x0020,
		MoveWithVectorFO = 0x0023,
		BrakeTest = 0x0042,
		Acknowledge = 0x008B,
		FactoryReset = 0x008C,
		MoveToAbsolutePosition = 0x00B0,
		MoveWithCurrent = 0x00B3,
		GripWithForce = 0x00B4,
		MoveWithSpeed = 0x00B5,
		GripWithSpeed = 0x00B7,
		MoveToRelativePosition = 0x00B8,
		EnduranceTest = 0x00CF,
		GripTest = 0x00D0,
		ReleaseWorkpiece = 0x0011,
		ResetStatistics = 0x0010,
	}

	/// <summary>
	/// Bits can be combined; the low 16 bits are unused here.
	/// </summary>
	[Flags]
	public enum IxterenControlFlags : uint
	{
		None = 0,
		JogModeMinus = 0x10000,
		JogModePlus = 0x20000,
		Reference = 0x40000,
		ReleaseWorkpiece = 0x80000,
		GripWorkpiece = 0x00100000,
		MoveToAbsolutePosition = 0x00200000,
		MoveToRelativePosition = 0x00400000,
		AllowControl = 0x01000000,
		Stop = 0x02000000,
		Acknowledge = 0x04000000,
		PrepareForShutdown = 0x08000000,
		SoftReset = 0x10000000,
		ReleaseBrake = 0x20000000,
		/// <summary>
		/// The highest bit; the type is uint so this value fits.
		/// </summary>
		RevertGripDirection = 0x80000000,
	}
}
