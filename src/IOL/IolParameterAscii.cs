/*
 * Holds a text parameter as ASCII bytes with an upper length limit. Value decodes the bytes as a
 * null-terminated string and encodes text back with ASCII.
 */
using Selvinex.Common;

using System.Text;

namespace Selvinex.IOL {
  public class IolParameterAscii : IolParameter {
    public byte Length { get; private set; }

    public override string Type => Localizer.GetString(IolParameterType.TypeAsciiString);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        // Shorter data passes, so a limit of 10 accepts 4 bytes but reports 11 bytes as
        // WrongLength.
        return Data.Length > Length ? IolParameterValidity.WrongLength : IolParameterValidity.Ok;
      }
    }

    public override string Value {
      get => Strings.FromNullTerminated(Data);
      // Characters outside ASCII become '?' when encoded.
      set => Data = Encoding.ASCII.GetBytes(value);
    }

    public IolParameterAscii(IolIsduCode code, string unit, bool write, IolParameterGroup group, byte length) : base(code, unit, write, group) => Length = length;

    protected override IolParameter CloneParameter() => new IolParameterAscii(Code, Unit, Writable, Group, Length);
  }
}
