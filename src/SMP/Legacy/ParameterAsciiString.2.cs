using System;
using System.Text;

namespace Selvinex.SMP.Legacy
{
  /// <summary>Die Klasse ParameterAsciiString dient der Handhabung eines Parameters, dessen Wert den Datentyp ASCII-String besitzt.</summary>
  public class ParameterAsciiString : ConfigurationParameter
  {
    public override string Text
    {
      // Bytes outside the ASCII range are decoded as '?'. A null Data throws here instead of
      // giving an empty string.
      get { return Encoding.ASCII.GetString(Data); }
      // Characters outside ASCII are stored as '?', so reading Text back may differ from what was
      // set.
      set { Data = Encoding.ASCII.GetBytes(value); }
    }

    public override ConfigurationParameterDataValidity Validity
    {
      // Any non-null data, even an empty array, counts as Ok.
      get { return (Data == null) ? ConfigurationParameterDataValidity.NoData : ConfigurationParameterDataValidity.Ok; }
    }

    public ParameterAsciiString(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
      : base(SmpDataType.DT_STRING, code, read, write, group)
    {
    }

    protected override ConfigurationParameter CloneConfigurationParameter()
    {
      // The clone copies only the descriptor fields, not the current Data.
      return new ParameterAsciiString(Code, Read, Write, Group);
    }

  }// class
}// namespace
