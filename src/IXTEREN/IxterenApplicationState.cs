/*
 * Application states with English and German display texts, each pinned to an explicit number.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Numbers jump from 0x1 to 0x7, then 0xB, 0xC, 0x1D to 0x20 and 0x28. Casting any other number
	/// gives a value with no name and no text.
	/// </summary>
	public enum IxterenApplicationState
	{
		[Localizer(
			"Boot state",
			"Hochfahrstatus")]
		BOOT_STATE = 0x1,

		[Localizer(
			"Error state",
			"Fehlerstatus")]
		ERROR_STATE = 0x2,

		[Localizer(
			"Preoperational",
			"Vorbetriebsbereit")]
		PRE_OPERATIONAL = 0x3,

		[Localizer(
			"Operational",
			"Betriebsbereit")]
		OPERATIONAL = 0x4,

		[Localizer(
			"Prepare for shutdown",
			"Bereite zur Abschaltung vor")]
		PREPARE_FOR_SHUTDOWN = 0x5,

		[Localizer(
			"Ready for shutdown",
			"Bereit zur Abschaltung")]
		READY_FOR_SHUTDOWN = 0x6,
		[Localizer(
			"Formatting SD card",
			"Formatiere SD-Karte")]
		FORMAT_SD_CARD = 0x7,

		[Localizer(
			"Boot start",
			"Starte Hochfahren")]
		BOOT_START = 0xB,

		[Localizer(
			"Initializing paratemeters",
			"Initialisiere Parameter")]
		INIT_PARAMETERS = 0xC,

		[Localizer(
			"Factory reset",
			"Ursprungszustand")]
		FACTORY_RESET = 0x1D,

		[Localizer(
			"Normal mode",
			"Normalbetrieb")]
		NORMAL_MODE = 0x1E,

		[Localizer(
			"Flashing firmware",
			"Schreibe Betriebssystem")]
		PREPARE_FOR_FLASH = 0x1F,

		[Localizer(
			"Erasing web content",
			"Lösche Webinhalt")]
		ERASE_WEB_CONTENT = 0x20,

		[Localizer(
			"Grip test",
			"Greiftest")]
		GRIP_TEST = 0x28
	}
}
