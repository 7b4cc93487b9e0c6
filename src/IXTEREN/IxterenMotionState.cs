/*
 * Motion states with explicit hexadecimal numbers and English and German texts.
 */
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Blocks are 0x0 to 0x5 without 0x3, 0x10 to 0x15, 0x18, 0x19, 0x1B, 0x1E, 0x20 to 0x29, 0x33
	/// and 0xE0 to 0xE3. Enum.IsDefined is false for any gap, such as 0x3 or 0x1C.
	/// </summary>
	public enum IxterenMotionState
	{
		[Localizer(
			"Unknown",
			"unbekannt")]
		UNKNOWN = 0x0,
		/// <summary>
		/// FAST_STOP and CONTROLLED_STOP share the text "Activated", so display texts are not
		/// unique across states.
		/// </summary>
		[Localizer(
			"Activated",
			"Aktiviert")]
		FAST_STOP = 0x1,
		/// <summary>
		/// Several numbers match IxterenEngineState members under other names; for example 0x2 is
		/// POS_HOLD_BRAKE here and Stop there. The same raw number therefore reads differently
		/// depending on the enum it is cast to.
		/// </summary>
		[Localizer(
			"Ready for operation",
			"Betriebsbereit")]
		POS_HOLD_BRAKE = 0x2,
		[Localizer(
			"Activated",
			"Aktiviert")]
		CONTROLLED_STOP = 0x4,
		[Localizer(
			"Brake release",
			"Bremsenfreigabe")]
		RELEASE_BRAKE = 0x5,
		[Localizer(
			"Referencing",
			"Referenzieren")]
		REFERENCING = 0x10,
		/// <summary>
		/// JOG_MODE is 0x11, the same number as IxterenEngineState.JogMode, but its texts differ.
		/// </summary>
		[Localizer(
			"Moving with limited current in either direction until an obstacle is reached",
			"Fahren in Richtung Anschlag ohne Werkstück")]
		JOG_MODE = 0x11,
		[Localizer(
			"Moving to a position",
			"Bewegung zu einer Position")]
		MOVE_ABSOLUTE_POS = 0x12,
		[Localizer(
			"Gripper is moving in the direction of OPEN with speed control",
			"Bewegung in OFFEN mit Geschwindigkeitsregelung")]
		SPEED_CONTROLLED_GRIP = 0x13,
		[Localizer(
			"Releasing",
			"Lösen des Werkstückes")]
		RELEASE_PART = 0x14,
		[Localizer(
			"Performing a brake test", 
			"Bremsentest aktiv")]
		BRAKE_TEST = 0x15,
		/// <summary>
		/// The numbers 0x18 and 0x19 have no counterpart in IxterenEngineState, which jumps from 22 to
		/// 32.
		/// </summary>
		[Localizer(
			"Performing a gripping operation",
			"Automatisches Greifen und Halten")]
		GRIP_WITH_POS_MOVING = 0x18,
		[Localizer(
			"Executing a gripping operation with blocked grip detection activated", 
			"Automatisches Greifen und Halten - Greifkraft ausgeregelt")]
		GRIP_WITH_POS_GRIPPING = 0x19,
		[Localizer(
			"Zero vector is being searched for", 
			"Nullvektor-Suche aktiv")]
		ZERO_VECTOR_SEARCH = 0x1B,
		[Localizer(
            "Moving in either direction with position control until the position has been reached",
		    "Bewegung in eine relative Position")]
		MOVE_RELATIVE_POS = 0x1E,
		/// <summary>
		/// The block 0x20 to 0x28 holds standstill states. The texts tell them apart by power on or
		/// off and by whether a part, no part, a wrong part or a run-back part is held.
		/// </summary>
		[Localizer(
			"Work piece gripped - powered standstill","Werkstück gegriffen - Standstill mit Bestromung")]
		PART_HOLD_MOTOR = 0x20,
        [Localizer(
			"Standstill without power supply, resisting","Standstill ohne Bestromung"
			)]
		PART_HOLD_BRAKE = 0x21,
		[Localizer(
            "no work part gripped - standstill without power",
			"Standstill ohne gegriffenes Werkzeug power aus")]
		NO_PART_HOLD_BRAKE = 0x22,
		[Localizer(
			"none gripped -powered backlash-free",
			"Standstill mit Bestromung")]
		POS_HOLD_MOTOR = 0x23,
		[Localizer(
			"no work part gripped - powered standstill",
			"Standstill ohne Werkstück mit Bestromung ")]
		NO_PART_HOLD_MOTOR = 0x24,
		[Localizer(
			"wrong part gripped - standstill without current",
			"Falsches Teil gegriffen - Standstill ohne Bestromung")]
		WRONG_PART_HOLD_BRAKE = 0x25,
		[Localizer(
			"Part run back - Standstill without current",
			"Teil nachgelaufen - Standstill ohne Bestromung")]
		PART_LOST_HOLD_BRAKE = 0x26,
		[Localizer(
			"false piece gripped - powered standstill",
			"Falsches Teil gegriffen - Standstill mit Bestromung")]
		WRONG_PART_HOLD_MOTOR = 0x27,
		[Localizer(
			"Piece has run back - powered standstill",
			"Teil nachgelaufen - Standstill mit Bestromung")]
		PART_LOST_HOLD_MOTOR = 0x28,

		/// <summary>
		/// PRE_HOLD at 0x29 ends the standstill block, and REFERENCE_MEASURE then jumps to 0x33.
		/// </summary>
		[Localizer(
			"Moving back to its base position",
			"Bewegung in die Basisposition")]
		PRE_HOLD = 0x29,
		[Localizer(
			"Reference position being sampled",
			"Die Referenzposition wird gemessen")]
		REFERENCE_MEASURE = 0x33,
		/// <summary>
		/// The numbers 0xE0 to 0xE3 are 224 to 227, and their texts mark them as internal use only
		/// in both languages.
		/// </summary>
		[Localizer(
			"Executing a command with current control - internal use only",
			"Aktive Stromregelung (Nur Werksfunktion)")]
		MOVE_CURRENT_CONTROL = 0xE0,
		[Localizer(
			"Executing a command with speed control - internal use only",
			"Aktive Geschwindigkeitsregelung (Nur Werksfunktion)")]
		MOVE_SPEED_CONTROL = 0xE1,
		[Localizer(
			"Executing a command with field-oriented vector control - internal use only", 
			"Aktive feldorientierte Vektorregelung (Nur Werksfunktion)")]
		MOVE_FIELD_VECTOR = 0xE2,
		[Localizer(
			"Executing a command with rotating vector control - internal use only",
			"Aktive rotierende Vektorregelung (Nur Werksfunktion)")]
		MOVE_ROTATING_VECTOR = 0xE3
	}
}
