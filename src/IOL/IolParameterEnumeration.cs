/*
 * Holds a one- or two-byte choice parameter whose allowed numbers and names come from an enum type
 * given at construction. Keys gets one entry per enum member. Numeric reads and writes the raw
 * number, Value maps between numbers and key names, and Validity checks the number against Keys.
 */
using Selvinex.Common;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvinex.IOL {
  public class IolParameterEnumeration : IolParameterNumeric {
    /// <summary>
    /// Byte count of Data; only 1 and 2 are handled, and any other count makes Numeric throw
    /// NotSupportedException.
    /// </summary>
    private readonly byte length;
    private readonly Type enumeration;

    public List<NamedValue<uint>> Keys { get; private set; }

    public override double Numeric {
      get {
        switch(length) {
          case 1:
            return Data[0];
          case 2:
            // The two-byte form uses BitConverter's native order without reversing.
            return BitConverter.ToUInt16(Data, 0);
          default:
            throw new NotSupportedException();
        }
      }
      set {
        switch(length) {
          case 1:
            Data = new byte[] {
              Convert.ToByte(value)
            };
            break;
          case 2:
            Data = BitConverter.GetBytes((ushort) value);
            break;
          default:
            throw new NotSupportedException();
        }
      }
    }

    public override string Type => Localizer.GetString(IolParameterType.TypeXBitEnumeration, length * 8);

    public override IolParameterValidity Validity {
      get {
        if(Data == null) {
          return IolParameterValidity.NoData;
        }

        if(Data.Length != length) {
          return IolParameterValidity.WrongLength;
        }

        // This check comes after the length test because Numeric reads Data at the expected size.
        if(!Keys.Any(i => i.Value == Numeric)) {
          return IolParameterValidity.OutOfRange;
        }

        return IolParameterValidity.Ok;
      }
    }

    public override string Value {
      get {
        if(Keys.Count > 0) {
          // First throws InvalidOperationException when no key matches; Validity reports that case
          // as OutOfRange.
          return Keys.First(i => i.Value == Numeric).Name;
        }
        else {
          return Numeric.ToString();
        }
      }
      set {
        var key = Keys.FirstOrDefault(i => i.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));

        // A matching name wins. Otherwise the text must parse as an unsigned number, so 3 is
        // stored even when no key has that value.
        Numeric = key != null ? key.Value : uint.Parse(value);
      }
    }

    public IolParameterEnumeration(IolIsduCode code, bool write, IolParameterGroup group, byte length, Type enumeration) : base(code, string.Empty, write, group) {
      this.length = length;

      Keys = new List<NamedValue<uint>>();

      this.enumeration = enumeration;

      foreach(var item in Enum.GetValues(this.enumeration)) {
        var member = (Enum) item;

        // Convert.ToUInt32 throws OverflowException for an enum member with a negative value.
        Keys.Add(new NamedValue<uint>(Convert.ToUInt32(member), member.ToString(), member.GetEnglishString(), member.GetGermanString(), string.Empty));
      }
    }

    /// <summary>
    /// Passes the enum type so the clone rebuilds Keys; Data is not passed.
    /// </summary>
    protected override IolParameter CloneParameter() => new IolParameterEnumeration(Code, Writable, Group, length, enumeration);
  }
}
