/*
 * Holds the full parameter set of one module, built from a specification's descriptors, and moves
 * values between it and configuration files. ReadData splits a file into hex-coded "code = value #
 * name" lines and also returns the file header, an optional settings block and a byte sum.
 * LoadParameters turns those lines into values on a temporary configuration, and
 * AcceptParameterValues copies them into this one by code and type. SaveParameters writes the
 * reverse, with an optional encrypted password line first. CompareByWritingOrder sorts parameters
 * so that codes in the specification's start and end lists come first and last.
 */
using Selvinex.Common;
using Selvinex.Flash;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvinex.SMP
{
   public class ModuleConfiguration
   {
      /// <summary>
      /// Written into every saved header and mixed into the password salt, so changing it changes
      /// both the header and the encrypted password bytes.
      /// </summary>
      public const ushort FORMAT_VERSION = 100;

      public ConfigurationSpecification Specification { get; private set; }

      public UnitSystem UnitSystem { get; private set; }

      /// <summary>
      /// Every parameter built from the descriptors, in descriptor order. Lookups by code return
      /// the first match, so a repeated code leaves the later entry unreachable.
      /// </summary>
      private readonly List<ModuleParameter> parameters = new List<ModuleParameter>();

      public ModuleConfiguration(ConfigurationSpecification specification)
      {
         Specification = specification;

         Array.ForEach(specification.Descriptors, i => AddParameter(i));

         // Reached when no descriptor carried the unit-system code. This fallback object is not
         // added to parameters, so GetParameters and the lookups never return it.
         if (UnitSystem == null)
            UnitSystem = new UnitSystem(new ParameterDescriptor(SmpAdiParamCode.UnitSystem, SmpDataType.DT_UINT8), this);
      }

      /// <summary>
      /// Picks the wrapper type by code, and a unit-system descriptor also replaces UnitSystem.
      /// Duplicate codes are not checked.
      /// </summary>
      public void AddParameter(ParameterDescriptor descriptor)
      {
         if (descriptor.Code == SmpAdiParamCode.UnitSystem)
            parameters.Add(UnitSystem = new UnitSystem(descriptor, this));
         else if (descriptor.Code == SmpAdiParamCode.Ratio0 || descriptor.Code == SmpAdiParamCode.Ratio1)
            parameters.Add(new GearRatio(descriptor, this));
         else
            parameters.Add(new ModuleParameter(descriptor, this));
      }

      public bool TryGetParameterByCode(SmpAdiParamCode code, out ModuleParameter parameter)
      {
         return (parameter = parameters.Find(i => i.Descriptor.Code == code)) != null;
      }

      public ModuleParameter GetParameterByCode(SmpAdiParamCode code)
      {
         return parameters.Find(i => i.Descriptor.Code == code);
      }

      /// <summary>
      /// Returns a copy, so sorting or altering the array leaves the internal list in its original
      /// order.
      /// </summary>
      public ModuleParameter[] GetParameters(bool writing)
      {
         var result = parameters.ToArray();

         if (writing)
            Array.Sort(result, CompareByWritingOrder);

         return result;
      }

      public ModuleParameter[] GetParameters()
      {
         return GetParameters(writing: false);
      }

      public ModuleParameter FindParameter(Predicate<ModuleParameter> match)
      {
         return parameters.Find(match);
      }

      public ModuleParameter[] FindParameters(Predicate<ModuleParameter> match, bool writing)
      {
         var result = parameters.FindAll(match).ToArray();

         if (writing)
            Array.Sort(result, CompareByWritingOrder);

         return result;
      }

      public ModuleParameter[] FindParameters(Predicate<ModuleParameter> match)
      {
         return FindParameters(match, writing: false);
      }

      public void ForEachParameter(Action<ModuleParameter> action)
      {
         parameters.ForEach(action);
      }

      /// <summary>
      /// The whole stream is read from position 0, whatever its current position. A line is kept
      /// only if it begins with the ASCII characters "0x" and its text before the first "=", "#" or
      /// "-&gt;" parses as a hex ushort. For example, "0x1A2B = 12.5 # Speed" yields {"1A2B",
      /// "12.5", "Speed"}.
      /// </summary>
      public static string[][] ReadData(Stream stream, out ModuleConfigurationFileHeader header, out SixSettings flash, out uint checksum)
      {
         var bytes = new byte[stream.Length];
         stream.Position = 0;
         stream.Read(bytes, 0, bytes.Length);

         header = (ModuleConfigurationFileHeader)Bytes.ToStructure(bytes, typeof(ModuleConfigurationFileHeader));

         // The settings block at offset 15 is decoded only when the file has at least 229 bytes
         // and byte 14 holds 0xD6; otherwise flash is null.
         flash = bytes.Length >= 229 && bytes[14] == 0xD6 ? new SixSettings(bytes, 15) : null;

         var lines = new List<string[]>();

         foreach (var i in Bytes.Split(bytes, new byte[] { 0x0D, 0x0A }, includeSeparator: false))
         {
            if (i[0] == 0x30 && i[1] == 0x78)
            {
               // Offset 2 skips the "0x" prefix, and each field is then trimmed of surrounding
               // spaces.
               var fields = Strings.FromNullTerminated(i, 2, i.Length - 2).Trim().Split(new string[] { "=", "#", "->" }, StringSplitOptions.None);

               for (var j = 0; j < fields.Length; j++)
                  fields[j] = fields[j].Trim();

               if (fields.Length >= 2 && ushort.TryParse(fields[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
               {
                  // These three codes are moved to the front, each new one inserted before the
                  // earlier ones. A file listing 7D38 and then 7D75 returns 7D75, 7D38, then the
                  // rest in file order.
                  if (code == 0x7D75 || code == 0x7D38 || code == 0x7D39)
                     lines.Insert(0, fields);
                  else
                     lines.Add(fields);
               }
            }
         }

         // Sums every byte from offset 12 to the end, so header bytes before that offset are
         // excluded; the uint wraps on overflow in an unchecked context.
         checksum = 0;

         for (var i = 12; i < bytes.Length; i++)
            checksum += bytes[i];

         return lines.ToArray();
      }

      public static string[][] ReadData(string file, out ModuleConfigurationFileHeader header, out SixSettings flash, out uint checksum)
      {
         using (var stream = File.OpenRead(file))
            return ReadData(stream, out header, out flash, out checksum);
      }

      /// <summary>
      /// Values are parsed onto parameters of a new ModuleConfiguration, so the returned objects
      /// belong to no caller's configuration. Unknown codes and User are skipped. A code repeated
      /// in the file returns the same object twice, holding the last value read.
      /// </summary>
      public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, Stream stream, out ModuleConfigurationFileHeader header, out SixSettings flash, out uint checksum)
      {
         var parameters = new List<ModuleParameter>();
         var definition = new ModuleConfiguration(specification);

         foreach (var i in ReadData(stream, out header, out flash, out checksum))
         {
            // ushort.Parse cannot fail here, because ReadData kept only lines whose first field
            // parsed as hex.
            if (definition.TryGetParameterByCode((SmpAdiParamCode)ushort.Parse(i[0], NumberStyles.HexNumber), out var parameter) && parameter.Descriptor.Code != SmpAdiParamCode.User)
            {
               // A value containing "error: " is not parsed, but the parameter is still returned
               // with its default data, as is one left empty for an invalid parameter. Any other
               // value that does not parse leaves the parameter out.
               if (i[1].Contains("error: ") == false)
               {
                  try
                  {
                     // For this code, a value of "-1" stores uint.MaxValue, that is 4294967295.
                     if (parameter.Descriptor.Code == SmpAdiParamCode.SerialOptionConnect && i[1].Contains("-1"))
                        parameter.NumericValue = uint.MaxValue;
                     else if (parameter.Descriptor.Type == SmpDataType.DT_UINT64 || parameter.Descriptor.Type == SmpDataType.DT_INT64)
                        parameter.Data = BitConverter.GetBytes(ulong.Parse(i[1].Substring(2), NumberStyles.HexNumber));
                     else if (parameter.IsNumeric && parameter.Descriptor.Type != SmpDataType.DT_BOOL)
                        parameter.NumericValue = double.Parse(i[1], CultureInfo.InvariantCulture);
                     else
                        parameter.TextValue = i[1];
                  }
                  catch
                  {
                     if (i[1].Length > 0)
                        continue;
                  }
               }

               // Tag keeps the raw fields, including the name after "#" when the line has one.
               parameter.Tag = i;
               parameters.Add(parameter);
            }
         }

         return parameters.ToArray();
      }

      public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, Stream stream)
      {
         return LoadParameters(specification, stream, out _, out _, out _);
      }

      public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, string file, out ModuleConfigurationFileHeader header, out SixSettings flash, out uint checksum)
      {
         using (var stream = File.OpenRead(file))
            return LoadParameters(specification, stream, out header, out flash, out checksum);
      }

      public static ModuleParameter[] LoadParameters(ConfigurationSpecification specification, string file)
      {
         return LoadParameters(specification, file, out _, out _, out _);
      }

      /// <summary>
      /// The body starts with the separator, then has an optional password line, then one line per
      /// non-User parameter, each followed by the separator. The header is written before the body,
      /// and its checksum sums every body byte.
      /// </summary>
      public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, ushort software, ushort hardware, string password, uint serial)
      {
         // On a little-endian machine these two bytes are 0x0D and 0x0A, the separator that
         // ReadData splits on.
         ushort format = 2573;
         byte[] result = BitConverter.GetBytes(format);
         // The low byte is 2 and the firmware code is the high byte; for example, firmware 5 gives
         // 0x0502.
         ushort type = (ushort)(2 | ((byte)firmware << 8));

         if (string.IsNullOrWhiteSpace(password) == false)
         {
            // Hardware values 110–119 and 130–139 are lowered by 10 for the salt, so 115 becomes
            // 105; other values are used unchanged.
            var a = Utils.IsInRange(hardware, 110, 119) || Utils.IsInRange(hardware, 130, 139) ? (ushort)(hardware - 10) : hardware;
            // The salt is type, format version and that hardware value, then the same three with
            // their byte pairs swapped. Next comes either the serial or, when the serial is 0,
            // type and version again.
            var salt = Bytes.Combine(BitConverter.GetBytes(type), BitConverter.GetBytes(FORMAT_VERSION), BitConverter.GetBytes(a), Bytes.SwapPairs(BitConverter.GetBytes(type)), Bytes.SwapPairs(BitConverter.GetBytes(FORMAT_VERSION)), Bytes.SwapPairs(BitConverter.GetBytes(a)));

            salt = serial != default
               ? Bytes.Combine(salt, BitConverter.GetBytes(serial))
               : Bytes.Combine(salt, BitConverter.GetBytes(type), BitConverter.GetBytes(FORMAT_VERSION));

            // The password is written null-terminated into a fixed 16-byte block before
            // encryption, and the encrypted block follows the text "0x7DDA = ".
            var data = new byte[16];
            Strings.ToNullTerminated(password, data);
            result = Bytes.Combine(result, Encoding.ASCII.GetBytes(string.Format("0x{0} = ", ((ushort)0x7DDA).ToString("X4"))), new Aes16(salt).Encrypt(data), BitConverter.GetBytes(format));
         }

         foreach (var i in parameters)
         {
            if (i.Descriptor.Code != SmpAdiParamCode.User)
            {
               string value;

               // Invalid parameters are written with an empty value.
               if (i.IsValid == false)
                  value = string.Empty;
               else if (i.Descriptor.Type == SmpDataType.DT_BOOL)
                  value = (!(i.NumericValue == 0)).ToString().ToLower();
               else if (i.IsNumeric)
                  value = i.NumericValue.ToString("0.######", CultureInfo.InvariantCulture);
               else if (i.Descriptor.Type == SmpDataType.DT_BINARY)
                  value = BitConverter.ToString(i.Data);
               else
                  value = i.TextValue;

               result = Bytes.Combine(result, Encoding.ASCII.GetBytes(string.Format("0x{0} = {1} # {2}", ((ushort)i.Descriptor.Code).ToString("X4"), value, i.Descriptor.Nickname)), BitConverter.GetBytes(format));
            }
         }

         ModuleConfigurationFileHeader header;
         header.FileType = ModuleConfigurationFileType.SetConfig;
         header.FirmwareType = firmware;
         header.FormatVersion = FORMAT_VERSION;
         header.SoftwareVersion = software;
         header.HardwareVersion = hardware;
         header.Checksum = 0;
         // Sums only the body bytes; the header is not included.
         Array.ForEach(result, i => header.Checksum += i);
         File.WriteAllBytes(file, Bytes.Combine((byte[])Bytes.FromStructure(header), result));
      }

      public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, ushort software, ushort hardware, string password)
      {
         SaveParameters(file, parameters, firmware, software, hardware, password, 0);
      }

      public static void SaveParameters(string file, ModuleParameter[] parameters, SmpSwType firmware, ushort software, ushort hardware)
      {
         SaveParameters(file, parameters, firmware, software, hardware, null, 0);
      }

      /// <summary>
      /// SwType, SwVersionOptionConnect and HwVersionOptionConnect must all be in parameters. A
      /// missing one is null, and reading its NumericValue throws a NullReferenceException. This
      /// overload writes no password.
      /// </summary>
      public static void SaveParameters(string file, ModuleParameter[] parameters)
      {
         var firmware = Array.Find(parameters, i => i.Descriptor.Code == SmpAdiParamCode.SwType);
         var software = Array.Find(parameters, i => i.Descriptor.Code == SmpAdiParamCode.SwVersionOptionConnect);
         var hardware = Array.Find(parameters, i => i.Descriptor.Code == SmpAdiParamCode.HwVersionOptionConnect);

         SaveParameters(file, parameters, (SmpSwType)(byte)firmware.NumericValue, (ushort)software.NumericValue, (ushort)hardware.NumericValue);
      }

      /// <summary>
      /// Copies data only where this configuration has the same code with the same data type. Each
      /// array is cloned, so the source and this configuration never share bytes, and a null source
      /// array is copied as null. Returns the number of parameters copied.
      /// </summary>
      public int AcceptParameterValues(ModuleParameter[] parameters)
      {
         var result = 0;

         foreach (var i in parameters)
         {
            if (TryGetParameterByCode(i.Descriptor.Code, out var parameter) && parameter.Descriptor.Type == i.Descriptor.Type)
            {
               parameter.Data = i.Data != null ? (byte[])i.Data.Clone() : null;
               result++;
            }
         }

         return result;
      }

      /// <summary>
      /// Loads into a temporary configuration built from the same Specification, then copies the
      /// matching values here.
      /// </summary>
      public int AcceptParameterValues(Stream stream)
      {
         return AcceptParameterValues(LoadParameters(Specification, stream));
      }

      public int AcceptParameterValues(string file, out ModuleConfigurationFileHeader header, out SixSettings flash, out uint checksum)
      {
         return AcceptParameterValues(LoadParameters(Specification, file, out header, out flash, out checksum));
      }

      public int AcceptParameterValues(string file)
      {
         return AcceptParameterValues(LoadParameters(Specification, file));
      }

      /// <summary>
      /// Codes in WritingOrderStart sort first, in that list's order, and codes in WritingOrderEnd
      /// sort last, in that list's order. All other codes sit between, in ascending code order. For
      /// example, p1 only in the start list against p2 in neither list gives -1, and p1 in neither
      /// list against p2 in the end list also gives -1.
      /// </summary>
      public int CompareByWritingOrder(ModuleParameter parameter1, ModuleParameter parameter2)
      {
         var index1 = Array.FindIndex(Specification.WritingOrderStart, i => i == parameter1.Descriptor.Code);
         var index2 = Array.FindIndex(Specification.WritingOrderStart, i => i == parameter2.Descriptor.Code);
         var index3 = Array.FindIndex(Specification.WritingOrderEnd, i => i == parameter1.Descriptor.Code);
         var index4 = Array.FindIndex(Specification.WritingOrderEnd, i => i == parameter2.Descriptor.Code);

         if (index1 >= 0 && index2 >= 0)
            return index1.CompareTo(index2);
         else if (index3 >= 0 && index4 >= 0)
            return index3.CompareTo(index4);
         else if (index1 >= 0 || index4 >= 0)
            return -1;
         else if (index2 >= 0 || index3 >= 0)
            return 1;
         else
            return parameter1.Descriptor.Code.CompareTo(parameter2.Descriptor.Code);
      }
   }
}
