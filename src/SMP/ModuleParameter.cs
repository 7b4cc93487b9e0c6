/*
 * Holds the raw bytes of one device parameter together with its ParameterDescriptor and,
 * optionally, the ModuleConfiguration it belongs to, and works out everything else from those
 * bytes on demand. Reading goes Data → GetValidity → NumericValue or GetTextValue, so every number
 * or text shown is recomputed from the current bytes and nothing is cached. Writing goes the other
 * way: SetTextValue parses text according to the data type and display format, and usually passes
 * the number to SetNumericValue, which replaces Data with a newly encoded array. The configuration
 * supplies the unit system, which decides how DT_VAR32 is encoded and which unit string applies,
 * and it lets IsIrrelevant look up sibling parameters. CopyDataToSnapshot and CopyDataFromSnapshot
 * keep a separate copy of Data for change detection and restore.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using Selvinex.Common;

namespace Selvinex.SMP
{
    public class ModuleParameter
    {
        /// <summary>
        /// Separate copy of Data taken by CopyDataToSnapshot. It stays null until the first copy,
        /// and it is only ever assigned clones, so later changes to the bytes of Data cannot reach
        /// it.
        /// </summary>
        private byte[] snapshot;

        public ParameterDescriptor Descriptor { get; private set; }
        public ModuleConfiguration Configuration { get; private set; }
        /// <summary>
        /// Raw parameter bytes in BitConverter's byte order. Null means no value has been read or
        /// set yet, and GetValidity then reports NoData. Its length is not enforced on assignment;
        /// a wrong length only shows up as WrongLength.
        /// </summary>
        public byte[] Data { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Recomputed on every access, so it always reflects the current Data and, for DT_VAR32,
        /// the configuration's current unit system.
        /// </summary>
        public ModuleParameterValidity Validity
        {
            get { return GetValidity(); }
        }
        public bool IsValid
        {
            get { return Validity == ModuleParameterValidity.Ok; }
        }

        public string Unit
        {
            get { return GetUnit(); }
        }

        /// <summary>
        /// True only when the descriptor lists at least one irrelevance condition and every one of
        /// them matches. The explicit empty check matters because All over an empty sequence would
        /// return true. A condition whose referenced parameter is missing from the configuration,
        /// is non-numeric or is invalid counts as not matching, so the parameter is then treated as
        /// relevant.
        /// </summary>
        public bool IsIrrelevant
        {
            get
            {
                if (Configuration == null || Descriptor.Irrelevance.Length == 0) return false;
                else return Descriptor.Irrelevance.All(i =>
                                                           {
                                                               ModuleParameter b;
                                                               return Configuration.TryGetParameterByCode((SmpAdiParamCode)i.Reference, out b) &&
                                                                      b.IsNumeric && b.IsValid && i.Match(b.NumericValue);
                                                           });
            }
        }

        /// <summary>
        /// DT_BOOL and DT_ENUM count as numeric here, so they go through the numeric range and
        /// enumeration checks in GetValidity.
        /// </summary>
        public bool IsNumeric
        {
            get { return Descriptor.Type != SmpDataType.DT_NONE && Descriptor.Type != SmpDataType.DT_STRING && Descriptor.Type != SmpDataType.DT_BINARY; }
        }

        public double NumericValue
        {
            get { return GetNumericValue(); }
            set { SetNumericValue(value); }
        }

        /// <summary>
        /// An invalid parameter shows the localized name of its validity state instead of a value,
        /// so GetTextValue is only reached once the length and range checks have passed.
        /// </summary>
        public string TextValue
        {
            get { return IsValid ? GetTextValue() : Localizer.GetString(Validity); }
            set { SetTextValue(value); }
        }

        public string TextValueWithUnit
        {
            get { return IsValid ? Strings.WordSequence(GetTextValue(), Unit) : Localizer.GetString(Validity); }
        }

        /// <summary>
        /// Resolves DT_VAR32 to the type it is actually stored as: DT_INT32 when the
        /// configuration's unit system is integer, otherwise DT_FLOAT, including when there is no
        /// configuration. All other types are returned unchanged.
        /// </summary>
        public SmpDataType ContextualDataType
        {
            get { return Descriptor.Type == SmpDataType.DT_VAR32 ? (Configuration != null && Configuration.UnitSystem.IsInteger ? SmpDataType.DT_INT32 : SmpDataType.DT_FLOAT) : Descriptor.Type; }
        }

        /// <summary>
        /// Both null counts as alike; exactly one null counts as different. Otherwise the bytes are
        /// compared with Bytes.Identical.
        /// </summary>
        public bool IsSnapshotAlike
        {
            get { return ((Data == null && snapshot == null)) || (Data != null && snapshot != null && Bytes.Identical(Data, snapshot)); }
        }

        public ModuleParameter(ParameterDescriptor descriptor, ModuleConfiguration configuration)
        {
            Descriptor = descriptor;
            Configuration = configuration;
        }

        /// <summary>
        /// Without a configuration, DT_VAR32 is read and written as a float, Unit is always empty
        /// and IsIrrelevant is always false.
        /// </summary>
        public ModuleParameter(ParameterDescriptor descriptor)
            : this(descriptor, null)
        { }

        public override string ToString()
        {
            return String.Format("{0}: {1}", Descriptor, IsValid ? TextValue : Localizer.GetString(Validity));
        }

        /// <summary>
        /// Data and snapshot are cloned, so editing the copy's bytes leaves this instance
        /// untouched. Descriptor and Configuration are shared by reference, and Tag is not copied.
        /// </summary>
        public ModuleParameter Clone()
        {
            var result = new ModuleParameter(Descriptor, Configuration);
            if (Data != null) result.Data = (byte[])Data.Clone();
            if (snapshot != null) result.snapshot = (byte[])snapshot.Clone();
            return result;
        }

        /// <summary>
        /// The checks run in a fixed order, and each one relies on the one before it: null, then
        /// byte length, then date and time fields, then numeric range. The length check must come
        /// first because the later checks index Data[0..3] and call BitConverter, and either would
        /// throw on a short array.
        /// </summary>
        private ModuleParameterValidity GetValidity()
        {
            if (Data == null) return ModuleParameterValidity.NoData;
            // && binds tighter than ||, so each line is one type paired with its required length.
            // DT_BINARY is checked only in MAC format, where it must be 6 bytes; DT_STRING and
            // other DT_BINARY values may have any length.
            if (Descriptor.Type == SmpDataType.DT_UINT8 && Data.Length != 1
                || Descriptor.Type == SmpDataType.DT_INT8 && Data.Length != 1
                || Descriptor.Type == SmpDataType.DT_UINT16 && Data.Length != 2
                || Descriptor.Type == SmpDataType.DT_INT16 && Data.Length != 2
                || Descriptor.Type == SmpDataType.DT_UINT32 && Data.Length != 4
                || Descriptor.Type == SmpDataType.DT_INT32 && Data.Length != 4
                || Descriptor.Type == SmpDataType.DT_UINT64 && Data.Length != 8
                || Descriptor.Type == SmpDataType.DT_INT64 && Data.Length != 8
                || Descriptor.Type == SmpDataType.DT_FLOAT && Data.Length != 4
                || Descriptor.Type == SmpDataType.DT_DOUBLE && Data.Length != 8
                || Descriptor.Type == SmpDataType.DT_BOOL && Data.Length != 1
                || Descriptor.Type == SmpDataType.DT_BINARY && Descriptor.Format == SmpParamDisplayFormat.MAC && Data.Length != 6
                || Descriptor.Type == SmpDataType.DT_ENUM && Data.Length != 2
                || Descriptor.Type == SmpDataType.DT_VAR32 && Data.Length != 4) return ModuleParameterValidity.WrongLength;

            // A date is stored as century, year in century, month and day, one byte each. For
            // example, the bytes 20, 24, 3, 15 are checked as 15 March 2024.
            if (Descriptor.Type == SmpDataType.DT_UINT32 && Descriptor.Format == SmpParamDisplayFormat.Date && !Utils.IsValidDate(Data[0] * 100 + Data[1], Data[2], Data[3])) return ModuleParameterValidity.InvalidValue;
            // A time uses bytes 1 to 3 for hours, minutes and seconds; byte 0 is not examined.
            if (Descriptor.Type == SmpDataType.DT_UINT32 && Descriptor.Format == SmpParamDisplayFormat.Time && !Utils.IsValidTime(Data[1], Data[2], Data[3])) return ModuleParameterValidity.InvalidValue;

            // NaN and infinity can only come from DT_FLOAT, DT_DOUBLE or a float DT_VAR32, because
            // the integer types always decode to finite values.
            if (IsNumeric)
            {
                var value = NumericValue;
                // Reads as (enumeration present and value not among its entries) or below Minimum
                // or above Maximum. An enumerated value must therefore satisfy both the list and
                // the bounds.
                if (Double.IsNaN(value) || Double.IsInfinity(value)) return ModuleParameterValidity.InvalidValue;
                else if (Descriptor.Enumeration.Length > 0 && !Descriptor.Enumeration.Any(i => i.Value == value) || value < Descriptor.Minimum || value > Descriptor.Maximum) return ModuleParameterValidity.OutOfRange;
            }
            else if (Descriptor.Enumeration.Length > 0) return ModuleParameterValidity.OutOfRange;
            return ModuleParameterValidity.Ok;
        }

        /// <summary>
        /// The descriptor keeps two unit kinds, Integer and Floating, and the configuration's unit
        /// system picks one. Motion quantities such as range and velocity take their text from the
        /// unit system itself; physical units come from Localizer. With no configuration, or an
        /// invalid unit system, the result is empty.
        /// </summary>
        private string GetUnit()
        {
            if (Configuration != null && Configuration.UnitSystem.IsValid)
            {
                var unit = Configuration.UnitSystem.IsInteger ? Descriptor.Integer : Descriptor.Floating;
                switch (unit)
                {
                    case SmpParamUnitFormat.None: return String.Empty;

                    case SmpParamUnitFormat.Range: return Configuration.UnitSystem.RangeUnit;
                    case SmpParamUnitFormat.Velocity: return Configuration.UnitSystem.VelocityUnit;
                    case SmpParamUnitFormat.Acceleration: return Configuration.UnitSystem.AccelerationUnit;
                    case SmpParamUnitFormat.Jerk: return Configuration.UnitSystem.JerkUnit;

                    case SmpParamUnitFormat.Ampere: return Localizer.GetString(SmpUnitCode.Ampere);
                    case SmpParamUnitFormat.MilliAmpere: return Localizer.GetString(SmpUnitCode.MilliAmpere);
                    case SmpParamUnitFormat.MicroAmpere: return Localizer.GetString(SmpUnitCode.MicroAmpere);

                    case SmpParamUnitFormat.Second: return Localizer.GetString(SmpUnitCode.Second);
                    case SmpParamUnitFormat.MilliSecond: return Localizer.GetString(SmpUnitCode.MilliSecond);
                    case SmpParamUnitFormat.MicroSecond: return Localizer.GetString(SmpUnitCode.MicroSecond);

                    case SmpParamUnitFormat.Celsius: return Localizer.GetString(SmpUnitCode.Celsius);

                    case SmpParamUnitFormat.Percent: return Localizer.GetString(SmpUnitCode.Percent);

                    case SmpParamUnitFormat.Volt: return Localizer.GetString(SmpUnitCode.Volt);
                    case SmpParamUnitFormat.MilliVolt: return Localizer.GetString(SmpUnitCode.MilliVolt);
                    case SmpParamUnitFormat.MicroVolt: return Localizer.GetString(SmpUnitCode.MicroVolt);

                    case SmpParamUnitFormat.Ohm: return Localizer.GetString(SmpUnitCode.Ohm);
                    case SmpParamUnitFormat.MilliOhm: return Localizer.GetString(SmpUnitCode.MilliOhm);
                    case SmpParamUnitFormat.MicroOhm: return Localizer.GetString(SmpUnitCode.MicroOhm);

                    case SmpParamUnitFormat.Henry: return Localizer.GetString(SmpUnitCode.Henry);
                    case SmpParamUnitFormat.MilliHenry: return Localizer.GetString(SmpUnitCode.MilliHenry);
                    case SmpParamUnitFormat.MicroHenry: return Localizer.GetString(SmpUnitCode.MicroHenry);

                    case SmpParamUnitFormat.NewtonMetrePerAmpere: return Localizer.GetString(SmpUnitCode.NewtonMetrePerAmpere);
                    case SmpParamUnitFormat.MilliNewtonMetrePerAmpere: return Localizer.GetString(SmpUnitCode.MilliNewtonMetrePerAmpere);
                    case SmpParamUnitFormat.MicroNewtonMetrePerAmpere: return Localizer.GetString(SmpUnitCode.MicroNewtonMetrePerAmpere);

                    case SmpParamUnitFormat.Hertz: return Localizer.GetString(SmpUnitCode.Hertz);
                    case SmpParamUnitFormat.KiloHertz: return Localizer.GetString(SmpUnitCode.KiloHertz);
                    case SmpParamUnitFormat.MegaHertz: return Localizer.GetString(SmpUnitCode.MegaHertz);

                    case SmpParamUnitFormat.Baud: return Localizer.GetString(SmpUnitCode.Baud);
                    case SmpParamUnitFormat.KiloBaud: return Localizer.GetString(SmpUnitCode.KiloBaud);
                    case SmpParamUnitFormat.MegaBaud: return Localizer.GetString(SmpUnitCode.MegaBaud);

                    case SmpParamUnitFormat.Bit: return Localizer.GetString(SmpUnitCode.Bit);
                    case SmpParamUnitFormat.KiloBit: return Localizer.GetString(SmpUnitCode.KiloBit);
                    case SmpParamUnitFormat.MegaBit: return Localizer.GetString(SmpUnitCode.MegaBit);

                    case SmpParamUnitFormat.VoltPerAmpere: return Localizer.GetString(SmpUnitCode.VoltPerAmpere);
                    case SmpParamUnitFormat.MilliVoltPerAmpere: return Localizer.GetString(SmpUnitCode.MilliVoltPerAmpere);
                    case SmpParamUnitFormat.MicroVoltPerAmpere: return Localizer.GetString(SmpUnitCode.MicroVoltPerAmpere);

                    case SmpParamUnitFormat.NewtonMetreSecondPerRad: return Localizer.GetString(SmpUnitCode.NewtonMetreSecondPerRad);
                    case SmpParamUnitFormat.MilliNewtonMetreSecondPerRad: return Localizer.GetString(SmpUnitCode.MilliNewtonMetreSecondPerRad);
                    case SmpParamUnitFormat.MicroNewtonMetreSecondPerRad: return Localizer.GetString(SmpUnitCode.MicroNewtonMetreSecondPerRad);
                }
                // Reached for any unit kind not listed above, so adding a new SmpParamUnitFormat
                // value needs a matching case here.
                throw new NotSupportedException();
            }
            else return String.Empty;
        }

        /// <summary>
        /// Assumes Data has already passed the length check in GetValidity; a short array throws
        /// here. DT_UINT64 and DT_INT64 above 2^53 lose precision when widened to double.
        /// </summary>
        private double GetNumericValue()
        {
            switch (Descriptor.Type)
            {
                case SmpDataType.DT_UINT8: return Data[0];
                // unchecked reinterprets the byte as two's complement, so 0xFF reads as -1.
                case SmpDataType.DT_INT8: return unchecked((sbyte)Data[0]);

                case SmpDataType.DT_UINT16: return BitConverter.ToUInt16(Data, 0);
                case SmpDataType.DT_INT16: return BitConverter.ToInt16(Data, 0);

                case SmpDataType.DT_UINT32: return BitConverter.ToUInt32(Data, 0);
                case SmpDataType.DT_INT32: return BitConverter.ToInt32(Data, 0);

                case SmpDataType.DT_UINT64: return BitConverter.ToUInt64(Data, 0);
                case SmpDataType.DT_INT64: return BitConverter.ToInt64(Data, 0);

                case SmpDataType.DT_FLOAT: return BitConverter.ToSingle(Data, 0);
                case SmpDataType.DT_DOUBLE: return BitConverter.ToDouble(Data, 0);

                case SmpDataType.DT_BOOL: return (Data[0] != 0) ? 1 : 0;
                case SmpDataType.DT_ENUM: return BitConverter.ToUInt16(Data, 0);
                // This must agree with SetNumericValue and GetTextValue: integer unit systems
                // store a 32-bit int, and all other cases store a single-precision float in the
                // same 4 bytes.
                case SmpDataType.DT_VAR32: return Configuration != null && Configuration.UnitSystem.IsInteger ? BitConverter.ToInt32(Data, 0) : BitConverter.ToSingle(Data, 0);

                // DT_NONE, DT_STRING and DT_BINARY have no numeric form, which matches IsNumeric
                // being false for them.
                default: throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Always replaces Data with a new array of the type's exact length rather than writing
        /// into the existing one. Convert rounds to the nearest integer with ties going to even, so
        /// 2.5 stores 2 and 3.5 stores 4, and it throws OverflowException when the value does not
        /// fit the target type.
        /// </summary>
        protected virtual void SetNumericValue(double value)
        {
            switch (Descriptor.Type)
            {
                case SmpDataType.DT_UINT8: Data = new byte[] { Convert.ToByte(value) }; break;
                // Converts to sbyte first so that the range check is for -128..127; the unchecked
                // cast then keeps the two's complement bit pattern, so -1 is stored as 0xFF.
                case SmpDataType.DT_INT8: Data = new byte[] { unchecked((byte)Convert.ToSByte(value)) }; break;

                case SmpDataType.DT_UINT16: Data = BitConverter.GetBytes(Convert.ToUInt16(value)); break;
                case SmpDataType.DT_INT16: Data = BitConverter.GetBytes(Convert.ToInt16(value)); break;

                case SmpDataType.DT_UINT32: Data = BitConverter.GetBytes(Convert.ToUInt32(value)); break;
                case SmpDataType.DT_INT32: Data = BitConverter.GetBytes(Convert.ToInt32(value)); break;

                case SmpDataType.DT_UINT64: Data = BitConverter.GetBytes(Convert.ToUInt64(value)); break;
                case SmpDataType.DT_INT64: Data = BitConverter.GetBytes(Convert.ToInt64(value)); break;

                case SmpDataType.DT_FLOAT: Data = BitConverter.GetBytes(Convert.ToSingle(value)); break;
                case SmpDataType.DT_DOUBLE: Data = BitConverter.GetBytes(value); break;

                // BitConverter.GetBytes(bool) yields one byte, 1 or 0, which matches the 1-byte
                // length check for DT_BOOL.
                case SmpDataType.DT_BOOL: Data = BitConverter.GetBytes(value != 0 ? true : false); break;
                case SmpDataType.DT_ENUM: Data = BitConverter.GetBytes(Convert.ToUInt16(value)); break;
                case SmpDataType.DT_VAR32: Data = Configuration != null && Configuration.UnitSystem.IsInteger ? BitConverter.GetBytes(Convert.ToInt32(value)) : BitConverter.GetBytes(Convert.ToSingle(value)); break;

                default: throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Only called after IsValid, so when an enumeration exists, First is guaranteed to find
        /// the entry whose value passed the membership check in GetValidity. The branch order puts
        /// enumeration names ahead of every type-specific format.
        /// </summary>
        private string GetTextValue()
        {
            if (Descriptor.Enumeration.Length > 0) return Descriptor.Enumeration.First(i => i.Value == NumericValue).Name;
            else if (Descriptor.Type == SmpDataType.DT_NONE) return String.Empty;
            else if (Descriptor.Type == SmpDataType.DT_UINT8)
            {
                var b = Data[0];
                // HexFull pads to the full width of the type with a 0x prefix; HexShort prints the
                // minimum number of digits with no prefix. For example, 10 gives "0x0A" and "A".
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X2}", b);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return b.ToString("X");
                else return b.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_INT8)
            {
                var b = unchecked((sbyte)Data[0]);
                // Hex formatting of a negative sbyte prints its two's complement, so -1 shows as
                // "0xFF".
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X2}", b);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return b.ToString("X");
                else return b.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_UINT16)
            {
                var w = BitConverter.ToUInt16(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X4}", w);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return w.ToString("X");
                else if (Descriptor.Format == SmpParamDisplayFormat.Version) return Smp.FormatVersion(w);
                else if (Descriptor.Format == SmpParamDisplayFormat.OtpAssembly) return String.Format("{0:D2}/{1}", (w >> 8), (w & 0xFF) + 2000);
                else return w.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_INT16)
            {
                var w = BitConverter.ToInt16(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X4}", w);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return w.ToString("X");
                else return w.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_UINT32)
            {
                var d = BitConverter.ToUInt32(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X8}", d);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return d.ToString("X");
                else if (Descriptor.Format == SmpParamDisplayFormat.Date) return new DateTime(Data[0] * 100 + Data[1], Data[2], Data[3]).ToString("dd.MM.yyyy");
                else if (Descriptor.Format == SmpParamDisplayFormat.Time) return new TimeSpan(Data[1], Data[2], Data[3]).ToString(@"hh\:mm\:ss");
                else if (Descriptor.Format == SmpParamDisplayFormat.IP) return new IPAddress(Data).ToString();
                else return d.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_INT32 || (Descriptor.Type == SmpDataType.DT_VAR32 && Configuration != null && Configuration.UnitSystem.IsInteger))
            {
                var d = BitConverter.ToInt32(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X8}", d);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return d.ToString("X");
                else return d.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_UINT64)
            {
                var q = BitConverter.ToUInt64(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X16}", q);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return q.ToString("X");
                else if (Descriptor.Format == SmpParamDisplayFormat.MAC) return BitConverter.ToString(new byte[] { Data[7], Data[6], Data[5], Data[4], Data[3], Data[2] }).Replace('-', ':');
                else return q.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_INT64)
            {
                var q = BitConverter.ToInt64(Data, 0);
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return String.Format("0x{0:X16}", q);
                else if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return q.ToString("X");
                else return q.ToString();
            }
            else if (Descriptor.Type == SmpDataType.DT_FLOAT || (Descriptor.Type == SmpDataType.DT_VAR32 && (Configuration == null || !Configuration.UnitSystem.IsInteger)))
            {
                // The float is passed through Utils.RoundDouble with 6 before formatting. The
                // default pattern prints at most six decimals without trailing zeros, so 1.5 shows
                // as "1.5".
                var r = (float)Utils.RoundDouble(BitConverter.ToSingle(Data, 0), 6);
                if (Descriptor.Format == SmpParamDisplayFormat.Decimals0) return r.ToString("0");
                else if (Descriptor.Format == SmpParamDisplayFormat.Decimals1) return r.ToString("0.0");
                else return r.ToString("0.######");
            }
            else if (Descriptor.Type == SmpDataType.DT_DOUBLE)
            {
                var r = Utils.RoundDouble(BitConverter.ToDouble(Data, 0), 14);
                if (Descriptor.Format == SmpParamDisplayFormat.Decimals0) return r.ToString("0");
                else if (Descriptor.Format == SmpParamDisplayFormat.Decimals1) return r.ToString("0.0");
                else return r.ToString("0.##############");
            }
            else if (Descriptor.Type == SmpDataType.DT_STRING) return Encoding.ASCII.GetString(Data);
            else if (Descriptor.Type == SmpDataType.DT_BOOL) return Localizer.GetBooleanString(Data[0] != 0);
            else if (Descriptor.Type == SmpDataType.DT_BINARY)
            {
                // BitConverter.ToString joins bytes with '-', which the MAC format turns into ':'.
                if (Descriptor.Format == SmpParamDisplayFormat.MAC) return BitConverter.ToString(Data).Replace('-', ':');
                else return BitConverter.ToString(Data);
            }
            else if (Descriptor.Type == SmpDataType.DT_ENUM) return BitConverter.ToUInt16(Data, 0).ToString();

            throw new NotSupportedException();
        }

        /// <summary>
        /// Most branches parse the text and assign NumericValue, so encoding and range conversion
        /// happen in SetNumericValue. The 64-bit, IP, string, bool and binary branches write Data
        /// directly. Parsing failures throw FormatException or OverflowException and leave Data
        /// unchanged, because Data is only assigned after a successful parse.
        /// </summary>
        private void SetTextValue(string value)
        {
            if (Descriptor.Enumeration.Length > 0)
            {
                // A case-insensitive match on the entry name wins. Otherwise the text is taken as
                // a plain number, which may not belong to the enumeration; GetValidity will then
                // report OutOfRange.
                var e = Descriptor.Enumeration.FirstOrDefault(i => i.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));
                if (e != null) NumericValue = e.Value;
                else NumericValue = Double.Parse(value);
            }
            else if (Descriptor.Type == SmpDataType.DT_UINT8) NumericValue = Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort ? Byte.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber) : Byte.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_INT8) NumericValue = Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort ? SByte.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber) : SByte.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_UINT16)
            {
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort) NumericValue = UInt16.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber);
                else if (Descriptor.Format == SmpParamDisplayFormat.Version)
                {
                    // Major and minor are packed as Major * 100 + Minor, so "3.12" stores 312. A
                    // minor value of 100 or more overflows into the major digits.
                    var v = Version.Parse(value);
                    NumericValue = Convert.ToUInt16(v.Major * 100 + v.Minor);
                }
                else if (Descriptor.Format == SmpParamDisplayFormat.OtpAssembly)
                {
                    var a = value.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    // Inverse of the display format: "07/2023" becomes (7 << 8) | 23 = 0x0717. A
                    // year outside 2000..2255 makes Byte.Parse throw.
                    NumericValue = (Byte.Parse(a[0]) << 8) | Byte.Parse((UInt16.Parse(a[1]) - 2000).ToString());
                }
                else NumericValue = UInt16.Parse(value);
            }
            else if (Descriptor.Type == SmpDataType.DT_INT16) NumericValue = Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort ? Int16.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber) : Int16.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_UINT32)
            {
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort) NumericValue = UInt32.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber);
                else if (Descriptor.Format == SmpParamDisplayFormat.Date)
                {
                    // Expects day.month.year text, as produced by GetTextValue, and lets DateTime
                    // reject impossible dates before anything is stored.
                    var d = value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    var a = new DateTime(Int32.Parse(d[2]), Int32.Parse(d[1]), Int32.Parse(d[0]));
                    // Packs century, year in century, month and day into bytes 0 to 3. For
                    // example, 15.03.2024 gives 20 | 24 << 8 | 3 << 16 | 15 << 24 = 251861012,
                    // whose bytes read back as 20, 24, 3, 15.
                    NumericValue = a.Year / 100 | ((a.Year % 100) << 8) | (a.Month << 16) | (a.Day << 24);
                }
                else if (Descriptor.Format == SmpParamDisplayFormat.Time)
                {
                    var d = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    var a = new TimeSpan(Int32.Parse(d[0]), Int32.Parse(d[1]), Int32.Parse(d[2]));
                    // Hours, minutes and seconds go into bytes 1 to 3 and byte 0 stays zero,
                    // matching the layout read in GetTextValue. For example, 12:30:45 gives bytes
                    // 0, 12, 30, 45.
                    NumericValue = (a.Hours << 8) | (a.Minutes << 16) | (a.Seconds << 24);
                }
                else if (Descriptor.Format == SmpParamDisplayFormat.IP) Data = IPAddress.Parse(value).GetAddressBytes();
                else NumericValue = UInt32.Parse(value);
            }
            else if (Descriptor.Type == SmpDataType.DT_INT32 || (Descriptor.Type == SmpDataType.DT_VAR32 && Configuration != null && Configuration.UnitSystem.IsInteger)) NumericValue = Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort ? Int32.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber) : Int32.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_UINT64)
            {
                if (Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort) Data = BitConverter.GetBytes(UInt64.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber));
                else if (Descriptor.Format == SmpParamDisplayFormat.MAC)
                {
                    // Colons are removed so that PhysicalAddress.Parse sees plain hex digits.
                    var a = PhysicalAddress.Parse(value.Replace(":", ""));
                    Data = new byte[8];
                    // Reverses the six octets into Data[7] down to Data[2], leaving Data[0] and
                    // Data[1] zero, which is exactly the layout GetTextValue reads back.
                    for (var i = 0; i < 6; i++) Data[7 - i] = a.GetAddressBytes()[i];
                }
                else Data = BitConverter.GetBytes(UInt64.Parse(value));
            }
            else if (Descriptor.Type == SmpDataType.DT_INT64) Data = BitConverter.GetBytes(Descriptor.Format == SmpParamDisplayFormat.HexFull || Descriptor.Format == SmpParamDisplayFormat.HexShort ? Int64.Parse(value.Replace("0x", String.Empty), NumberStyles.HexNumber) : Int64.Parse(value));
            else if (Descriptor.Type == SmpDataType.DT_FLOAT || (Descriptor.Type == SmpDataType.DT_VAR32 && (Configuration == null || !Configuration.UnitSystem.IsInteger))) NumericValue = Single.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_DOUBLE) NumericValue = Double.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_STRING) Data = Encoding.ASCII.GetBytes(value);
            else if (Descriptor.Type == SmpDataType.DT_BOOL)
            {
                // The localized words for false and true are tried first, case-insensitively;
                // otherwise the text must be "True" or "False" in the invariant form that
                // Boolean.Parse accepts.
                if (Localizer.GetBooleanString(false).Equals(value, StringComparison.InvariantCultureIgnoreCase)) Data = BitConverter.GetBytes(false);
                else if (Localizer.GetBooleanString(true).Equals(value, StringComparison.InvariantCultureIgnoreCase)) Data = BitConverter.GetBytes(true);
                else Data = BitConverter.GetBytes(Boolean.Parse(value));
            }
            else if (Descriptor.Type == SmpDataType.DT_BINARY) Data = Descriptor.Format == SmpParamDisplayFormat.MAC ? Bytes.Extract(PhysicalAddress.Parse(value.Replace(":", "-")).GetAddressBytes(), 6) : Bytes.Parse(value);
            else if (Descriptor.Type == SmpDataType.DT_ENUM) NumericValue = UInt16.Parse(value);
            else throw new NotSupportedException();
        }

        /// <summary>
        /// Call after loading or saving the device value, so that IsSnapshotAlike compares later
        /// edits against it. A null Data gives a null snapshot.
        /// </summary>
        public void CopyDataToSnapshot()
        {
            snapshot = Data != null ? (byte[])Data.Clone() : null;
        }

        /// <summary>
        /// Restores Data as a fresh clone, so the snapshot stays intact and the restore can be
        /// repeated.
        /// </summary>
        public void CopyDataFromSnapshot()
        {
            Data = snapshot != null ? (byte[])snapshot.Clone() : null;
        }
    }
}
