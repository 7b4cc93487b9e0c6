/*
 * Engine states with explicit numbers and display texts in English and German.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Numbers fall in blocks: 0 to 5, 16 to 22, 32 to 36 and 224 to 227. Any other raw number
	/// casts to an unnamed value, for which Enum.IsDefined returns false.
	/// </summary>
	public enum IxterenEngineState
	{
		[Localizer(
			"Unknown",
			"Unbekannt")]
		Unknown = 0,
		/// <summary>
		/// FastStop and ControlledStop share the text "Activated", and ReleaseBrake and
		/// ReleaseWorkpiece share "Releasing", so a text cannot be mapped back to a single state.
		/// </summary>
		[Localizer(
			"Activated",
			"Aktiviert")]
		FastStop = 1,
		[Localizer(
			"Ready for operation",
			"Betriebsbereit")]
		Stop = 2,
		[Localizer(
			"Not feasible",
			"Nicht ausführbar")]
		NotFeasible = 3,
		[Localizer(
			"Activated",
			"Aktiviert")]
		ControlledStop = 4,
		[Localizer(
			"Releasing",
			"Bremsenfreigabe")]
		ReleaseBrake = 5,
		/// <summary>
		/// This block runs 16 to 22, which is 0x10 to 0x16 in hexadecimal.
		/// </summary>
		[Localizer(
			"Referencing",
			"Referenzieren")]
		Reference = 16,
		[Localizer(
            "Moving to stroke end without workpiece",
			"Jog Mode Aktiv")]
		JogMode = 17,
		[Localizer(
			"Moving",
			"Bewegung zu einer Position")]
		MoveToPosition = 18,
		[Localizer(
			"Moving in the direction of OPEN with speed control",
			"Bewegung in OFFEN mit Geschwindigkeitsregelung")]
		SpeedControlledGrip = 19,
		[Localizer(
			"Releasing",
			"Lösen des Werkstückes")]
		ReleaseWorkpiece = 20,
		[Localizer(
            "Pressing into bores, stroke without workpiece",
			"Bremsentest aktiv")]
		BrakeTest = 21,
		[Localizer(
			"Moving in either direction with distance control until the destination has been reached",
			"Bewegung in eine relative Position")]
		MoveRelativeToPosition = 22,
		/// <summary>
		/// The block 32 to 36 is 0x20 to 0x24 in hexadecimal.
		/// </summary>
		[Localizer(
            "Powered backlash free",
			"Standstill mit Bestromung")]
		MotorHolding = 32,
		[Localizer(
            "Standstill without power supply, resisting","Standstill ohne Bestromung"
			)]
		BrakeHolding = 33,
		[Localizer(
			"Holding without power, no workpiece gripped",
			"Standstill ohne Bestromung ohne gegriffenes Werkstück")]
		NoPartDetectedBrakeHolding = 34,
		[Localizer(
			"Blocking stop",
			"Blockender Stopp")]
		BlockedStop = 35,
		[Localizer(
			"Powered backlash free, no part is gripped",
			"Standstill mit Bestromung ohne gegriffenes Werkstück")]
		NoPartDetectedMotorHolding = 36,

        
		/// <summary>
		/// The numbers 224 to 227 are 0xE0 to 0xE3, the same numbers IxterenMotionState gives to its
		/// internal-use control states.
		/// </summary>
		[Localizer(
			"Executing a command with current control",
			"Aktive Stromregelung (Nur Werksfunktion)")]
		MoveWithCurrentControl = 224,

		[Localizer(
			"Executing a command with speed control",
			"Aktive Geschwindigkeitsregelung (Nur Werksfunktion)")]
		MoveWithSpeedControl = 225,

		[Localizer(
			"Executing a command with field-oriented vector control",
			"Aktive feldorientierte Vektorregelung (Nur Werksfunktion)")]
		MoveWithFieldOrientedVector = 226,

		[Localizer(
			"Executing a command with rotating vector control",
			"Aktive rotierende Vektorregelung (Nur Werksfunktion)")]
		MoveWithRotatingVector = 227
	}
}
