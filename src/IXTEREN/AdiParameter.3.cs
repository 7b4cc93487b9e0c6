using System;
using Selvinex.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    public class AdiParameter
    {
        public const char ELEMENT_SEPARATOR = '|';
        public const char VALUE_SEPARATOR = ';';

        public AdiParameterDescriptor Descriptor { get; private set; }

        public int Size { get; private set; }

        public byte[] Data { get; set; }

        public bool HasValidData
        {
            get { return GetValidity() == AdiParameterValidity.Ok; }
        }

        public string TextWithUnit
        {
            get
            {
                if (!HasValidData)
                    return Localizer.GetString(GetValidity());
                else if (Descriptor.Elements.Length <= 1 && !string.IsNullOrWhiteSpace(Descriptor.Elements[0].Unit))
                    return Strings.WordSequence(GetText(), Descriptor.Elements[0].Unit);
                else
                    return GetText();
            }
        }

        public bool IsSnapshotAlike
        {
            get
            {
                // Both null counts as alike, so a parameter that never had data reports no change.
                return
                    (Data == null && snapshot == null) ||
                    (Data != null && snapshot != null && Bytes.Identical(Data, snapshot));
            }
        }

        public AdiParameter(AdiParameterDescriptor descriptor)
        {
            Descriptor = descriptor;
            // Size is the total of SingleSize times Quantity over all elements, e.g. one UINT16 of
            // quantity 3 plus one BOOL gives 7 bytes. An unsupported type throws here.
            Array.ForEach(Descriptor.Elements, i => Size += i.SingleSize * i.Quantity);
        }

        public AdiParameter(AdiParameterDescriptor descriptor, byte[] data)
            : this(descriptor)
        {
            Data = data;
        }

        public AdiParameter(AdiParameterDescriptor descriptor, double value, int element, int index)
            : this(descriptor)
        {
            SetValue(value, element, index);
        }

        public AdiParameter(AdiParameterDescriptor descriptor, double value, int element)
            : this(descriptor)
        {
            SetValue(value, element);
        }

        public AdiParameter(AdiParameterDescriptor descriptor, double value)
            : this(descriptor)
        {
            SetValue(value);
        }

        public AdiParameter(AdiParameterDescriptor descriptor, string text, int element)
            : this(descriptor)
        {
            SetText(text, element);
        }

        public AdiParameter(AdiParameterDescriptor descriptor, string text)
            : this(descriptor)
        {
            SetText(text);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Descriptor, HasValidData ? GetText() : Localizer.GetString(GetValidity()));
        }

        public AdiParameter Clone()
        {
            var o = new AdiParameter(Descriptor);
            if (Data != null)
                o.Data = (byte[])Data.Clone();

            if (snapshot != null)
                o.snapshot = (byte[])snapshot.Clone();

            return o;
        }

        public AdiParameterValidity GetValidity()
        {
            if (Data == null)
                return AdiParameterValidity.NoData;

            if (Data.Length != Size)
                return AdiParameterValidity.WrongLength;

            for (int element = 0; element < Descriptor.Elements.Length; element++)
            {
                // Values are read only when an enumeration or a limit exists; otherwise any
                // content of the right length counts as valid.
                if (Descriptor.Enumeration.Length > 0 || Descriptor.Elements[element].Minimum.HasValue || Descriptor.Elements[element].Maximum.HasValue)
                {
                    for (int i = 0; i < Descriptor.Elements[element].Quantity; i++)
                    {
                        var value = GetValue(element, i);
                        // With an enumeration, a value that matches no entry is out of range even
                        // when it lies within the limits; a matching value is still checked
                        // against the limits.
                        if (Descriptor.Enumeration.Length == 0 || Descriptor.Enumeration.Any(n => n.Value == value))
                        {
                            bool belowMinimum = Descriptor.Elements[element].Minimum.HasValue && value < Descriptor.Elements[element].Minimum;
                            bool aboveMaximum = Descriptor.Elements[element].Maximum.HasValue && value > Descriptor.Elements[element].Maximum;

                            if (!belowMinimum && !aboveMaximum)
                                continue;
                        }

                        return AdiParameterValidity.OutOfRange;
                    }
                }
            }

            return AdiParameterValidity.Ok;
        }

        private int GetPosition(int element)
        {
            int position = 0;

            for (int i = 0; i < Descriptor.Elements.Length; i++)
            {
                if (i == element)
                    return position;

                // Elements are packed back to back with no padding, so an element's offset is the
                // total size of all elements before it.
                position += Descriptor.Elements[i].SingleSize * Descriptor.Elements[i].Quantity;
            }

            // Thrown when element is negative or not less than the element count.
            throw new ArgumentOutOfRangeException();
        }

        public double GetValue(int element, int index)
        {
            var buffer = Bytes.Extract(Data, GetPosition(element) + index * Descriptor.Elements[element].SingleSize, Descriptor.Elements[element].SingleSize, Descriptor.Elements[element].IsReversible);

            if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL || Descriptor.Elements[element].Type == JsonSocketDataType.UINT8 || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR || Descriptor.Elements[element].Type == JsonSocketDataType.ENUM || Descriptor.Elements[element].Type == JsonSocketDataType.BITS8 || Descriptor.Elements[element].Type == JsonSocketDataType.OCTET)
                return buffer[0];
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT8)
                return (sbyte)buffer[0];
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT16)
                return BitConverter.ToInt16(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT32)
                return BitConverter.ToInt32(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT16 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS16)
                return BitConverter.ToUInt16(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT32 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS32)
                return BitConverter.ToUInt32(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT64)
                return BitConverter.ToInt64(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT64)
                return BitConverter.ToUInt64(buffer, 0);
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT)
                return BitConverter.ToSingle(buffer, 0);
            else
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
            byte[] buffer;

            if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL || Descriptor.Elements[element].Type == JsonSocketDataType.UINT8 || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR || Descriptor.Elements[element].Type == JsonSocketDataType.ENUM || Descriptor.Elements[element].Type == JsonSocketDataType.BITS8 || Descriptor.Elements[element].Type == JsonSocketDataType.OCTET)
                buffer = new byte[] { Convert.ToByte(value) };
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT8)
                buffer = new byte[] { (byte)Convert.ToSByte(value) };
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT16)
                buffer = BitConverter.GetBytes(Convert.ToInt16(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT32)
                buffer = BitConverter.GetBytes(Convert.ToInt32(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT16 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS16)
                buffer = BitConverter.GetBytes(Convert.ToUInt16(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT32 || Descriptor.Elements[element].Type == JsonSocketDataType.BITS32)
                buffer = BitConverter.GetBytes(Convert.ToUInt32(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.SINT64)
                buffer = BitConverter.GetBytes(Convert.ToInt64(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.UINT64)
                buffer = BitConverter.GetBytes(Convert.ToUInt64(value));
            else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT)
                buffer = BitConverter.GetBytes(Convert.ToSingle(value));
            else
                throw new NotSupportedException();
            
            // Multi-byte types are stored in the opposite byte order to BitConverter's output, so
            // they are flipped here; GetValue undoes this through the same flag passed to
            // Bytes.Extract.
            if (Descriptor.Elements[element].IsReversible)
                Array.Reverse(buffer);

            if (Data == null || Data.Length != Size)
                Data = new byte[Size];

            // The offset uses the encoded length, which equals SingleSize for every supported
            // type, so index N lands on the Nth slot of the element. The first write to an absent
            // or wrongly sized Data replaces it with a zeroed array of Size bytes, discarding any
            // previous content.
            Buffer.BlockCopy(buffer, 0, Data, GetPosition(element) + index * buffer.Length, buffer.Length);
        }

        public void SetValue(double value, int element)
        {
            SetValue(value, element, 0);
        }

        public void SetValue(double value)
        {
            SetValue(value, 0, 0);
        }

        public string GetText(int element)
        {
            var buffer = new StringBuilder();

            if (Descriptor.Elements[element].Type == JsonSocketDataType.OCTET || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR)
            {
                // OCTET and CHAR are single-byte types, so Quantity is also their byte length.
                var value = Bytes.Extract(Data, GetPosition(element), Descriptor.Elements[element].Quantity);

                // CHAR text stops at the first zero byte; OCTET text is dash-separated hex pairs
                // such as "0A-FF".
                buffer.Append(Descriptor.Elements[element].Type == JsonSocketDataType.OCTET ? BitConverter.ToString(value) : Strings.FromNullTerminated(value));
            }
            else
            {
                for (int i = 0; i < Descriptor.Elements[element].Quantity; i++)
                {
                    if (i > 0)
                        buffer.Append(VALUE_SEPARATOR);

                    if (Descriptor.Enumeration.Length > 0)
                        buffer.Append(Descriptor.Enumeration.First(j => j.Value == GetValue(element, i)).Name);
                    else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL)
                        buffer.Append(Localizer.GetBooleanString(Convert.ToBoolean(GetValue(element, i))));
                    else if (Descriptor.Elements[element].Type == JsonSocketDataType.FLOAT)
                        buffer.Append(Utils.RoundDouble(GetValue(element, i), 5).ToString("0.#####"));
                    else if (Descriptor.Elements[element].Format == AdiParameterFormat.HEX)
                        buffer.Append("0x" + BitConverter.ToString(Bytes.Extract(Data, GetPosition(element) + i * Descriptor.Elements[element].SingleSize, Descriptor.Elements[element].SingleSize, !Descriptor.Elements[element].IsReversible)).Replace("-", string.Empty));
                    else
                        buffer.Append(GetValue(element, i));
                }
            }

            return buffer.ToString();
        }

        public string GetText()
        {
            var buffer = new StringBuilder();

            for (int i = 0; i < Descriptor.Elements.Length; i++)
            {
                if (i > 0)
                    buffer.Append(ELEMENT_SEPARATOR);

                buffer.Append(GetText(i));
            }

            return buffer.ToString();
        }

        public void SetText(string text, int element)
        {
            if (Descriptor.Elements[element].Type == JsonSocketDataType.OCTET || Descriptor.Elements[element].Type == JsonSocketDataType.CHAR)
            {
                byte[] value = Descriptor.Elements[element].Type == JsonSocketDataType.OCTET ? Bytes.FromString(text) : Encoding.ASCII.GetBytes(text);
                // Text shorter than the element is zero-padded and longer text is cut to Quantity
                // bytes, so the copy never spills into the next element.
                if (value.Length != Descriptor.Elements[element].Quantity)
                    Array.Resize(ref value, Descriptor.Elements[element].Quantity);

                if (Data == null || Data.Length != Size)
                    Data = new byte[Size];

                Buffer.BlockCopy(value, 0, Data, GetPosition(element), value.Length);
            }
            else
            {
                string[] values = text.Split(VALUE_SEPARATOR);
                // Fewer values than Quantity leave the remaining slots unchanged; values beyond
                // Quantity are ignored.
                for (int i = 0; i < values.Length && i < Descriptor.Elements[element].Quantity; i++)
                {
                    if (Descriptor.Enumeration.Length > 0)
                    {
                        var enumerationValue = Descriptor.Enumeration.FirstOrDefault(j => j.Name.Equals(values[i], StringComparison.InvariantCultureIgnoreCase));
                        // A name that matches no entry is parsed as an integer, so numeric text is
                        // also accepted for enumerated parameters.
                        SetValue(enumerationValue != null ? enumerationValue.Value : int.Parse(values[i]), element, i);
                    }
                    else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL && values[i].Equals(Localizer.GetBooleanString(false), StringComparison.InvariantCultureIgnoreCase))
                        SetValue(Convert.ToDouble(false), element, i);
                    else if (Descriptor.Elements[element].Type == JsonSocketDataType.BOOL && values[i].Equals(Localizer.GetBooleanString(true), StringComparison.InvariantCultureIgnoreCase))
                        SetValue(Convert.ToDouble(true), element, i);
                    else if (Descriptor.Elements[element].Type != JsonSocketDataType.FLOAT && Descriptor.Elements[element].Format == AdiParameterFormat.HEX && Regex.IsMatch(values[i].Trim(), "^0[xX][A-Fa-f0-9]+$"))
                    {
                        // The digits are left-padded to two per byte, so "0x1" on UINT32 becomes
                        // "00000001" and fills all four bytes.
                        var digits = values[i].Trim().Substring(2).TrimStart('0').PadLeft(Descriptor.Elements[element].SingleSize * 2, '0');
                        if (digits.Length != Descriptor.Elements[element].SingleSize * 2)
                            throw new OverflowException();
                        var value = Bytes.FromString(digits);

                        // The hex text is written most significant byte first, so it is reversed
                        // for single-byte types and left as is for multi-byte ones, which are
                        // already stored reversed. Example: "0x1234" on UINT16 stores bytes 12 34
                        // unchanged.
                        if (!Descriptor.Elements[element].IsReversible)
                            Array.Reverse(value);

                        if (Data == null || Data.Length != Size)
                            Data = new byte[Size];

                        Buffer.BlockCopy(value, 0, Data, GetPosition(element) + i * value.Length, value.Length);
                    }
                    else
                        SetValue(double.Parse(values[i]), element, i);
                }
            }
        }

        public void SetText(string text)
        {
            // Elements are separated by '|' and values within one element by ';', the same layout
            // GetText produces, so text round-trips.
            var buffer = text.Split(ELEMENT_SEPARATOR);
            for (int i = 0; i < buffer.Length; i++)
                SetText(buffer[i], i);
        }

        #region snapshot

        /// <summary>
        /// Holds a copy, not a reference, so later edits to Data do not alter it.
        /// </summary>
        protected byte[] snapshot;

        public void CopyDataToSnapshot()
        {
            snapshot = Data == null ? null : (byte[])Data.Clone();
        }

        public void CopyDataFromSnapshot()
        {
            // A copy is restored so that further edits leave the snapshot intact for another undo.
            Data = snapshot == null ? null : (byte[])snapshot.Clone();
        }

        #endregion
    }

    public struct AdiParameterElement
    {    
        public string Nickname;
        public string English;
        public string German;
        public JsonSocketDataType Type;
        public int Quantity;
        public double? Minimum;
        public double? Maximum;
        public double? Standard;
        public string Unit;
        public AdiParameterFormat Format;

        public string Name
        {
            get
            {
                var text = Localizer.IsGerman ? German : English;
                return string.IsNullOrWhiteSpace(text) ? Nickname : text;
            }
        }

        public int SingleSize
        {
            get
            {
                switch (Type)
                {
                    case JsonSocketDataType.BOOL:
                    case JsonSocketDataType.SINT8:
                    case JsonSocketDataType.UINT8:
                    case JsonSocketDataType.CHAR:
                    case JsonSocketDataType.ENUM:
                    case JsonSocketDataType.BITS8:
                    case JsonSocketDataType.OCTET:
                        return sizeof(Byte);

                    case JsonSocketDataType.SINT16:
                    case JsonSocketDataType.UINT16:
                    case JsonSocketDataType.BITS16:
                        return sizeof(UInt16);

                    case JsonSocketDataType.SINT32:
                    case JsonSocketDataType.UINT32:
                    case JsonSocketDataType.BITS32:
                    case JsonSocketDataType.FLOAT:
                        return sizeof(UInt32);

                    case JsonSocketDataType.SINT64:
                    case JsonSocketDataType.UINT64:
                        return sizeof(UInt64);

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public bool IsReversible
        {
            get
            {
                // These multi-byte types are the ones whose byte order is flipped on store and
                // load; single-byte types never are.
                return Type == JsonSocketDataType.SINT16 || Type == JsonSocketDataType.UINT16 || Type == JsonSocketDataType.SINT32 || Type == JsonSocketDataType.UINT32 || Type == JsonSocketDataType.SINT64 || Type == JsonSocketDataType.UINT64 || Type == JsonSocketDataType.FLOAT;
            }
        }

        public override string ToString()
        {
            return Nickname;
        }
    }
}
