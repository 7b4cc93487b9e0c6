/*
 * Holds a raw byte parameter of one fixed length, shown as dash-separated hex text and parsed back
 * through Bytes.FromString.
 */
using Selvinex.Common;

using System;

namespace Selvinex.IOL {
  public class IolParameterBinary : IolParameter {
    public byte Length { get; private set; }

    public override string Type => Localizer.GetString(IolParameterType.TypeBinaryData);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        // Unlike the text parameter, the length must match exactly: with Length 6, both 5 and 7
        // bytes report WrongLength.
        return Data.Length != Length ? IolParameterValidity.WrongLength : IolParameterValidity.Ok;
      }
    }

    public override string Value {
      // BitConverter formats the bytes 0x0A 0xFF as 0A-FF.
      get => BitConverter.ToString(Data);
      set => Data = Bytes.FromString(value);
    }

    public IolParameterBinary(IolIsduCode code, string unit, bool write, IolParameterGroup group, byte length) : base(code, unit, write, group) => Length = length;

    protected override IolParameter CloneParameter() => new IolParameterBinary(Code, Unit, Writable, Group, Length);
  }
}
