/*
 * Enumerations for ADI parameters: display format, flag bits, display group and the result of
 * checking parameter values. Groups and validity results carry English and German texts.
 */
using System;

using Selvinex.Common;

namespace Selvinex.IXTEREN
{
	/// <summary>
	/// Values are implicit, so inserting a member shifts the numbers of every member after it.
	/// </summary>
	public enum AdiParameterFormat
	{
		DEFAULT,
		HEX,
		MAC,
		PLATFORM,

		FLOAT1,
		FLOAT3
	}

	/// <summary>
	/// Each member is one bit of a 16-bit value, so members combine; for example REBOOT | DEBUG =
	/// 10.
	/// </summary>
	[Flags]
	public enum AdiParameterFlags : ushort
	{
		NONE = 0,
		NO_RESET = 1,
		REBOOT = 2,
		NO_USE = 4,
		DEBUG = 8,
		HALL_EDGE = 16,
		IO_LINK = 32,
		MODBUS_TCP = 64,
		MODBUS_RTU = 128,
		HMS = 256
	}

	/// <summary>
	/// Labels begin with a digit, so sorting by text keeps the enum order; Ungrouped is shown as "9
	/// Miscellaneous".
	/// </summary>
	public enum AdiParameterGroup
	{
		[Localizer(
			"1 Identification",
			"1 Identifizierung")]
		Identification,
		[Localizer(
			"2 Software",
			"2 Software")]
		Software,
		[Localizer(
			"3 Motion",
			"3 Bewegung")]
		Motion,
		[Localizer(
			"4 Gripping",
			"4 Greifen")]
		Gripping,
		[Localizer(
			"5 Controller",
			"5 Steuergerät")]
		Controller,
		[Localizer(
			"6 Temperature",
			"6 Temperatur")]
		Temperature,
		[Localizer(
			"7 Voltage",
			"7 Spannung")]
		Voltage,
		[Localizer(
			"8 Statistics",
			"8 Statistiken")]
		Statistics,
		[Localizer(
			"9 Miscellaneous",
			"9 Sonstiges")]
		Ungrouped
	}

	/// <summary>
	/// Values are implicit in declaration order, starting with Ok at 0.
	/// </summary>
	public enum AdiParameterValidity
	{
		[Localizer(
			"All values are okay.",
			"Alle Werte sind in Ordnung.")]
		Ok,
		[Localizer(
			"At least one adjustable parameter value could not be retrieved.",
			"Mindestens ein justierbarer Parameterwert konnte nicht abgefragt werden.")]
		NoData,
		[Localizer(
			"At least one adjustable parameter value is exceeding the maximum length of the parameter.",
			"Mindestens ein justierbarer Parameterwert überschreitet die maximale Länge des Parameters.")]
		WrongLength,
		[Localizer(
			"At least one adjustable parameter value is exceeding the maximum limits of the parameter.",
			"Mindestens ein justierbarer Parameterwert überschreitet die maximalen Grenzen des Parameters.")]
		OutOfRange
	}
}
