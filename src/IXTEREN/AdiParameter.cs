/*
 * Wraps one device parameter as a flat byte buffer whose layout comes from its descriptor's
 * elements, each holding Quantity values of SingleSize bytes, with an optional length byte before
 * CHAR elements. GetPosition finds each element's offset, and all numeric and text reads and
 * writes go through it. Byte order is reversed for endian-dependent types when IntelFormat is
 * false. Validity checks and issue lists compare decoded values with the descriptor's enumerations
 * and limits. A snapshot copy lets callers detect edits, and the static Save/Load methods move
 * whole sets as hex text inside XML elements keyed by parameter code.
 */
namespace Selvinex.IXTEREN
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Xml;
    using Common;
    using Flash;
    using IO;
    using static Common.Localizer;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Data may be null or of the wrong length at any time; GetValidity reports this, and the
    /// setters reallocate a zeroed buffer of TotalLength before writing.
    /// </summary>
    public class AdiParameter
	{
		public AdiParameterDescriptor Descriptor { get; private set; }
		public bool IntelFormat { get; private set; }
		public bool FirstByteLength { get; private set; }
		/// <summary>
		/// Sum of SingleSize * Quantity over all elements plus one per CHAR element when
		/// FirstByteLength is set, e.g. UINT16 x2 and CHAR x8 with the prefix give 4 + 8 + 1 = 13.
		/// </summary>
		public int TotalLength { get; private set; }
		/// <summary>
		/// Public setter with no checks; a caller may assign any length, which GetValidity then
		/// reports as WrongLength.
		/// </summary>
		public byte[] Data { get; set; }

		/// <summary>
		/// Independent copy of Data taken by CopyDataToSnapshot, so later edits to Data do not
		/// change it; IsSnapshotAlike compares the two byte by byte.
		/// </summary>
		protected byte[] snapshot;

		/// <summary>
		/// Separates elements in text and units strings, while VALUE_SEPARATOR separates the values
		/// inside one element, e.g. "1;2|abc".
		/// </summary>
		public const char ELEMENT_SEPARATOR = '|';
		public const char VALUE_SEPARATOR = ';';
		/// <summary>
		/// Also used as the XML root element name by SaveRawData.
		/// </summary>
		public const string FILE_EXTENSION = "prmx";
		public const string FORMAT_ATTRIBUTE = "format";
		public const string FBL_ATTRIBUTE = "fbl";

		private static readonly LocalizerText TEXT_NO_DATA = ("The parameter data is not available", "Die Parameterdaten sind nicht verfügbar");
		private static readonly LocalizerText TEXT_WRONG_LENGTH = ("The data length {0} is not egual the expected length {1}", "Die Datenlänge {0} entspricht nicht der erwarteten Länge {1}");
		private static readonly LocalizerText TEXT_OUT_OF_ENUMERATION_COMMON = ("The value {0} does not exist in the enumeration", "Der Wert {0} ist in der Enumeration nicht vorhanden");
		private static readonly LocalizerText TEXT_OUT_OF_ENUMERATION_ELEMENT = ("The value {0} at the data element {1}:{2} does not exist in the enumeration", "Der Wert {0} beim Datenelement {1}:{2} ist in der Enumeration nicht vorhanden");
		private static readonly LocalizerText TEXT_BELOW_MINIMUM_COMMON = ("The value {0} is below the minimum {1}", "Der Wert {0} liegt unter dem Minimum {1}");
		private static readonly LocalizerText TEXT_BELOW_MINIMUM_ELEMENT = ("The value {0} at the data element {1}:{2} is below the minimum {3}", "Der Wert {0} beim Datenelement {1}:{2} liegt unter dem Minimum {3}");
		private static readonly LocalizerText TEXT_ABOVE_MAXIMUM_COMMON = ("The value {0} is above the maximum {1}", "Der Wert {0} liegt über dem Maximum {1}");
		private static readonly LocalizerText TEXT_ABOVE_MAXIMUM_ELEMENT = ("The value {0} at the data element {1}:{2} is above the maximum {3}", "Der Wert {0} beim Datenelement {1}:{2} liegt über dem Maximum {3}");

		/// <summary>
		/// Runs the full GetValidity scan on every read, decoding every constrained value.
		/// </summary>
		public bool HasValidData { get { return GetValidity() == AdiParameterValidity.Ok; } }
		public bool HasSingleValue { get { return Descriptor.Elements.Length == 1 && Descriptor.Elements[0].Quantity == 1; } }
		/// <summary>
		/// Shows the localized validity state instead of the value whenever the data is missing,
		/// the wrong length or out of range.
		/// </summary>
		public string TextWithUnit { get { return !HasValidData ? Localizer.GetString(GetValidity()) : GetText(true); } }
		/// <summary>
		/// True when both are null or both hold identical bytes; one null and one not counts as
		/// changed.
		/// </summary>
		public bool IsSnapshotAlike { get { return (Data == null && snapshot == null) || (Data != null && snapshot != null && Bytes.Identical(Data, snapshot)); } }

		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first)
		{
			this.Descriptor = descriptor;

			// TotalLength is built here from the `first` argument, because FirstByteLength is
			// assigned only afterwards.
			Array.ForEach(descriptor.Elements, i => TotalLength += i.SingleSize * i.Quantity + ((first && i.Type == JsonSocketDataType.CHAR) ? 1 : 0));
			IntelFormat = intel;
			FirstByteLength = first;
		}

		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, byte[] data) : this(descriptor, intel, first)
		{
			Data = data;
		}

		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, double value, int element, int index) : this(descriptor, intel, first)
		{
			// The value and text constructors leave Data allocated through SetValue or SetText;
			// other elements stay zero.
			SetValue(value, element, index);
		}
		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, double value, int element) : this(descriptor, intel, first)
		{
			SetValue(value, element);
		}
		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, double value) : this(descriptor, intel, first)
		{
			SetValue(value);
		}

		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, string text, int element) : this(descriptor, intel, first)
		{
			SetText(text, element);
		}
		public AdiParameter(AdiParameterDescriptor descriptor, bool intel, bool first, string text) : this(descriptor, intel, first)
		{
			SetText(text);
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", Descriptor, HasValidData ? GetText() : Localizer.GetString(GetValidity()));
		}

		public AdiParameter Clone()
		{
			// The new instance recomputes TotalLength from the shared descriptor, while Data and
			// the snapshot get their own array copies.
			var parameter = new AdiParameter(Descriptor, IntelFormat, FirstByteLength);
			if (Data != null) parameter.Data = (byte[])Data.Clone();
			if (snapshot != null) parameter.snapshot = (byte[])snapshot.Clone();
			return parameter;
		}

		public AdiParameterValidity GetValidity()
		{
			// Length is checked before any decoding so that GetValue never reads past the buffer.
			if (Data == null) return AdiParameterValidity.NoData;
			if (Data.Length != TotalLength) return AdiParameterValidity.WrongLength;

			// Only elements with an enumeration or a limit are decoded; the first failing value
			// ends the scan with OutOfRange.
			for (int i = 0; i < Descriptor.Elements.Length; i++)
				if (Descriptor.Elements[i].Enumeration.Length > 0 || Descriptor.Elements[i].Minimum.HasValue || Descriptor.Elements[i].Maximum.HasValue)
					for (int j = 0; j < Descriptor.Elements[i].Quantity; j++)
					{
						var value = GetValue(i, j);
						// Limits are compared after RoundDouble, the same rounding GetValue
						// applies to FLOAT values, so a stored float equal to a limit is not
						// rejected.
						if ((Descriptor.Elements[i].Enumeration.Length > 0 && !Descriptor.Elements[i].Enumeration.Any(n => n.Value == value)) ||
							(Descriptor.Elements[i].Minimum.HasValue && value < Descriptor.Elements[i].Minimum.Value.RoundDouble()) ||
							(Descriptor.Elements[i].Maximum.HasValue && value > Descriptor.Elements[i].Maximum.Value.RoundDouble()))
							return AdiParameterValidity.OutOfRange;
					}

			return AdiParameterValidity.Ok;
		}

		/// <summary>
		/// Unlike GetValidity, this reports every failing value instead of stopping at the first,
		/// giving at most one message per value: enumeration first, then minimum, then maximum.
		/// </summary>
		public string[] GetIssues()
		{
			var issues = new List<string>();

			if (Data == null)
				issues.Add(Localizer.GetString(TEXT_NO_DATA));
			else if (Data.Length != TotalLength)
				issues.Add(Localizer.GetString(TEXT_WRONG_LENGTH, Data.Length, TotalLength));
			else
			{
				for (int i = 0; i < Descriptor.Elements.Length; i++)
				{
					if (Descriptor.Elements[i].Enumeration.Length > 0 || Descriptor.Elements[i].Minimum.HasValue || Descriptor.Elements[i].Maximum.HasValue)
					for (int j = 0; j < Descriptor.Elements[i].Quantity; j++)
					{
						var value = GetValue(i, j);

						if (Descriptor.Elements[i].Enumeration.Length > 0 && !Descriptor.Elements[i].Enumeration.Any(n => n.Value == value))
						{
							// With one element of one value the index is left out of the message;
							// otherwise element and index are named as "i:j".
							if (HasSingleValue) issues.Add(Localizer.GetString(TEXT_OUT_OF_ENUMERATION_COMMON, value.ToString("0")));
							else issues.Add(Localizer.GetString(TEXT_OUT_OF_ENUMERATION_ELEMENT, value.ToString("0"), i, j));
						}
						else if (Descriptor.Elements[i].Minimum.HasValue && value < Descriptor.Elements[i].Minimum.Value.RoundDouble())
						{
							if (HasSingleValue) issues.Add(Localizer.GetString(TEXT_BELOW_MINIMUM_COMMON, value.ToString("0.######"), Descriptor.Elements[i].Minimum.Value.RoundDouble().ToString("0.######")));
							else issues.Add(Localizer.GetString(TEXT_BELOW_MINIMUM_ELEMENT, value.ToString("0.######"), i, j, Descriptor.Elements[i].Minimum.Value.RoundDouble().ToString("0.######")));
						}
						else if (Descriptor.Elements[i].Maximum.HasValue && value > Descriptor.Elements[i].Maximum.Value.RoundDouble())
						{
							if (HasSingleValue) issues.Add(Localizer.GetString(TEXT_ABOVE_MAXIMUM_COMMON, value.ToString("0.######"), Descriptor.Elements[i].Maximum.Value.RoundDouble().ToString("0.######")));
							else issues.Add(Localizer.GetString(TEXT_ABOVE_MAXIMUM_ELEMENT, value.ToString("0.######"), i, j, Descriptor.Elements[i].Maximum.Value.RoundDouble().ToString("0.######")));
						}
					}
				}
			}

			return issues.ToArray();
		}

		/// <summary>
		/// Walks the elements in order, adding the CHAR length byte before testing the target, so
		/// the returned offset points past that byte. E.g. UINT16 x2 then CHAR with prefix: element
		/// 1 starts at 4 + 1 = 5 and its length byte sits at 4.
		/// </summary>
		private int GetPosition(int element)
		{
			var position = 0;
			for (int i = 0; i < Descriptor.Elements.Length; i++)
			{
				position += (FirstByteLength && Descriptor.Elements[i].Type == JsonSocketDataType.CHAR) ? 1 : 0;
				if (i == element) return position;
				position += Descriptor.Elements[i].SingleSize * Descriptor.Elements[i].Quantity;
			}
			// Reached for a negative or too large element index.
			throw new ArgumentOutOfRangeException();
		}

		public double GetValue(int element, int index)
		{
			// Offset is the element start plus index * SingleSize; the reversal flag is the same
			// condition SetValue uses to reverse the bytes it writes.
			var b = Bytes.Extract(Data, GetPosition(element) + index * Descriptor.Elements[element].SingleSize, Descriptor.Elements[element].SingleSize, JsonSocket.IsEndianDependent(Descriptor.Elements[element].Type) && !IntelFormat);

			// One-byte types are all read unsigned, so CHAR and ENUM give 0 to 255.
			if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL || Descriptor.Elements[element].Type == JsonSocketDataType.UINT8 ||
				Descriptor.Elements[element].Type == JsonSocketDataType.CHAR || Descriptor.Elements[element].Type == JsonSocketDataType.ENUM ||
				Descriptor.Elements[element].Type == JsonSocketDataType.BITS8)
				return b[0];
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT8) return (sbyte)b[0];
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT16) return BitConverter.ToInt16(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT32) return BitConverter.ToInt32(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT16 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS16) return BitConverter.ToUInt16(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT32 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS32) return BitConverter.ToUInt32(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT64) return BitConverter.ToInt64(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT64) return BitConverter.ToUInt64(b, 0);
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT) return BitConverter.ToSingle(b, 0).RoundDouble();

			// Types without a numeric mapping, OCTET among them, throw here, so they must be read
			// through GetText.
			throw new NotSupportedException();
		}

		public double GetValue(int element)
		{
			return GetValue(element, 0);
		}

		public double GetValue()
		{
			return GetValue(0, 0);
		}

		public void SetValue(double value, int element, int index)
		{
			byte[] data;

			// Convert.To* rounds to the nearest integer with ties to even (2.5 gives 2, 3.5 gives
			// 4) and throws OverflowException when the value does not fit the type.
			if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL || Descriptor.Elements[element].Type == JsonSocketDataType.UINT8 ||
				Descriptor.Elements[element].Type == JsonSocketDataType.CHAR || Descriptor.Elements[element].Type == JsonSocketDataType.ENUM ||
				Descriptor.Elements[element].Type == JsonSocketDataType.BITS8)
				data = new byte[] { Convert.ToByte(value) };
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT8) data = new byte[] { (byte)Convert.ToSByte(value) };
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT16) data = BitConverter.GetBytes(Convert.ToInt16(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT32) data = BitConverter.GetBytes(Convert.ToInt32(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT16 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS16) data = BitConverter.GetBytes(Convert.ToUInt16(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT32 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS32) data = BitConverter.GetBytes(Convert.ToUInt32(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT64) data = BitConverter.GetBytes(Convert.ToInt64(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT64) data = BitConverter.GetBytes(Convert.ToUInt64(value));
			else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT) data = BitConverter.GetBytes(Convert.ToSingle(value));
			else throw new NotSupportedException();

			// Same condition as in GetValue, so a value written here reads back unchanged.
			if (JsonSocket.IsEndianDependent(Descriptor.Elements[element].Type) && !IntelFormat) Array.Reverse(data);

			// A missing or wrong-length buffer is replaced by a zeroed one, discarding whatever it
			// held.
			if (Data == null || Data.Length != TotalLength) Data = new byte[TotalLength];
			// The offset uses data.Length, which equals the element's SingleSize for each mapped
			// type.
			Buffer.BlockCopy(data, 0, Data, GetPosition(element) + index * data.Length, data.Length);
			// The length byte always holds Quantity, not the length of any text written.
			if (FirstByteLength && Descriptor.Elements[element].Type == JsonSocketDataType.CHAR) Data[GetPosition(element) - 1] = (byte)Descriptor.Elements[element].Quantity;
		}

		public void SetValue(double value, int element)
		{
			SetValue(value, element, 0);
		}

		public void SetValue(double value)
		{
			SetValue(value, 0, 0);
		}

		public string GetText(int element, bool units)
		{
			var text = new StringBuilder();

			// OCTET shows Quantity bytes as dash-separated hex; CHAR shows the bytes as text with
			// trailing whitespace removed.
			if (Descriptor.Elements[element].Type == JsonSocketDataType.OCTET || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR)
			{
				var b = Bytes.Extract(Data, GetPosition(element), Descriptor.Elements[element].Quantity);
				text.Append((Descriptor.Elements[element].Type == JsonSocketDataType.OCTET) ? BitConverter.ToString(b) : Strings.FromNullTerminated(b).TrimEnd());
			}
			else if (Descriptor.Elements[element].Format == AdiParameterFormat.MAC)
			{
				// Reads six bytes at the element start and shows them colon-separated, e.g.
				// "00:11:22:33:44:55".
				text.Append(BitConverter.ToString(Bytes.Extract(Data, GetPosition(element), 6)).Replace('-', ':'));
			}
			else if (Descriptor.Elements[element].Format == AdiParameterFormat.PLATFORM)
			{
				text.Append((FirmwareBuildInfoHardware)GetValue(element));
			}
			else
			{
				// Each value is followed by its own unit from Units[i] when units are requested,
				// and values are joined by VALUE_SEPARATOR.
				for (int i = 0; i < Descriptor.Elements[element].Quantity; i++)
				{
					if (i > 0) text.Append(VALUE_SEPARATOR);

					if (Descriptor.Elements[element].Enumeration.Length > 0)
					{
						var value = (int)GetValue(element, i);
						var named = Array.Find(Descriptor.Elements[element].Enumeration, j => j.Value == value);
						// Values that have no name in the enumeration are shown as hex, e.g. 5
						// becomes "0x05".
						text.Append((named != null) ? named.Name : string.Format("0x{0:X2}", value));
					}
					else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL) text.Append(Localizer.GetBooleanString(Convert.ToBoolean(GetValue(element, i))));
					else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT)
					{
						if (Descriptor.Elements[element].Format == AdiParameterFormat.FLOAT1) text.Append(GetValue(element, i).ToString("0.#"));
						else if (Descriptor.Elements[element].Format == AdiParameterFormat.FLOAT3) text.Append(GetValue(element, i).ToString("0.###"));
						else text.Append(GetValue(element, i).ToString("0.######"));
					}
					else if (Descriptor.Elements[element].Format == AdiParameterFormat.HEX) text.Append("0x" + BitConverter.ToString(Bytes.Extract(Data, GetPosition(element) + i * Descriptor.Elements[element].SingleSize,
						Descriptor.Elements[element].SingleSize, !JsonSocket.IsEndianDependent(Descriptor.Elements[element].Type) || IntelFormat)).Replace("-", string.Empty));
					else text.Append(GetValue(element, i));

					// Units must hold an entry for each value index up to Quantity.
					if (units && !string.IsNullOrWhiteSpace(Descriptor.Elements[element].Units[i])) text.Append(' ').Append(Descriptor.Elements[element].Units[i]);
				}
			}

			return text.ToString();
		}

		public string GetText(bool units)
		{
			var text = new StringBuilder();

			for (int i = 0; i < Descriptor.Elements.Length; i++)
			{
				if (i > 0) text.Append(ELEMENT_SEPARATOR);
				text.Append(GetText(i, units));
			}

			return text.ToString();
		}

		public string GetText()
		{
			return GetText(false);
		}

		/// <summary>
		/// The value's format is picked by type and format flags in the same order as GetText, so
		/// text produced there can be read back here.
		/// </summary>
		public void SetText(string text, int element)
		{
			if (Descriptor.Elements[element].Type == JsonSocketDataType.OCTET || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR)
			{
				var b = (Descriptor.Elements[element].Type == JsonSocketDataType.OCTET) ? Bytes.FromString(text) : Encoding.ASCII.GetBytes(text);
				// Array.Resize cuts longer input and pads shorter input with zero bytes, so
				// exactly Quantity bytes are written.
				if (b.Length != Descriptor.Elements[element].Quantity) Array.Resize(ref b, Descriptor.Elements[element].Quantity);

				if (Data == null || Data.Length != TotalLength) Data = new byte[TotalLength];
				Buffer.BlockCopy(b, 0, Data, GetPosition(element), b.Length);
				if (FirstByteLength && Descriptor.Elements[element].Type == JsonSocketDataType.CHAR) Data[GetPosition(element) - 1] = (byte)Descriptor.Elements[element].Quantity;
			}
			else if (Descriptor.Elements[element].Format == AdiParameterFormat.MAC)
			{
				if (Data == null || Data.Length != TotalLength) Data = new byte[TotalLength];
				// PhysicalAddress.Parse needs the twelve hex digits left after removing colons and
				// throws FormatException otherwise.
				Buffer.BlockCopy(PhysicalAddress.Parse(text.Replace(":", "")).GetAddressBytes(), 0, Data, GetPosition(element), 6);
			}
			else if (Descriptor.Elements[element].Format == AdiParameterFormat.PLATFORM)
			{
				SetValue((uint)Enum.Parse(typeof(FirmwareBuildInfoHardware), text, true), element);
			}
			else
			{
				var values = text.Split(VALUE_SEPARATOR);

				for (int i = 0; i < values.Length && i < Descriptor.Elements[element].Quantity; i++)
					if (Descriptor.Elements[element].Enumeration.Length > 0)
					{
						// Names match case-insensitively; if none matches, the text must be a
						// decimal integer or int.Parse throws.
						var named = Descriptor.Elements[element].Enumeration.FirstOrDefault(j => j.Name.Equals(values[i], StringComparison.InvariantCultureIgnoreCase));
						SetValue((named != null) ? named.Value : int.Parse(values[i]), element, i);
					}
					else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL && values[i].Equals(Localizer.GetBooleanString(false), StringComparison.InvariantCultureIgnoreCase)) SetValue(Convert.ToDouble(false), element, i);
					else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL && values[i].Equals(Localizer.GetBooleanString(true), StringComparison.InvariantCultureIgnoreCase)) SetValue(Convert.ToDouble(true), element, i);
					else if (Descriptor.Elements[element].Type != JsonSocketDataType.FLOAT && Descriptor.Elements[element].Format == AdiParameterFormat.HEX && Regex.IsMatch(values[i].Trim(), "^0[xX][A-Fa-f0-9]+$"))
					{
						// Hex digits are left-padded to the full value width, e.g. "0x1F" for a
						// UINT16 becomes "001F", before conversion to bytes.
						var digits = values[i].Trim().Substring(2).TrimStart('0').PadLeft(Descriptor.Elements[element].SingleSize * 2, '0');
						if (digits.Length != Descriptor.Elements[element].SingleSize * 2) throw new OverflowException();
						var b = Bytes.FromString(digits);
						if (!JsonSocket.IsEndianDependent(Descriptor.Elements[element].Type) || IntelFormat) Array.Reverse(b);

						if (Data == null || Data.Length != TotalLength) Data = new byte[TotalLength];
						Buffer.BlockCopy(b, 0, Data, GetPosition(element) + i * b.Length, b.Length);
					}
					else if (double.TryParse(values[i], out double value)) SetValue(value, element, i);
					else SetValue(values[i].ComputeExpression(), element, i);

				// Values that the text leaves out are set to zero, e.g. "5" for a three-value
				// element gives 5, 0, 0.
				for (int i = values.Length; i < Descriptor.Elements[element].Quantity; i++) SetValue(0.0, element, i);
			}
		}

		public void SetText(string text)
		{
			// The i-th piece goes to element i; elements beyond the pieces given keep their
			// current bytes.
			var elements = text.Split(ELEMENT_SEPARATOR);
			for (int i = 0; i < elements.Length; i++) SetText(elements[i], i);
		}

		/// <summary>
		/// Builds a units string shaped like GetText's output, with '-' for a value without a unit;
		/// text, MAC and PLATFORM elements add no units but keep their separator. E.g. UINT16 x2
		/// with units "mm" and "" then CHAR gives "mm;-|".
		/// </summary>
		public string GetUnits()
		{
			var units = new StringBuilder();
			var used = 0;

			for (int i = 0; i < Descriptor.Elements.Length; i++)
			{
				if (i > 0) units.Append(ELEMENT_SEPARATOR);

				if (Descriptor.Elements[i].Type != JsonSocketDataType.OCTET && Descriptor.Elements[i].Type != JsonSocketDataType.CHAR &&
					Descriptor.Elements[i].Format != AdiParameterFormat.MAC && Descriptor.Elements[i].Format != AdiParameterFormat.PLATFORM)
					for (int j = 0; j < Descriptor.Elements[i].Quantity; j++)
					{
						if (j > 0) units.Append(VALUE_SEPARATOR);

						if (String.IsNullOrWhiteSpace(Descriptor.Elements[i].Units[j]))
						{
							units.Append('-');
						}
						else
						{
							units.Append(Descriptor.Elements[i].Units[j]);
							used++;
						}
					}
			}

			// Returns an empty string when no value has a unit, so callers can hide a column of
			// dashes.
			return (used > 0) ? units.ToString() : String.Empty;
		}

		public void CopyDataToSnapshot()
		{
			snapshot = (Data != null) ? (byte[])Data.Clone() : null;
		}

		public void CopyDataFromSnapshot()
		{
			Data = (snapshot != null) ? (byte[])snapshot.Clone() : null;
		}

		public void ImportRawData(byte[] data, bool? intel)
		{
			// Data is always replaced by a copy of the input; bytes are swapped only when the
			// length matches TotalLength and a byte order is given that differs from IntelFormat.
			if ((Data = (data != null) ? (byte[])data.Clone() : null) != null)
				if (Data.Length == TotalLength && intel.HasValue && intel.Value != IntelFormat)
					for (int i = 0; i < Descriptor.Elements.Length; i++)
						if (JsonSocket.IsEndianDependent(Descriptor.Elements[i].Type))
							for (int j = 0; j < Descriptor.Elements[i].Quantity; j++)
								Array.Reverse(Data, GetPosition(i) + j * Descriptor.Elements[i].SingleSize, Descriptor.Elements[i].SingleSize);
		}

		/// <summary>
		/// Writes the given byte order and length-byte flag as "0" or "1" root attributes; they
		/// describe the file as a whole, and each parameter's Data is written exactly as held.
		/// </summary>
		public static void SaveRawData(string file, bool intel, bool first, IEnumerable<AdiParameter> parameters)
		{
			var document = new XmlDocument();
			document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
			var root = document.AppendChild(document.CreateElement(FILE_EXTENSION));

			var attribute = document.CreateAttribute(FORMAT_ATTRIBUTE);
			attribute.Value = Convert.ToByte(intel).ToString();
			root.Attributes.SetNamedItem(attribute);

			attribute = document.CreateAttribute(FBL_ATTRIBUTE);
			attribute.Value = Convert.ToByte(first).ToString();
			root.Attributes.SetNamedItem(attribute);

			foreach (var parameter in parameters)
			{
				// Element names are "x" plus four hex digits of the code, e.g. code 0x0102 gives
				// "x0102", because XML names cannot start with a digit.
				var node = document.CreateElement($"x{(ushort)parameter.Descriptor.Code:X4}");

				if (Enum.IsDefined(typeof(IxterenParameterCode), parameter.Descriptor.Code))
				{
					attribute = document.CreateAttribute("name");
					attribute.Value = Localizer.GetString(parameter.Descriptor.Code);
					node.Attributes.SetNamedItem(attribute);
				}

				attribute = document.CreateAttribute("value");
				// The readable value and name attributes are informational; LoadRawData reads only
				// the element name and its inner text.
				attribute.Value = parameter.TextWithUnit;
				node.Attributes.SetNamedItem(attribute);

				// Empty or missing data writes no text, which LoadRawData reads back as null.
				if (parameter.Data != null && parameter.Data.Length > 0) node.AppendChild(document.CreateTextNode(BitConverter.ToString(parameter.Data)));

				root.AppendChild(node);
			}

			document.Save(file);
		}

		/// <summary>
		/// Returns the codes and raw bytes as stored, with byte order and length-byte flag as out
		/// values so the caller can pass them to ImportRawData for conversion.
		/// </summary>
		public static KeyValuePair<IxterenParameterCode, byte[]>[] LoadRawData(Stream stream, out bool? intel, out bool? first)
		{
			var data = new List<KeyValuePair<IxterenParameterCode, byte[]>>();
			XmlAttribute attribute;

			// Both stay null when their attribute is missing or not a byte value; any nonzero byte
			// means true.
			first = intel = null;

			var document = new XmlDocument();
			document.Load(stream);

			if ((attribute = document.DocumentElement.Attributes[FORMAT_ATTRIBUTE]) != null && byte.TryParse(attribute.Value, out byte format))
				intel = Convert.ToBoolean(format);

			if ((attribute = document.DocumentElement.Attributes[FBL_ATTRIBUTE]) != null && byte.TryParse(attribute.Value, out format))
				first = Convert.ToBoolean(format);

			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				var b = Bytes.FromString(node.InnerText);
				// The code is taken from the element name after lowercasing and trimming the
				// leading 'x', parsed as hex; a name that is not valid hex throws.
				data.Add(new KeyValuePair<IxterenParameterCode, byte[]>((IxterenParameterCode)ushort.Parse(node.Name.ToLower().TrimStart('x'), System.Globalization.NumberStyles.HexNumber), (b.Length > 0) ? b : null));
			}

			return data.ToArray();
		}

		public static KeyValuePair<IxterenParameterCode, byte[]>[] LoadRawData(string file, out bool? intel, out bool? first)
		{
			using (var stream = File.OpenRead(file)) return LoadRawData(stream, out intel, out first);
		}

		/// <summary>
		/// Returns false only when a bus is chosen, the descriptor carries at least one of the
		/// IO_LINK, MODBUS_RTU or HMS flags, and none of those flags matches the chosen bus. HMS
		/// matches Profinet, EtherNetIP, EtherCAT and CommonEthernet. E.g. IO_LINK alone is
		/// relevant for IOLink but not for ModbusRTU, while a parameter with none of these flags is
		/// relevant for every bus.
		/// </summary>
		public bool IsRelevantForFieldbus(IxterenFieldbusType type)
		{
			if (type != IxterenFieldbusType.None && (Descriptor.Flags.HasFlag(AdiParameterFlags.IO_LINK) || Descriptor.Flags.HasFlag(AdiParameterFlags.MODBUS_RTU) || Descriptor.Flags.HasFlag(AdiParameterFlags.HMS)) &&
				((!Descriptor.Flags.HasFlag(AdiParameterFlags.IO_LINK) || type != IxterenFieldbusType.IOLink) && (!Descriptor.Flags.HasFlag(AdiParameterFlags.MODBUS_RTU) || type != IxterenFieldbusType.ModbusRTU) &&
				(!Descriptor.Flags.HasFlag(AdiParameterFlags.HMS) || (type != IxterenFieldbusType.Profinet && type != IxterenFieldbusType.EtherNetIP && type != IxterenFieldbusType.EtherCAT && type != IxterenFieldbusType.CommonEthernet)))) return false;
			return true;
		}
	}
}
