/*
 * Gripper models numbered 0 to 0x1B without gaps. The values are explicit, so reordering members
 * keeps their numbers.
 */
namespace Selvinex.IXTEREN
{

	public enum IxterenGripperType
	{
		EGI_40 = 0,
		EGI_80 = 1,
		EGL2_90 = 2,
		UG4_DIO_80 = 0x3,
		EGL_C = 0x4,
		EGH = 0x5,
		EGU50NB = 0x6,
		EGU60NB = 0x7,
		EGU70NB = 0x8,
		EGU80NB = 0x9,
		EGU50MB = 0xA,
		EGU60MB = 0xB,
		EGU70MB = 0xC,
		EGU80MB = 0xD,
		EGK25NB = 0xE,
		EGK40NB = 0xF,
		EGK50NB = 0x10,
		EGK25MB = 0x11,
		EGK40MB = 0x12,
		EGK50MB = 0x13,
		EGU50NSD = 0x14,
		EGU60NSD = 0x15,
		EGU70NSD = 0x16,
		EGU80NSD = 0x17,
		EGU50MSD = 0x18,
		EGU60MSD = 0x19,
		EGU70MSD = 0x1A,
		EGU80MSD = 0x1B,
	}
}
