/*
 * Flag bits of a 32-bit control word, each with English and German text except All.
 */
using System;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// The defined bits are 7, 8 and 16 to 31 except 23; for example Ack | Stop = 0x06000000 =
	/// 100663296.
	/// </summary>
	[Flags]
	public enum IxterenControlFlags : uint
	{
		[Common.Localizer(
			"None",
			"Keine")]
		None = 0,

		[Common.Localizer(
			"Activate grip monitoring",
			"Greifüberwachung aktivieren")]
		ActivateGpe = 128,

		[Common.Localizer(
			"Grip if position is reached",
			"Halten wenn Position erreicht wird")]
		GrpWpAtPos = 256,

		[Common.Localizer(
			"Jog mode negative",
			"Jog Mode Negative")]
		JogNegative = 65536,

		[Common.Localizer(
			"Jog mode positive",
			"Jog Mode Positive")]
		JogPositive = 131072,

		[Common.Localizer(
			"Reference run",
			"Referenzfahrt")]
		Ref = 262144,

		[Common.Localizer(
			"Release the gripped part",
			"Freigabe des Werkstücks")]
		ReleaseWp = 524288,

		[Common.Localizer(
			"Grip the part",
			"Greifen des Werkstücks")]
		GrpWp = 1048576,

		[Common.Localizer(
			"Move to a position",
			"In eine Position fahren")]
		PosAbsolute = 2097152,

		[Common.Localizer(
			"Move to a relative position",
			"Um eine relative Position fahren")]
		PosRelative = 4194304,

		[Common.Localizer(
			"Fast stop",
			"Schnellhalt")]
		FastStop = 16777216,

		[Common.Localizer(
			"Controlled stop",
			"Kontrollierter Stop")]
		Stop = 33554432,

		[Common.Localizer(
			"Acknowledge",
			"Bestätigen")]
		Ack = 67108864,

		[Common.Localizer(
			"Prepare shutdown",
			"Herunterfahren vorbereiten")]
		PrepShutdown = 134217728,

		[Common.Localizer(
			"Software reset",
			"Softwarereset")]
		Softreset = 268435456,

		[Common.Localizer(
			"Release brake in motor holding",
			"Freigabe Bremse im Bestromen mode")]
		ReleaseBrk = 536870912,

		[Common.Localizer(
			"Grip or move toggle",
			"Greifen oder bewegen Toggle")]
		RptCmdTgl = 1073741824,

		/// <summary>
		/// GripDir is bit 31, so the enum needs uint rather than int.
		/// </summary>
		[Common.Localizer(
			"Direction of the grip",
			"Richtung des Greifens")]
		GripDir = 2147483648,

		/// <summary>
		/// All sets every bit, including undefined ones, so it is not the union of the named flags.
		/// </summary>
		All = 4294967295
	}
}
