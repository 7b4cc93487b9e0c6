/*
 * Holds the fixed metadata of one device parameter: names in three forms, data type, read and
 * write access levels, group, value limits, display and unit formats, flags, an optional
 * enumeration of values and irrelevance conditions. All properties have private setters and are
 * set once by a constructor, so a descriptor does not change after creation. The full constructor
 * takes every value. The short one builds a placeholder from only code and type, with unbounded
 * limits, default access levels, empty names and empty arrays. Name chooses the localized name
 * each time it is read.
 */
using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
	/// <summary>
	/// Describes a parameter, including the read and write user levels, as well as the units and format.
	/// </summary>
	public class ParameterDescriptor
	{
		/// <summary>
		/// Parameter code.
		/// </summary>
		public SmpAdiParamCode Code { get; private set; }

		/// <summary>
		/// Parameter code as hexadecimal string.
		/// </summary>
		public string CodeAsHex => "0x" + ((ushort)Code).ToString("X4");

		/// <summary>
		/// Parameter name for internal processing.
		/// </summary>
		/// <remarks>
		/// Intended for internal debugging and logging. As these name typically have a general fixed structure,
		/// they are only rarely useful for technical staff. Consider "friendly" use the <see cref="Name"/> property.
		/// </remarks>
		public string Nickname { get; private set; }

		/// <summary>
		/// Adaptive name.
		/// </summary>
		/// <remarks>
		/// Use intellicentily <see cref="English"/> or <see cref="German"/>, according to the applications culture.
		/// If none of them is available, we take <see cref="Nickname"/> as stopgap measure.
		/// </remarks>
		public string Name
		{
			// Evaluated on each read, so a change of the application culture changes the result
			// without rebuilding the descriptor.
			get
			{
				string result = Localizer.IsGerman ? German : English;
				// Empty or whitespace counts as missing. A descriptor made with the short
				// constructor has empty English and German names, so Name returns the nickname,
				// which there is the code's enum name.
				return !string.IsNullOrWhiteSpace(result) ? result : Nickname;
			}
		}

		/// <summary>
		/// English name.
		/// </summary>
		/// <remarks>
		/// If not available, we take <see cref="Nickname"/> as stopgap.
		/// </remarks>
		public string English { get; private set; }

		/// <summary>
		/// German name.
		/// </summary>
		/// <remarks>
		/// If not available, we take <see cref="Nickname"/> as stopgap.
		/// </remarks>
		public string German { get; private set; }

		/// <summary>
		/// Parameter data type.
		/// </summary>
		public SmpDataType Type { get; private set; }

		/// <summary>
		/// Minimum required user access level for reading.
		/// </summary>
		/// <remarks>
		/// Due to limited capabilities the controller distinguishes only four users.
		/// </remarks>
		public SmpUserType Read { get; private set; }

		/// <summary>
		/// Minimum required user access level for writing.
		/// </summary>
		/// <remarks>
		/// Due to limited capabilities the controller distinguishes only four users.
		/// Consequently also reading a readonly parameter is often limited.
		/// </remarks>
		public SmpUserType Write { get; private set; }

		/// <summary>
		/// Parameter group.
		/// </summary>
		public SmpParamGroup Group { get; private set; }

		/// <summary>
		/// Minimum allowable value.
		/// </summary>
		public double Minimum { get; private set; }

		/// <summary>
		/// Maximum allowable value.
		/// </summary>
		public double Maximum { get; private set; }

		/// <summary>
		/// How to display.
		/// </summary>
		/// <remarks>
		/// For smart presentation in tables and charts.
		/// </remarks>
		public SmpParamDisplayFormat Format { get; private set; }

		/// <summary>
		/// When runtime-access and other noteworthy properties.
		/// </summary>
		public SmpParamRuntimeType Runtime { get; private set; }

		/// <summary>
		/// Physical unit of floating-point values.
		/// </summary>
		public SmpParamUnitFormat Floating { get; private set; }

		/// <summary>
		/// Physical unit of integer-point values.
		/// </summary>
		public SmpParamUnitFormat Integer { get; private set; }

		/// <summary>
		/// The parameter depends on the size (GSX - Greiferspezifischer X...)
		/// </summary>
		public bool Gear { get; private set; }

		/// <summary>
		/// Where to black-out (P2.0).
		/// </summary>
		/// <remarks>
		/// Not supported in Protocol-2.0 application devices
		/// </remarks>
		public SmpParamBlacklist Blacklist { get; private set; } 

		/// <summary>
		/// Powerless, Reboot, Profibus and Comment are only stored from the full constructor; the
		/// short constructor sets the flags to false and Comment to an empty string.
		/// </summary>
		public bool Powerless { get; private set; } 

		public bool Reboot { get; private set; } 

		public bool Profibus { get; private set; } 

		public string Comment { get; private set; } 

		/// <summary>
		/// Optional ADI (AntriebsDatenInterface) number.
		/// </summary>
		public ushort? Adi { get; private set; } 

		/// <summary>
		/// Common parameter that can be written anytime.
		/// </summary>
		/// <remarks>
		/// Not supported in Protocol 2.0 application devices.
		/// </remarks>
		public bool Common { get; private set; } 

		/// <summary>
		/// Allowable enumerated values.
		/// </summary>
		/// <remarks>
		/// These values have been added, to force special values that would otherwise, i.e. while parametrizing only step-by-step, 
		/// be forbidden, like 2000 Hz while the step size is 10 Hz.
		/// </remarks>
		/// <example>
		/// <list type="">
		/// <item>Glazing parameter: Common values of 1 to 5mm are filled previously.</item>
		/// <item>Filter settings: Display as 50,60Hz 16Hz - no active 15</item>
		/// </list>
		/// </example>
		public NamedValue<double>[] Enumeration { get; private set; }

		/// <summary>
		/// Conditions for which the parameter is irrelevant.
		/// </summary>
		/// <remarks>
		/// Although the controller might reject writing, we mostly pass unsupported combinations.
		/// </remarks>
		public NumericalCondition[] Irrelevance { get; private set; }

		/// <summary>
		/// Create a fully patched descriptor.
		/// </summary>
		public ParameterDescriptor(SmpAdiParamCode code, string nickname, string english, string german, SmpDataType type, SmpUserType read, SmpUserType write, SmpParamGroup group, double minimum, double maximum, SmpParamDisplayFormat format, SmpParamRuntimeType runtime, SmpParamUnitFormat floating, SmpParamUnitFormat integer, bool gear, SmpParamBlacklist blacklist, bool powerless, bool reboot, bool profibus, string comment, ushort? adi, bool common, NamedValue<double>[] enumeration, NumericalCondition[] irrelevance)
		{
			// Values are stored as given without checks, so null names, null arrays or a minimum
			// above the maximum pass through unchanged.
			Code = code;
			Nickname = nickname;
			English = english;
			German = german;
			Type = type;
			Read = read;
			Write = write;
			Group = group;
			// The short constructor passes double.MinValue and double.MaxValue here, which leaves
			// the value range effectively unbounded.
			Minimum = minimum;
			Maximum = maximum;
			Format = format;
			Runtime = runtime;
			Floating = floating;
			Integer = integer;

			Gear = gear;
			Blacklist = blacklist;
			Powerless = powerless;
			Reboot = reboot;
			Profibus = profibus;
			Comment = comment;
			// Null means the parameter has no ADI number; the short constructor passes null.
			Adi = adi;
			Common = common;

			// The arrays are stored by reference, so later changes by the caller show through this
			// descriptor; the short constructor passes empty arrays rather than null.
			Enumeration = enumeration;
			Irrelevance = irrelevance;
		}

		/// <summary>
		/// Create almost empty descriptor.
		/// </summary>
		/// <remarks>
		/// This constructor can be used to create dummy descriptors.
		/// </remarks>
		public ParameterDescriptor(SmpAdiParamCode code, SmpDataType type) : this(code, code.ToString(), string.Empty, string.Empty, type, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, SmpParamGroup.None, double.MinValue, double.MaxValue, SmpParamDisplayFormat.Default, SmpParamRuntimeType.Asynchronous, SmpParamUnitFormat.None, SmpParamUnitFormat.None, false, SmpParamBlacklist.None, false, false, false, string.Empty, null, false, new NamedValue<double>[0], new NumericalCondition[0])
		{
		}

		/// <summary>
		/// CodeAsHex formats the code as four uppercase hex digits, so code 255 yields "0x00FF",
		/// which Strings.WordSequence then joins with the nickname.
		/// </summary>
		public override string ToString() => Strings.WordSequence(CodeAsHex, Nickname);
	}
}
