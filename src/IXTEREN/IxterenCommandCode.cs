/*
 * Command codes with explicit hexadecimal values; unlike the state enums, they carry no display
 * texts.
 */
namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Codes are not contiguous: 0x20 follows 0x19, and 0x8B to 0x93 form a block. A new member
	/// without a value would take the previous value plus one, 0xF2 after TestComponents.
	/// </summary>
	public enum IxterenCommandCode
	{
		ResetStatistics		        = 0x10,
		ReleaseWorkpiece                = 0x11,
		ErasePersistentUserData         = 0x12,
		EraseWebContent                 = 0x13,
		ZeroVectorSearch                = 0x16,
		JogModePositiveDirection        = 0x17,
		JogModeNegativeDirection        = 0x18,
		ReleaseBrake                    = 0x19,
		MoveWithRotatingVector          = 0x20,
		MoveWithVectorFO                = 0x23,
		BrakeTest                       = 0x42,
		Acknowledge			= 0x8B,
		FactoryReset                    = 0x8C,
		FastStop                        = 0x90,
		ControlledStop                  = 0x91,
		Reference                       = 0x92,
		DetermineBaseZeroPos            = 0x93,
		GripWithForceFromPosition       = 0xAF,
		MoveToAbsolutePosition          = 0xB0,
		MoveWithCurrent                 = 0xB3,
		GripWithForce                   = 0xB4,
		MoveWithSpeed                   = 0xB5,
		GripWithSpeed			= 0xB7,
		MoveToRelativePosition          = 0xB8,
		EnduranceTest                   = 0xCF,
		GripTest                        = 0xD0,
		Reboot				= 0xE0,
		PrepareShutdown                 = 0xE6,
		TestComponents                  = 0xF1
	}
}
