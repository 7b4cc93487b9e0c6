using Selvinex.Common;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace Selvinex.SMP
{
	/// <summary>
	/// One device parameter. It holds raw bytes and converts them to numbers and text according to
	/// its descriptor, with validation, units and an undo snapshot.
	/// </summary>
	public class ModuleParameter
	{
		private byte[] snapshot;

		public ParameterDescriptor Descriptor { get; private set; }
		public ModuleConfiguration Configuration { get; private set; }
		/// <summary>
		/// Raw bytes, little-endian for numeric types. They may be null, which counts as NoData.
		/// </summary>
		public byte[] Data { get; set; }
		public object Tag { get; set; }

		// Validity
		public ModuleParameterValidity Validity { get { return GetValidity(); } }
		public bool IsValid { get { return Validity == ModuleParameterValidity.Ok; } }

		// Unit
		public string Unit { get { return GetUnit(); } }

		// Irrelevance
		public bool IsIrrelevant
		{
			get
			{
				// Without a configuration, or with no conditions, the parameter is never
				// irrelevant.
				if ((Configuration == null) || (Descriptor.Irrelevance.Length <= 0)) return false;
				ModuleParameter parameter;
				// Irrelevant only when every condition holds. A referenced parameter that is
				// missing, non-numeric or invalid makes this parameter count as relevant.
				return Descriptor.Irrelevance.All(i => Configuration.TryGetParameterByCode((SmpAdiParamCode)i.Reference, out parameter) && parameter.IsNumeric && parameter.IsValid && i.Match(parameter.NumericValue));
			}
		}

		// Value
		public bool IsNumeric { get { return ((Descriptor.Type != SmpDataType.DT_UNKNOWN) && (Descriptor.Type != SmpDataType.DT_STRING) && (Descriptor.Type != SmpDataType.DT_BINARY)); } }
		public double NumericValue { get { return GetNumericValue(); } set { SetNumericValue(value); } }

		/// <summary>
		/// Invalid data is never decoded for display. The localized validity text is shown instead,
		/// because decoding could throw on a wrong length.
		/// </summary>
		public string TextValue { get { return IsValid ? GetTextValue() : Localizer.GetString(Validity); } set { SetTextValue(value); } }
		public string TextValueWithUnit { get { return IsValid ? Strings.WordSequence(GetTextValue(), Unit) : Localizer.GetString(Validity); } }

		public SmpDataType ContextualDataType
		{
			get
			{
				if (Descriptor.Type != SmpDataType.DT_VAR32) return Descriptor.Type;
				// Without a configuration, VAR32 is always treated as float, just as in the
				// numeric and text conversions.
				if ((Configuration == null) || !Configuration.UnitSystem.IsInteger) return SmpDataType.DT_FLOAT;
				return SmpDataType.DT_INT32;
			}
		}

		// Snapshot
		public bool IsSnapshotAlike
		{
			get
			{
				// Two missing arrays count as alike. One present and one missing never do.
				return ((Data == null) && (snapshot == null)) || ((Data != null) && (snapshot != null) && Bytes.Identical(Data, snapshot));
			}
		}

		public ModuleParameter(ParameterDescriptor descriptor, ModuleConfiguration configuration)
		{
			Descriptor = descriptor;
			Configuration = configuration;
		}

		public ModuleParameter(ParameterDescriptor descriptor)
			: this(descriptor, null)
		{
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", Descriptor, IsValid ? TextValue : Localizer.GetString(Validity));
		}

		public ModuleParameter Clone()
		{
			ModuleParameter result = new ModuleParameter(Descriptor, Configuration);
			// Arrays are cloned so that edits to the clone's Data or snapshot do not reach this
			// instance. Tag is not copied.
			if (Data != null) result.Data = (byte[])Data.Clone();
			if (snapshot != null) result.snapshot = (byte[])snapshot.Clone();
			return result;
		}

		private ModuleParameterValidity GetValidity()
		{
			if (Data == null) return ModuleParameterValidity.NoData;
			if (((Descriptor.Type == SmpDataType.DT_UINT8) && (Data.Length != 1))
				|| ((Descriptor.Type == SmpDataType.DT_INT8) && (Data.Length != 1))
				|| ((Descriptor.Type == SmpDataType.DT_UINT16) && (Data.Length != 2))
				|| ((Descriptor.Type == SmpDataType.DT_INT16) && (Data.Length != 2))
				|| ((Descriptor.Type == SmpDataType.DT_UINT32) && (Data.Length != 4))
				|| ((Descriptor.Type == SmpDataType.DT_INT32) && (Data.Length != 4))
				|| ((Descriptor.Type == SmpDataType.DT_UINT64) && (Data.Length != 8))
				|| ((Descriptor.Type == SmpDataType.DT_INT64) && (Data.Length != 8))
				|| ((Descriptor.Type == SmpDataType.DT_FLOAT) && (Data.Length != 4))
				|| ((Descriptor.Type == SmpDataType.DT_DOUBLE) && (Data.Length != 8))
				|| ((Descriptor.Type == SmpDataType.DT_BOOL) && (Data.Length != 1))
				|| ((Descriptor.Type == SmpDataType.DT_BINARY) && (Descriptor.Format == SmpParamDisplayFormat.MAC) && (Data.Length != 6))
				|| ((Descriptor.Type == SmpDataType.DT_ENUM) && (Data.Length != 2))
				|| ((Descriptor.Type == SmpDataType.DT_VAR32) && (Data.Length != 4))) return ModuleParameterValidity.WrongLength;
			// Date values pack the year as century in byte 0 and year-in-century in byte 1, then
			// month and day. For example, bytes 19, 99, 12, 31 give year 1999, month 12, day 31.
			// Invalid combinations are rejected here so the DateTime constructor in GetTextValue
			// cannot throw.
			if ((Descriptor.Type == SmpDataType.DT_UINT32) && (Descriptor.Format == SmpParamDisplayFormat.Date) && !Utils.IsValidDate(Data[0] * 100 + Data[1], Data[2], Data[3])) return ModuleParameterValidity.InvalidValue;
			// Time values keep hours, minutes and seconds in bytes 1 to 3; byte 0 is not part of
			// the time.
			if ((Descriptor.Type == SmpDataType.DT_UINT32) && (Descriptor.Format == SmpParamDisplayFormat.Time) && !Utils.IsValidTime(Data[1], Data[2], Data[3])) return ModuleParameterValidity.InvalidValue;
			// This runs only after the length checks pass, so the BitConverter reads in
			// NumericValue always get enough bytes.
			if (IsNumeric)
			{
				double value = NumericValue;
				// A float or double can decode to NaN or infinity. Those must be rejected before
				// the range check, because comparisons with NaN are always false and NaN would
				// slip past Minimum and Maximum.
				if (double.IsNaN(value) || double.IsInfinity(value)) return ModuleParameterValidity.InvalidValue;
				// When an enumeration exists, the value must match one of its entries exactly, and
				// it must also lie within Minimum and Maximum. Only this guarantee lets
				// GetTextValue call First without a fallback.
				if ((Descriptor.Enumeration.Length > 0) && (!Descriptor.Enumeration.Any(i => i.Value == value)) || value < Descriptor.Minimum || value > Descriptor.Maximum) return ModuleParameterValidity.OutOfRange;
			}
			else if (Descriptor.Enumeration.Length > 0) return ModuleParameterValidity.OutOfRange;
			return ModuleParameterValidity.Ok;
		}

		private string GetUnit()
		{
			// Without a configuration or a valid unit system, there is no unit. A format not
			// listed below throws rather than returning an empty unit.
			if ((Configuration != null) && Configuration.UnitSystem.IsValid)
			{
				// The integer and floating unit systems may attach different units to the same
				// parameter.
				SmpParamUnitFormat format = Configuration.UnitSystem.IsInteger ? Descriptor.Integer : Descriptor.Floating;
				if (format == SmpParamUnitFormat.None) return string.Empty;
				if (format == SmpParamUnitFormat.Range) return Configuration.UnitSystem.RangeUnit;
				if (format == SmpParamUnitFormat.Velocity) return Configuration.UnitSystem.VelocityUnit;
				if (format == SmpParamUnitFormat.Acceleration) return Configuration.UnitSystem.AccelerationUnit;
				if (format == SmpParamUnitFormat.Jerk) return Configuration.UnitSystem.JerkUnit;
				if (format == SmpParamUnitFormat.Ampere) return Localizer.GetString(SmpUnitCode.Ampere);
				if (format == SmpParamUnitFormat.MilliAmpere) return Localizer.GetString(SmpUnitCode.MilliAmpere);
				if (format == SmpParamUnitFormat.MicroAmpere) return Localizer.GetString(SmpUnitCode.MicroAmpere);
				if (format == SmpParamUnitFormat.Second) return Localizer.GetString(SmpUnitCode.Second);
				if (format == SmpParamUnitFormat.MilliSecond) return Localizer.GetString(SmpUnitCode.MilliSecond);
				if (format == SmpParamUnitFormat.MicroSecond) return Localizer.GetString(SmpUnitCode.MicroSecond);
				if (format == SmpParamUnitFormat.Celsius) return Localizer.GetString(SmpUnitCode.Celsius);
				if (format == SmpParamUnitFormat.Percent) return Localizer.GetString(SmpUnitCode.Percent);
				if (format == SmpParamUnitFormat.Volt) return Localizer.GetString(SmpUnitCode.Volt);
				if (format == SmpParamUnitFormat.MilliVolt) return Localizer.GetString(SmpUnitCode.MilliVolt);
				if (format == SmpParamUnitFormat.MicroVolt) return Localizer.GetString(SmpUnitCode.MicroVolt);
				if (format == SmpParamUnitFormat.Ohm) return Localizer.GetString(SmpUnitCode.Ohm);
				if (format == SmpParamUnitFormat.MilliOhm) return Localizer.GetString(SmpUnitCode.MilliOhm);
				if (format == SmpParamUnitFormat.MicroOhm) return Localizer.GetString(SmpUnitCode.MicroOhm);
				if (format == SmpParamUnitFormat.Henry) return Localizer.GetString(SmpUnitCode.Henry);
				if (format == SmpParamUnitFormat.MilliHenry) return Localizer.GetString(SmpUnitCode.MilliHenry);
				if (format == SmpParamUnitFormat.MicroHenry) return Localizer.GetString(SmpUnitCode.MicroHenry);
				if (format == SmpParamUnitFormat.NewtonMetrePerAmpere) return Localizer.GetString(SmpUnitCode.NewtonMetrePerAmpere);
				if (format == SmpParamUnitFormat.MilliNewtonMetrePerAmpere) return Localizer.GetString(SmpUnitCode.MilliNewtonMetrePerAmpere);
				if (format == SmpParamUnitFormat.MicroNewtonMetrePerAmpere) return Localizer.GetString(SmpUnitCode.MicroNewtonMetrePerAmpere);
				if (format == SmpParamUnitFormat.Hertz) return Localizer.GetString(SmpUnitCode.Hertz);
				if (format == SmpParamUnitFormat.KiloHertz) return Localizer.GetString(SmpUnitCode.KiloHertz);
				if (format == SmpParamUnitFormat.MegaHertz) return Localizer.GetString(SmpUnitCode.MegaHertz);
				if (format == SmpParamUnitFormat.Baud) return Localizer.GetString(SmpUnitCode.Baud);
				if (format == SmpParamUnitFormat.KiloBaud) return Localizer.GetString(SmpUnitCode.KiloBaud);
				if (format == SmpParamUnitFormat.MegaBaud) return Localizer.GetString(SmpUnitCode.MegaBaud);
				if (format == SmpParamUnitFormat.Bit) return Localizer.GetString(SmpUnitCode.Bit);
				if (format == SmpParamUnitFormat.KiloBit) return Localizer.GetString(SmpUnitCode.KiloBit);
				if (format == SmpParamUnitFormat.MegaBit) return Localizer.GetString(SmpUnitCode.MegaBit);
				if (format == SmpParamUnitFormat.VoltPerAmpere) return Localizer.GetString(SmpUnitCode.VoltPerAmpere);
				if (format == SmpParamUnitFormat.MilliVoltPerAmpere) return Localizer.GetString(SmpUnitCode.MilliVoltPerAmpere);
				if (format == SmpParamUnitFormat.MicroVoltPerAmpere) return Localizer.GetString(SmpUnitCode.MicroVoltPerAmpere);
				if (format == SmpParamUnitFormat.NewtonMetreSecondPerRad) return Localizer.GetString(SmpUnitCode.NewtonMetreSecondPerRad);
				if (format == SmpParamUnitFormat.MilliNewtonMetreSecondPerRad) return Localizer.GetString(SmpUnitCode.MilliNewtonMetreSecondPerRad);
				if (format == SmpParamUnitFormat.MicroNewtonMetreSecondPerRad) return Localizer.GetString(SmpUnitCode.MicroNewtonMetreSecondPerRad);
				throw new NotSupportedException();
			}
			return string.Empty;
		}

		/// <summary>
		/// The caller must ensure Data has the length the type needs; GetValidity checks this.
		/// Non-numeric types throw.
		/// </summary>
		private double GetNumericValue()
		{
			switch (Descriptor.Type)
			{
				case SmpDataType.DT_UINT8: return Data[0];
				case SmpDataType.DT_INT8: return (sbyte)Data[0];
				case SmpDataType.DT_UINT16: return BitConverter.ToUInt16(Data, 0);
				case SmpDataType.DT_INT16: return BitConverter.ToInt16(Data, 0);
				case SmpDataType.DT_UINT32: return BitConverter.ToUInt32(Data, 0);
				case SmpDataType.DT_INT32: return BitConverter.ToInt32(Data, 0);
				case SmpDataType.DT_UINT64: return BitConverter.ToUInt64(Data, 0);
				case SmpDataType.DT_INT64: return BitConverter.ToInt64(Data, 0);
				case SmpDataType.DT_FLOAT: return BitConverter.ToSingle(Data, 0);
				case SmpDataType.DT_DOUBLE: return BitConverter.ToDouble(Data, 0);
				case SmpDataType.DT_BOOL: return Data[0] == 0 ? 0 : 1;
				case SmpDataType.DT_ENUM: return BitConverter.ToUInt16(Data, 0);
				// The same four bytes are read as int or float depending on the unit system.
				// Switching the unit system therefore reinterprets existing data rather than
				// converting it.
				case SmpDataType.DT_VAR32: return ((Configuration != null) && Configuration.UnitSystem.IsInteger) ? BitConverter.ToInt32(Data, 0) : BitConverter.ToSingle(Data, 0);
				default: throw new InvalidCastException();
			}
		}

		/// <summary>
		/// Convert rounds to the nearest integer and throws OverflowException when the value does
		/// not fit the target type. When that happens, Data is left unchanged.
		/// </summary>
		protected virtual void SetNumericValue(double value)
		{
			switch (Descriptor.Type)
			{
				case SmpDataType.DT_UINT8: Data = new byte[] { Convert.ToByte(value) }; break;
				case SmpDataType.DT_INT8: Data = new byte[] { (byte)Convert.ToSByte(value) }; break;
				case SmpDataType.DT_UINT16: Data = BitConverter.GetBytes(Convert.ToUInt16(value)); break;
				case SmpDataType.DT_INT16: Data = BitConverter.GetBytes(Convert.ToInt16(value)); break;
				case SmpDataType.DT_UINT32: Data = BitConverter.GetBytes(Convert.ToUInt32(value)); break;
				case SmpDataType.DT_INT32: Data = BitConverter.GetBytes(Convert.ToInt32(value)); break;
				case SmpDataType.DT_UINT64: Data = BitConverter.GetBytes(Convert.ToUInt64(value)); break;
				case SmpDataType.DT_INT64: Data = BitConverter.GetBytes(Convert.ToInt64(value)); break;
				case SmpDataType.DT_FLOAT: Data = BitConverter.GetBytes(Convert.ToSingle(value)); break;
				case SmpDataType.DT_DOUBLE: Data = BitConverter.GetBytes(value); break;
				// Any non-zero value is stored as true.
				case SmpDataType.DT_BOOL: Data = BitConverter.GetBytes(value == 0 ? false : true); break;
				case SmpDataType.DT_ENUM: Data = BitConverter.GetBytes(Convert.ToUInt16(value)); break;
				// The encoding must follow the same rule as GetNumericValue, or the stored bytes
				// would be read back in the other format.
				case SmpDataType.DT_VAR32: Data = ((Configuration != null) && Configuration.UnitSystem.IsInteger) ? BitConverter.GetBytes(Convert.ToInt32(value)) : BitConverter.GetBytes(Convert.ToSingle(value)); break;
				default: throw new InvalidCastException();
			}
		}

		private string GetTextValue()
		{
			// An enumeration name takes priority over every display format.
			if (Descriptor.Enumeration.Length > 0) return Descriptor.Enumeration.First(i => i.Value == NumericValue).Name;
			switch (Descriptor.Type)
			{
				case SmpDataType.DT_UNKNOWN: return string.Empty;
				case SmpDataType.DT_UINT8:
					byte v8 = Data[0];
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X2}", v8);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return v8.ToString("X");
					return v8.ToString();
				case SmpDataType.DT_INT8:
					sbyte sb8 = (sbyte)Data[0];
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X2}", sb8);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return sb8.ToString("X");
					return sb8.ToString();
				case SmpDataType.DT_UINT16:
					ushort v16 = BitConverter.ToUInt16(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X4}", v16);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return v16.ToString("X");
					if (Descriptor.Format == SmpParamDisplayFormat.Version) return Smp.FormatVersion(v16);
					// The high byte is shown as two digits and the low byte as years past 2000.
					// For example, 0x0307 gives "03/2007".
					if (Descriptor.Format == SmpParamDisplayFormat.OtpAssembly) return string.Format("{0:D2}/{1}", v16 >> 8, (v16 & 0xFF) + 2000);
					return v16.ToString();
				case SmpDataType.DT_INT16:
					short sv16 = BitConverter.ToInt16(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X4}", sv16);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return sv16.ToString("X");
					return sv16.ToString();
				case SmpDataType.DT_UINT32:
					uint v32 = BitConverter.ToUInt32(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X8}", v32);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return v32.ToString("X");
					if (Descriptor.Format == SmpParamDisplayFormat.Date) return new DateTime(Data[0] * 100 + Data[1], Data[2], Data[3]).ToString("dd.MM.yyyy");
					if (Descriptor.Format == SmpParamDisplayFormat.Time) return new TimeSpan(Data[1], Data[2], Data[3]).ToString("hh\\:mm\\:ss");
					if (Descriptor.Format == SmpParamDisplayFormat.IP) return new IPAddress(Data).ToString();
					return v32.ToString();
				case SmpDataType.DT_INT32:
				case SmpDataType.DT_VAR32 when ((Configuration != null) && Configuration.UnitSystem.IsInteger):
					int sv32 = BitConverter.ToInt32(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X8}", sv32);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return sv32.ToString("X");
					return sv32.ToString();
				case SmpDataType.DT_UINT64:
					ulong v64 = BitConverter.ToUInt64(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X16}", v64);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return v64.ToString("X");
					// For MAC display only the upper six bytes of the little-endian value are
					// used, most significant first. The lowest two bytes are ignored.
					if (Descriptor.Format == SmpParamDisplayFormat.MAC) return BitConverter.ToString(new byte[] { Data[7], Data[6], Data[5], Data[4], Data[3], Data[2] }).Replace('-', ':');
					return v64.ToString();
				case SmpDataType.DT_INT64:
					long sv64 = BitConverter.ToInt64(Data, 0);
					if (Descriptor.Format == SmpParamDisplayFormat.HexFull) return string.Format("0x{0:X16}", sv64);
					if (Descriptor.Format == SmpParamDisplayFormat.HexShort) return sv64.ToString("X");
					return sv64.ToString();
				case SmpDataType.DT_FLOAT:
				case SmpDataType.DT_VAR32 when ((Configuration == null) || !Configuration.UnitSystem.IsInteger):
					// Rounding to 6 significant places hides float representation noise, such as
					// 0.1f showing as 0.100000001.
					float svf = (float)Utils.RoundDouble(BitConverter.ToSingle(Data, 0), 6);
					if (Descriptor.Format == SmpParamDisplayFormat.Decimals0) return svf.ToString("0");
					if (Descriptor.Format == SmpParamDisplayFormat.Decimals1) return svf.ToString("0.0");
					return svf.ToString("0.######");
				case SmpDataType.DT_DOUBLE:
					// Doubles are rounded to 14 places for the same reason.
					double svd = Utils.RoundDouble(BitConverter.ToDouble(Data, 0), 14);
					if (Descriptor.Format == SmpParamDisplayFormat.Decimals0) return svd.ToString("0");
					if (Descriptor.Format == SmpParamDisplayFormat.Decimals1) return svd.ToString("0.0");
					return svd.ToString("0.##############");
				case SmpDataType.DT_STRING: return Encoding.ASCII.GetString(Data);
				case SmpDataType.DT_BOOL: return Localizer.GetBooleanString(Data[0] != 0 ? true : false);
				case SmpDataType.DT_BINARY: return (Descriptor.Format == SmpParamDisplayFormat.MAC) ? BitConverter.ToString(Data).Replace('-', ':') : BitConverter.ToString(Data);
				case SmpDataType.DT_ENUM: return BitConverter.ToUInt16(Data, 0).ToString();
				default: throw new NotSupportedException();
			}
		}

		private void SetTextValue(string value)
		{
			if (Descriptor.Enumeration.Length > 0)
			{
				NamedValue<double> nv = Descriptor.Enumeration.FirstOrDefault(i => i.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));
				// Text that matches no enumeration name, ignoring case, is accepted as a plain
				// number.
				NumericValue = nv != null ? nv.Value : double.Parse(value);
			}
			else switch (Descriptor.Type)
				{
					// A leading "0x" is removed before hex parsing, so both HexFull and HexShort
					// text are accepted.
					case SmpDataType.DT_UINT8: NumericValue = ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) ? byte.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber) : byte.Parse(value); break;
					case SmpDataType.DT_INT8: NumericValue = ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) ? sbyte.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber) : sbyte.Parse(value); break;
					case SmpDataType.DT_UINT16:
						if ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) NumericValue = ushort.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber);
						else if (Descriptor.Format == SmpParamDisplayFormat.Version)
						{
							Version ver = Version.Parse(value);
							// Versions are stored as Major*100 + Minor, so "2.15" becomes 215. A
							// minor part of 100 or more would spill into the major part.
							NumericValue = Convert.ToUInt16((ver.Major * 100) + ver.Minor);
						}
						else if (Descriptor.Format == SmpParamDisplayFormat.OtpAssembly)
						{
							string[] p = value.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
							// This is the inverse of the OtpAssembly display. The year minus 2000
							// must fit a byte, otherwise byte.Parse throws.
							NumericValue = (byte.Parse(p[0]) << 8) | byte.Parse((ushort.Parse(p[1]) - 2000).ToString());
						}
						else NumericValue = ushort.Parse(value);
						break;
					case SmpDataType.DT_INT16: NumericValue = ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) ? short.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber) : short.Parse(value); break;
					case SmpDataType.DT_UINT32:
						if ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) NumericValue = uint.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber);
						else if (Descriptor.Format == SmpParamDisplayFormat.Date)
						{
							string[] p = value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
							DateTime dt = new DateTime(int.Parse(p[2]), int.Parse(p[1]), int.Parse(p[0]));
							// This is the inverse of the date layout checked in GetValidity,
							// little-endian. Year 1999, month 12, day 31 becomes 19 | 99<<8 |
							// 12<<16 | 31<<24.
							NumericValue = (dt.Year / 100) | ((dt.Year % 100) << 8) | (dt.Month << 16) | (dt.Day << 24);
						}
						else if (Descriptor.Format == SmpParamDisplayFormat.Time)
						{
							string[] p = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
							TimeSpan ts = new TimeSpan(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
							// Byte 0 stays zero; hours go to byte 1, minutes to byte 2, seconds to
							// byte 3, matching GetValidity and GetTextValue.
							NumericValue = (ts.Hours << 8) | (ts.Minutes << 16) | (ts.Seconds << 24);
						}
						else if (Descriptor.Format == SmpParamDisplayFormat.IP) Data = IPAddress.Parse(value).GetAddressBytes();
						else NumericValue = uint.Parse(value);
						break;
					case SmpDataType.DT_INT32:
					case SmpDataType.DT_VAR32 when ((Configuration != null) && Configuration.UnitSystem.IsInteger):
						NumericValue = ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) ? int.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber) : int.Parse(value);
						break;
					case SmpDataType.DT_UINT64:
						if ((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) Data = BitConverter.GetBytes(ulong.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber));
						else if (Descriptor.Format == SmpParamDisplayFormat.MAC)
						{
							PhysicalAddress addr = PhysicalAddress.Parse(value.Replace(":", string.Empty));
							Data = new byte[8];
							// Address bytes are written reversed into bytes 7 to 2, and bytes 0
							// and 1 stay zero, matching how the UINT64 MAC form is displayed.
							for (int i = 0; i < 6; i++) Data[7 - i] = addr.GetAddressBytes()[i];
						}
						else Data = BitConverter.GetBytes(ulong.Parse(value));
						break;
					case SmpDataType.DT_INT64: Data = BitConverter.GetBytes(((Descriptor.Format == SmpParamDisplayFormat.HexFull) || (Descriptor.Format == SmpParamDisplayFormat.HexShort)) ? long.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber) : long.Parse(value)); break;
					case SmpDataType.DT_FLOAT:
					case SmpDataType.DT_VAR32 when ((Configuration == null) || !Configuration.UnitSystem.IsInteger):
						NumericValue = float.Parse(value);
						break;
					case SmpDataType.DT_DOUBLE: NumericValue = double.Parse(value); break;
					case SmpDataType.DT_STRING: Data = Encoding.ASCII.GetBytes(value); break;
					case SmpDataType.DT_BOOL:
						// The localized words are tried first, then the invariant "true" and
						// "false".
						if (Localizer.GetBooleanString(false).Equals(value, StringComparison.InvariantCultureIgnoreCase)) Data = BitConverter.GetBytes(false);
						else if (Localizer.GetBooleanString(true).Equals(value, StringComparison.InvariantCultureIgnoreCase)) Data = BitConverter.GetBytes(true);
						else Data = BitConverter.GetBytes(bool.Parse(value));
						break;
					// For MAC text, colons are turned into dashes so PhysicalAddress.Parse accepts
					// them, and six bytes are taken.
					case SmpDataType.DT_BINARY: Data = (Descriptor.Format == SmpParamDisplayFormat.MAC) ? Bytes.Extract(PhysicalAddress.Parse(value.Replace(":", "-")).GetAddressBytes(), 6) : Bytes.Parse(value); break;
					case SmpDataType.DT_ENUM: NumericValue = ushort.Parse(value); break;
					default: throw new NotSupportedException();
				}
		}

		public void CopyDataToSnapshot()
		{
			// The clone keeps later edits to Data from changing the snapshot. A null Data clears
			// the snapshot.
			snapshot = (Data != null) ? (byte[])Data.Clone() : null;
		}

		public void CopyDataFromSnapshot()
		{
			// The restored array is a copy, so the snapshot can be restored again after further
			// edits.
			Data = (snapshot != null) ? (byte[])snapshot.Clone() : null;
		}
	}
}
