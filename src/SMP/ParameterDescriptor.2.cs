using Selvinex.Common;
using System;

namespace Selvinex.SMP
{
  /// <summary>
  ///   <para>Die Attribute legen die Eigenschaften eines Parameters fest.</para>
  /// </summary>
  public class ParameterDescriptor
  {
    #region Properties

    /// <summary>
    ///   <para>SMP-Code des Parameter.</para>
    /// </summary>
    public SmpAdiParamCode Code { get; private set; }

    /// <summary>
    ///   <para>Interner, symbolischer Parameter-Name.</para>
    /// </summary>
    public string Nickname { get; private set; }

    /// <summary>Endanwender-Name auf Englisch.</summary>
    public string English { get; private set; }

    /// <summary>Endanwender-Name auf Deutsch.</summary>
    public string German { get; private set; }

    /// <summary>Datentyp des Parameter.</summary>
    public SmpDataType Type { get; private set; }

    /// <summary>Nutzerlevel des Parameters für einen Lesezugriff.</summary>
    public SmpUserType Read { get; private set; }

    /// <summary>Nutzerlevel des Parameters für einen Schreibzugriff.</summary>
    public SmpUserType Write { get; private set; }

    /// <summary>Group of a Parameter.</summary>
    public SmpParamGroup Group { get; private set; }

    /// <summary>Minimal-Wert des Parameters.</summary>
    public double Minimum { get; private set; }

    /// <summary>Maximal-Wert des Parameters.</summary>
    public double Maximum { get; private set; }

    /// <summary>Definiert die Darstellung des Parameters.</summary>
    public SmpParamDisplayFormat Format { get; private set; }

    public SmpParamRuntimeType Runtime { get; private set; }

    public SmpParamUnitFormat Floating { get; private set; }

    public SmpParamUnitFormat Integer { get; private set; }

    public bool Gear { get; private set; }

    public SmpParamBlacklist Blacklist { get; private set; }

    public bool Powerless { get; private set; }

    public bool Reboot { get; private set; }

    public bool Profibus { get; private set; }

    public string Comment { get; private set; }

    public ushort? Adi { get; private set; }

    public bool Common { get; private set; }

    public NamedValue<double>[] Enumeration { get; private set; }

    public NumericalCondition[] Irrelevance { get; private set; }

    /// <summary>
    /// The code is always written as four uppercase hex digits, e.g. 0x00A3.
    /// </summary>
    public string CodeAsHex
    {
      get { return string.Format("0x{0:X4}", (ushort)Code); }
    }

    public string Name
    {
      // The name of the current language is preferred, and the Nickname is used when that name is
      // null, empty or whitespace.
      get
      {
        string language = Localizer.IsGerman ? German : English;
        return !string.IsNullOrWhiteSpace(language) ? language : Nickname;
      }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// The values are stored as given, with no check that Minimum &lt;= Maximum and no null check
    /// on the arrays.
    /// </summary>
    public ParameterDescriptor(SmpAdiParamCode code, string nickname, string english, string german, SmpDataType type, SmpUserType read,
      SmpUserType write, SmpParamGroup group, double minimum, double maximum, SmpParamDisplayFormat format, SmpParamRuntimeType runtime,
      SmpParamUnitFormat floating, SmpParamUnitFormat integer, bool gear, SmpParamBlacklist blacklist, bool powerless, bool reboot,
      bool profibus, string comment, ushort? adi, bool common, NamedValue<double>[] enumeration, NumericalCondition[] irrelevance)
    {
      Code = code;
      Nickname = nickname;

      English = english;
      German = german;

      Type = type;

      Read = read;
      Write = write;

      Group = group;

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

      Adi = adi;
      Common = common;

      Enumeration = enumeration;

      Irrelevance = irrelevance;
    }

    /// <summary>
    /// Defaults for a descriptor with only code and type. The nickname is the enum name, the
    /// English and German names are empty (so Name falls back to the nickname), the limits are the
    /// full double range, runtime is asynchronous, there is no ADI, and the enumeration and
    /// irrelevance arrays are empty rather than null.
    /// </summary>
    public ParameterDescriptor(SmpAdiParamCode code, SmpDataType type)
      : this(code, code.ToString(), string.Empty, string.Empty, type, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, SmpParamGroup.None,
      double.MinValue, double.MaxValue, SmpParamDisplayFormat.Default, SmpParamRuntimeType.Asynchronous, SmpParamUnitFormat.None,
      SmpParamUnitFormat.None, false, SmpParamBlacklist.None, false, false, false, string.Empty, null, false, new NamedValue<double>[] { },
      new NumericalCondition[] { })
    {
    }

    #endregion

    /// <summary>Returns the code and the nickname as string.</summary>
    public override string ToString()
    {
      return Strings.WordSequence(CodeAsHex, Nickname);
    }
  }// class
}// namespace 
