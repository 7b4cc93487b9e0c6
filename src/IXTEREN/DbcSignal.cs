/*
 * Parses a CAN database text file into messages, each holding its signal layouts, then attaches
 * value tables and data types to those signals. Load reads line by line. A BO_ line starts a
 * message, and the SG_ lines under it become DbcSignalValue entries through TryParse. Later VAL_
 * and SIG_VALTYPE_ lines find already loaded messages by identifier and signals by name, then fill
 * in Keys and Type. Other lines are ignored, and malformed lines are skipped rather than reported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    public class DbcSignal
    {
        public string Name { get; private set; }
        public string Sender { get; private set; }

        public uint Identifier { get; private set; }
        public byte Dlc { get; private set; }

        public DbcSignalValue[] Values { get; private set; }

        public static DbcSignal[] Load(Stream stream)
        {
            List<DbcSignal> result = new List<DbcSignal>();

            // Decodes with code page 1250. The reader disposes the passed stream when it is done.
            using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(1250)))
            {
                string line, next = null;
                while ((line = next ?? reader.ReadLine()) != null)
                {
                    next = null;
                    if (line.StartsWith("BO_ "))
                    {
                        string[] words = Strings.GetWords(line);

                        uint identifier;
                        byte dlc;

                        // A message needs exactly five words, an identifier within 256 to 2047 and
                        // a Dlc of 1 to 8. Otherwise its SG_ lines are left to the outer loop,
                        // which ignores them.
                        if ((words.Length == 5) && uint.TryParse(words[1], out identifier) && Utils.IsInRange(identifier, 256, 2047) && byte.TryParse(words[3], out dlc) && Utils.IsInRange(dlc, 1, 8))
                        {
                            DbcSignal signal = new DbcSignal() { Name = words[2].TrimEnd(':'), Sender = words[4], Identifier = identifier, Dlc = dlc };
                            List<DbcSignalValue> values = new List<DbcSignalValue>();

                            // Consumes the SG_ lines that follow directly. The first line that is
                            // not one is read here too and handed back to the outer loop.
                            while ((line = reader.ReadLine()) != null && line.StartsWith(" SG_ "))
                            {
                                DbcSignalValue value;
                                if (DbcSignalValue.TryParse(line, signal, out value))
                                    values.Add(value);
                            }
                            next = line;

                            // A message without any valid signal is dropped, so every stored
                            // message has a non-empty Values array.
                            if (values.Count > 0)
                            {
                                signal.Values = values.OrderBy((i) => i.Start).ToArray();

                                result.Add(signal);
                            }
                        }
                    }
                    else if (line.StartsWith("VAL_ "))
                    {
                        // Value tables only reach messages loaded earlier in the file. They apply
                        // to every message that shares the identifier.
                        uint identifier;

                        string[] units;
                        line = Strings.ExtractSubstrings(line, string.Empty, out units);

                        string[] words = Strings.GetWords(line.TrimEnd(';'));

                        if (words.Length >= 5 && uint.TryParse(words[1], out identifier))
                        {
                            foreach (DbcSignal signal in result.FindAll((i) => i.Identifier == identifier))
                            {
                                foreach (DbcSignalValue value in signal.Values)
                                {
                                    if (value.Name == words[2])
                                    {
                                        List<KeyValuePair<int, string>> keys = new List<KeyValuePair<int, string>>();
                                        // Keys and texts alternate from word 3, and a key that is
                                        // not an integer is skipped. Pair p takes its text from
                                        // units[p] when present, else from the word after the key.
                                        // For example, key 10 with text Idle becomes "0x0A Idle".
                                        // The result replaces any earlier table for that signal,
                                        // sorted by key.
                                        for (int i = 3; i < words.Length; i += 2)
                                        {
                                            int key;
                                            if (int.TryParse(words[i], out key))
                                                keys.Add(new KeyValuePair<int, string>(key, string.Format("0x{0:X2} {1}", key, units.Length > (i - 3) / 2 ? units[(i - 3) / 2] : words[i + 1])));
                                        }

                                        value.Keys = keys.OrderBy((i) => i.Key).ToArray();
                                    }
                                }
                            }
                        }
                    }
                    else if (line.StartsWith("SIG_VALTYPE_ "))
                    {
                        uint identifier;

                        string[] words = Strings.GetWords(line.TrimEnd(';'));

                        DbcSignalDataType dataType;
                        // Needs five words with the type as the fifth; the fourth word is not
                        // checked. The type may be a DbcSignalDataType name or number, as
                        // Enum.TryParse allows.
                        if ((words.Length == 5) && uint.TryParse(words[1], out identifier) && Enum.TryParse(words[4], out dataType))
                        {
                            foreach (DbcSignal signal in result.FindAll((i) => i.Identifier == identifier))
                            {
                                foreach (DbcSignalValue value in signal.Values)
                                {
                                    if (value.Name == words[2])
                                        value.Type = dataType;
                                }
                            }
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Opens the file for reading, and the stream is closed when the using block ends.
        /// </summary>
        public static DbcSignal[] Load(string file)
        {
            using (Stream stream = File.OpenRead(file))
                return Load(stream);
        }
    }

    /// <summary>
    /// One signal inside a message: bit position and width, sign, scaling, limits, unit and
    /// receiver. It also holds the data type and value table that DbcSignal.Load fills in.
    /// </summary>
    public class DbcSignalValue
    {
        public DbcSignal Signal { get; private set; }

        public string Name { get; private set; }
        public byte Start { get; private set; }
        public byte Size { get; private set; }
        public bool Sign { get; private set; }

        public double Scale { get; private set; }
        public double Offset { get; private set; }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }

        public string Unit { get; private set; }
        public string Recipient { get; private set; }

        /// <summary>
        /// Set after parsing by a SIG_VALTYPE_ line. It keeps the enum default when no such line
        /// names this signal.
        /// </summary>
        public DbcSignalDataType Type { get; internal set; }
        /// <summary>
        /// Empty, never null, after TryParse. It is replaced when a VAL_ line names this signal.
        /// </summary>
        public KeyValuePair<int, string>[] Keys { get; internal set; }

        internal static bool TryParse(string s, DbcSignal signal, out DbcSignalValue result)
        {
            result = null;

            string[] units;
            s = Strings.ExtractSubstrings(s, string.Empty, out units);

            // An accepted line splits into exactly eleven words: keyword, name, start, size,
            // byte-order and sign marker, scale, offset, minimum, maximum, unit and recipient.
            string[] words = s.Split(new char[] { ' ', ':', '|', '@', ',', '(', ')', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

            byte start, size;
            // The signal must fit in the message: size 1 to 64 and start+size at most Dlc*8. With
            // Dlc 8, start 56 with size 8 passes, while start 60 with size 8 ends at bit 68 and
            // fails.
            if ((words.Length == 11) && byte.TryParse(words[2], out start) && Utils.IsInRange(start, 0, true, signal.Dlc * 8, false) && byte.TryParse(words[3], out size) && Utils.IsInRange(size, 1, 64) && start + size <= signal.Dlc * 8)
            {
                // Only the 1 byte-order marker is accepted. A trailing minus sets Sign.
                if (words[4] == "1+" || words[4] == "1-")
                {
                    double scale, offset, minimum, maximum;
                    // Numbers use the invariant culture, so a dot is the decimal separator
                    // whatever the machine locale.
                    if (double.TryParse(words[5], NumberStyles.Float, CultureInfo.InvariantCulture, out scale) && double.TryParse(words[6], NumberStyles.Float, CultureInfo.InvariantCulture, out offset) && double.TryParse(words[7], NumberStyles.Float, CultureInfo.InvariantCulture, out minimum) && double.TryParse(words[8], NumberStyles.Float, CultureInfo.InvariantCulture, out maximum))
                        result = new DbcSignalValue() { Signal = signal, Name = words[1], Start = start, Size = size, Sign = words[4].EndsWith("-"), Scale = scale, Offset = offset, Minimum = minimum, Maximum = maximum, Unit = units.Length > 0 ? units[0] : words[9], Recipient = words[10], Keys = new KeyValuePair<int, string>[0] };
                }
            }

            return result != null;
        }
    }
}
