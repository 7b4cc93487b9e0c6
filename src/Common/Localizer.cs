/*
 * Serves interface texts in English or German from two sources. Fixed text pairs are held as
 * fields and chosen by the current language. Enumeration values are looked up in XML resources
 * embedded beside the enum type; these are loaded on first use per enum type and language, and
 * cached in a locked list of LocalizerGroup tables. Setting Culture to a different two-letter
 * language raises a static event, so subscribed ILocalizable objects can refresh their texts.
 * Placeholders such as {0} are filled through string.Format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Selvinex.Common
{
    /// <summary>
    /// All state here is static and shared by every caller, so the chosen Culture applies to the
    /// whole program.
    /// </summary>
    public static class Localizer
    {
        #region Texts

        // Buttons
        public static readonly LocalizerText TEXT_BUTTON_OK = ("Ok", "Ok");
        /// <summary>
        /// Each pair is English first and German second, and is turned into a LocalizerText by its
        /// implicit conversion from a string tuple.
        /// </summary>
        public static readonly LocalizerText TEXT_BUTTON_CANCEL = ("Cancel", "Abbrechen");
        public static readonly LocalizerText TEXT_BUTTON_YES = ("Yes", "Ja");
        public static readonly LocalizerText TEXT_BUTTON_NO = ("No", "Nein");
        public static readonly LocalizerText TEXT_BUTTON_ACCEPT = ("Accept", "Übernehmen");
        public static readonly LocalizerText TEXT_BUTTON_START = ("Start", "Starten");
        public static readonly LocalizerText TEXT_BUTTON_STOP = ("Stop", "Stoppen");
        public static readonly LocalizerText TEXT_BUTTON_UPDATE = ("Update", "Aktualisieren");
        public static readonly LocalizerText TEXT_BUTTON_EXECUTE = ("Execute", "Ausführen");
        public static readonly LocalizerText TEXT_BUTTON_CONNECT = ("Connect", "Verbinden");
        public static readonly LocalizerText TEXT_BUTTON_DISCONNECT = ("Disconnect", "Trennen");
        public static readonly LocalizerText TEXT_BUTTON_LOAD = ("Load", "Laden");
        public static readonly LocalizerText TEXT_BUTTON_SAVE = ("Save", "Speichern");
        public static readonly LocalizerText TEXT_BUTTON_EDIT = ("Edit", "Editieren");
        public static readonly LocalizerText TEXT_BUTTON_RESTORE = ("Restore", "Zurücksetzen");
        public static readonly LocalizerText TEXT_BUTTON_BACK = ("Back", "Zurück");
        public static readonly LocalizerText TEXT_BUTTON_NEXT = ("Next", "Weiter");
        public static readonly LocalizerText TEXT_BUTTON_CLOSE = ("Close", "Schließen");
        public static readonly LocalizerText TEXT_BUTTON_RESTART = ("Restart", "Neustart");
        public static readonly LocalizerText TEXT_BUTTON_ERROR = ("Error", "Fehlerinfo");
        public static readonly LocalizerText TEXT_BUTTON_RETRY = ("Retry", "Wiederholen");
        public static readonly LocalizerText TEXT_BUTTON_SEARCH = ("Search", "Suchen");

        // Labels
        public static readonly LocalizerText TEXT_LABEL_PASSWORD = ("Password", "Kennwort");
        public static readonly LocalizerText TEXT_LABEL_PLEASE_WAIT = ("Please wait", "Bitte warten");
        /// <summary>
        /// Texts with placeholders need matching arguments; for example, TEXT_LABEL_STEP_OF with 2
        /// and 5 gives "Step 2 of 5" or "Schritt 2 von 5".
        /// </summary>
        public static readonly LocalizerText TEXT_LABEL_STEP_X = ("Step {0}", "Schritt {0}");
        public static readonly LocalizerText TEXT_LABEL_STEP_OF = ("Step {0} of {1}", "Schritt {0} von {1}");
        public static readonly LocalizerText TEXT_LABEL_COMMUNICATION_INTERFACE = ("Communication interface", "Kommunikationsschnittstelle");
        public static readonly LocalizerText TEXT_LABEL_BAUD_RATE = ("Baud rate", "Baudrate");
        public static readonly LocalizerText TEXT_LABEL_BAUD_X = ("{0} baud", "{0} Baud");
        public static readonly LocalizerText TEXT_LABEL_KBIT_X = ("{0} kbit", "{0} kbit");
        public static readonly LocalizerText TEXT_LABEL_USER_X = ("User {0}", "Nutzer {0}");
        public static readonly LocalizerText TEXT_LABEL_GRIPPER_X = ("Gripper {0}", "Greifer {0}");
        public static readonly LocalizerText TEXT_LABEL_CONTROL_AUTHORITY_X = ("Control authority {0}", "Steuerhoheit {0}");
        public static readonly LocalizerText TEXT_LABEL_VALUE = ("Value", "Wert");
        public static readonly LocalizerText TEXT_LABEL_VALUE_WITH_UNIT = ("Value [{0}]", "Wert [{0}]");
        public static readonly LocalizerText TEXT_LABEL_INSTRUCTION_X = ("Instruction '{0}'", "Anweisung '{0}'");

        // Check Boxes
        public static readonly LocalizerText TEXT_CHECK_BOX_GPE = ("Activate grip force and position maintenance (GPE)", "Aktiviere Greif- und Positionserhaltung (GPE)");

        /// <summary>
        /// The embedded \n splits the tool tip into two lines in both languages.
        /// </summary>
        public static readonly LocalizerText TEXT_TOOL_TIP_GPE_EXPLANATION = ("GPE deactivated: Workpiece/position is holding by drive control.\nGPE activated: Workpiece/position is holding by GPE.", "GPE deaktiviert: Werkstück/Position wird durch Antriebstregelung gehalten.\nGPE aktiviert: Werkstück/Position wird durch GPE gehalten.");

        // Tool Tips
        public static readonly LocalizerText TEXT_TOOL_TIP_ACCEPT_INPUT = ("Accept input", "Eingabe übernehmen");
        public static readonly LocalizerText TEXT_TOOL_TIP_CANCEL_INPUT = ("Cancel input", "Eingabe abbrechen");
        public static readonly LocalizerText TEXT_TOOL_TIP_EXECUTE_TASK = ("Execute task", "Aufgabe ausführen");
        public static readonly LocalizerText TEXT_TOOL_TIP_CANCEL_TASK = ("Cancel task", "Aufgabe abbrechen");

        // Hints
        public static readonly LocalizerText TEXT_HINT_EMPTY = ("Empty", "Leer");
        public static readonly LocalizerText TEXT_HINT_UNSELECTED = ("Unselected", "Unselektiert");
        public static readonly LocalizerText TEXT_HINT_SEARCHING = ("Searching...", "Suche läuft...");
        public static readonly LocalizerText TEXT_HINT_NONE_FOUND = ("None found", "Keine gefunden");
        public static readonly LocalizerText TEXT_HINT_SEARCH_ERROR = ("Search error!", "Suchfehler!");

        // Normal words
        public static readonly LocalizerText TEXT_WORD_YES = ("Yes", "Ja");
        public static readonly LocalizerText TEXT_WORD_NO = ("No", "Nein");
        public static readonly LocalizerText TEXT_WORD_ERROR = ("Error", "Fehler");
        public static readonly LocalizerText TEXT_WORD_WARNING = ("Warning", "Warnung");
        public static readonly LocalizerText TEXT_WORD_DEFAULT = ("Default", "Standard");

        // Measurement units
        public static readonly LocalizerText TEXT_UNIT_METRE = ("m", "m");
        public static readonly LocalizerText TEXT_UNIT_MILLI_METRE = ("mm", "mm");
        public static readonly LocalizerText TEXT_UNIT_MICRO_METRE = ("µm", "µm");
        public static readonly LocalizerText TEXT_UNIT_INCH = ("inch", "inch");
        public static readonly LocalizerText TEXT_UNIT_MILLI_INCH = ("mInch", "mInch");
        public static readonly LocalizerText TEXT_UNIT_MICRO_INCH = ("µInch", "µInch");
        public static readonly LocalizerText TEXT_UNIT_RAD = ("rad", "rad");
        public static readonly LocalizerText TEXT_UNIT_MILLI_RAD = ("mrad", "mrad");
        public static readonly LocalizerText TEXT_UNIT_MICRO_RAD = ("µrad", "µrad");
        public static readonly LocalizerText TEXT_UNIT_DEGREE = ("degree",  "Grad");
        public static readonly LocalizerText TEXT_UNIT_MILLI_DEGREE = ("mDegree",  "mGrad");
        public static readonly LocalizerText TEXT_UNIT_MICRO_DEGREE = ("µDegree",  "µGrad");
        /// <summary>
        /// Most units read the same in both languages; rotation becomes "U" and degree becomes
        /// "Grad" in German.
        /// </summary>
        public static readonly LocalizerText TEXT_UNIT_ROTATION = ("r", "U");
        public static readonly LocalizerText TEXT_UNIT_METRE_PER_SECOND = ("m/s", "m/s");
        public static readonly LocalizerText TEXT_UNIT_MILLI_METRE_PER_SECOND = ("mm/s", "mm/s");
        public static readonly LocalizerText TEXT_UNIT_MICRO_METRE_PER_SECOND = ("µm/s", "µm/s");
        public static readonly LocalizerText TEXT_UNIT_INCH_PER_SECOND = ("inch/s", "inch/s");
        public static readonly LocalizerText TEXT_UNIT_MILLI_INCH_PER_SECOND = ("mInch/s", "mInch/s");
        public static readonly LocalizerText TEXT_UNIT_MICRO_INCH_PER_SECOND = ("µInch/s", "µInch/s");
        public static readonly LocalizerText TEXT_UNIT_RAD_PER_SECOND = ("rad/s", "rad/s");
        public static readonly LocalizerText TEXT_UNIT_MILLI_RAD_PER_SECOND = ("mrad/s", "mrad/s");
        public static readonly LocalizerText TEXT_UNIT_MICRO_RAD_PER_SECOND = ("µrad/s", "µrad/s");
        public static readonly LocalizerText TEXT_UNIT_DEGREE_PER_SECOND = ("degree/s",  "Grad/s");
        public static readonly LocalizerText TEXT_UNIT_MILLI_DEGREE_PER_SECOND = ("mDegree/s",  "mGrad/s");
        public static readonly LocalizerText TEXT_UNIT_MICRO_DEGREE_PER_SECOND = ("µDegree/s",  "µGrad/s");
        public static readonly LocalizerText TEXT_UNIT_ROTATION_PER_SECOND = ("r/s", "U/s");
        public static readonly LocalizerText TEXT_UNIT_METRE_PER_SECOND2 = ("m/s²", "m/s²");
        public static readonly LocalizerText TEXT_UNIT_MILLI_METRE_PER_SECOND2 = ("mm/s²", "mm/s²");
        public static readonly LocalizerText TEXT_UNIT_MICRO_METRE_PER_SECOND2 = ("µm/s²", "µm/s²");
        public static readonly LocalizerText TEXT_UNIT_INCH_PER_SECOND2 = ("inch/s²", "inch/s²");
        public static readonly LocalizerText TEXT_UNIT_MILLI_INCH_PER_SECOND2 = ("mInch/s²", "mInch/s²");
        public static readonly LocalizerText TEXT_UNIT_MICRO_INCH_PER_SECOND2 = ("µInch/s²", "µInch/s²");
        public static readonly LocalizerText TEXT_UNIT_RAD_PER_SECOND2 = ("rad/s²", "rad/s²");
        public static readonly LocalizerText TEXT_UNIT_MILLI_RAD_PER_SECOND2 = ("mrad/s²", "mrad/s²");
        public static readonly LocalizerText TEXT_UNIT_MICRO_RAD_PER_SECOND2 = ("µrad/s²", "µrad/s²");
        public static readonly LocalizerText TEXT_UNIT_DEGREE_PER_SECOND2 = ("degree/s²",  "Grad/s²");
        public static readonly LocalizerText TEXT_UNIT_MILLI_DEGREE_PER_SECOND2 = ("mDegree/s²",  "mGrad/s²");
        public static readonly LocalizerText TEXT_UNIT_MICRO_DEGREE_PER_SECOND2 = ("µDegree/s²",  "µGrad/s²");
        public static readonly LocalizerText TEXT_UNIT_ROTATION_PER_SECOND2 = ("r/s²", "U/s²");
        public static readonly LocalizerText TEXT_UNIT_METRE_PER_SECOND3 = ("m/s³", "m/s³");
        public static readonly LocalizerText TEXT_UNIT_MILLI_METRE_PER_SECOND3 = ("mm/s³", "mm/s³");
        public static readonly LocalizerText TEXT_UNIT_MICRO_METRE_PER_SECOND3 = ("µm/s³", "µm/s³");
        public static readonly LocalizerText TEXT_UNIT_INCH_PER_SECOND3 = ("inch/s³", "inch/s³");
        public static readonly LocalizerText TEXT_UNIT_MILLI_INCH_PER_SECOND3 = ("mInch/s³", "mInch/s³");
        public static readonly LocalizerText TEXT_UNIT_MICRO_INCH_PER_SECOND3 = ("µInch/s³", "µInch/s³");
        public static readonly LocalizerText TEXT_UNIT_RAD_PER_SECOND3 = ("rad/s³", "rad/s³");
        public static readonly LocalizerText TEXT_UNIT_MILLI_RAD_PER_SECOND3 = ("mrad/s³", "mrad/s³");
        public static readonly LocalizerText TEXT_UNIT_MICRO_RAD_PER_SECOND3 = ("µrad/s³", "µrad/s³");
        public static readonly LocalizerText TEXT_UNIT_DEGREE_PER_SECOND3 = ("degree/s³",  "Grad/s³");
        public static readonly LocalizerText TEXT_UNIT_MILLI_DEGREE_PER_SECOND3 = ("mDegree/s³",  "mGrad/s³");
        public static readonly LocalizerText TEXT_UNIT_MICRO_DEGREE_PER_SECOND3 = ("µDegree/s³",  "µGrad/s³");
        public static readonly LocalizerText TEXT_UNIT_ROTATION_PER_SECOND3 = ("r/s³", "U/s³");
        public static readonly LocalizerText TEXT_UNIT_AMPERE = ("A", "A");
        public static readonly LocalizerText TEXT_UNIT_MILLI_AMPERE = ("mA", "mA");
        public static readonly LocalizerText TEXT_UNIT_MICRO_AMPERE = ("µA", "µA");
        public static readonly LocalizerText TEXT_UNIT_SECOND = ("s", "s");
        public static readonly LocalizerText TEXT_UNIT_MILLI_SECOND = ("ms", "ms");
        public static readonly LocalizerText TEXT_UNIT_MICRO_SECOND = ("µs", "µs");
        public static readonly LocalizerText TEXT_UNIT_CELSIUS = ("°C", "°C");
        public static readonly LocalizerText TEXT_UNIT_PERCENT = ("%", "%");
        public static readonly LocalizerText TEXT_UNIT_VOLT = ("V", "V");
        public static readonly LocalizerText TEXT_UNIT_MILLI_VOLT = ("mV", "mV");
        public static readonly LocalizerText TEXT_UNIT_MICRO_VOLT = ("µV", "µV");
        public static readonly LocalizerText TEXT_UNIT_OHM = ("Ohm", "Ohm");
        public static readonly LocalizerText TEXT_UNIT_MILLI_OHM = ("mOhm", "mOhm");
        public static readonly LocalizerText TEXT_UNIT_MICRO_OHM = ("µOhm", "µOhm");
        public static readonly LocalizerText TEXT_UNIT_HENRY = ("H", "H");
        public static readonly LocalizerText TEXT_UNIT_MILLI_HENRY = ("mH", "mH");
        public static readonly LocalizerText TEXT_UNIT_MICRO_HENRY = ("µH", "µH");
        public static readonly LocalizerText TEXT_UNIT_NEWTON_METRE_PER_AMPERE = ("Nm/A", "Nm/A");
        public static readonly LocalizerText TEXT_UNIT_MILLI_NEWTON_METRE_PER_AMPERE = ("mNm/A", "mNm/A");
        public static readonly LocalizerText TEXT_UNIT_MICRO_NEWTON_METRE_PER_AMPERE = ("µNm/A", "µNm/A");
        public static readonly LocalizerText TEXT_UNIT_HERTZ = ("Hz", "Hz");
        public static readonly LocalizerText TEXT_UNIT_KILO_HERTZ = ("kHz", "kHz");
        public static readonly LocalizerText TEXT_UNIT_MEGA_HERTZ = ("MHz", "MHz");
        public static readonly LocalizerText TEXT_UNIT_BAUD = ("baud", "Baud");
        public static readonly LocalizerText TEXT_UNIT_KILO_BAUD = ("kilobaud", "kBaud");
        public static readonly LocalizerText TEXT_UNIT_MEGA_BAUD = ("Megabaud", "MBaud");
        public static readonly LocalizerText TEXT_UNIT_BIT = ("bit", "bit");
        public static readonly LocalizerText TEXT_UNIT_KILO_BIT = ("kbit", "kbit");
        public static readonly LocalizerText TEXT_UNIT_MEGA_BIT = ("Mbit", "Mbit");
        public static readonly LocalizerText TEXT_UNIT_VOLT_PER_AMPERE = ("V/A", "V/A");
        public static readonly LocalizerText TEXT_UNIT_MILLI_VOLT_PER_AMPERE = ("mV/A", "mV/A");
        public static readonly LocalizerText TEXT_UNIT_MICRO_VOLT_PER_AMPERE = ("µV/A", "µV/A");
        public static readonly LocalizerText TEXT_UNIT_NEWTON_METRE_SECOND_PER_RAD = ("Nm*s/rad", "Nm*s/rad");
        public static readonly LocalizerText TEXT_UNIT_MILLI_NEWTON_METRE_SECOND_PER_RAD = ("mNm*s/rad", "mNm*s/rad");
        public static readonly LocalizerText TEXT_UNIT_MICRO_NEWTON_METRE_SECOND_PER_RAD = ("µNm*s/rad", "µNm*s/rad");
        public static readonly LocalizerText TEXT_UNIT_MILLI_NEWTON = ("mN", "mN");

        #endregion

        /// <summary>
        /// Only TwoLetterISOLanguageName of these cultures is compared, so any region culture such
        /// as de-AT counts as German; these fields are assignable, and changing them changes
        /// IsEnglish, IsGerman and the GetEnglishString/GetGermanString lookups.
        /// </summary>
        public static CultureInfo ENGLISH_CULTURE = CultureInfo.GetCultureInfo("en");
        public static CultureInfo GERMAN_CULTURE = CultureInfo.GetCultureInfo("de");

        /// <summary>
        /// Starts as the thread's current culture when the class is first used; nothing here writes
        /// it back to CultureInfo.CurrentCulture.
        /// </summary>
        private static CultureInfo culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// Cache of loaded translation tables, one per enum type and language; guarded by locking
        /// the list itself.
        /// </summary>
        private static readonly List<LocalizerGroup> groups = [];

        /// <summary>
        /// Seeded with an empty handler so the event can be invoked without a null check even when
        /// nobody has subscribed.
        /// </summary>
        private static event Action OnCultureChange = () => { };

        /// <summary>
        /// Writes go through SetCulture so subscribers hear only of real language changes.
        /// </summary>
        public static CultureInfo Culture
        {
            get => culture;
            set => SetCulture(value);
        }

        /// <summary>
        /// When the culture is neither English nor German, both flags are false and GetString for a
        /// LocalizerText falls back to English.
        /// </summary>
        public static bool IsEnglish => culture.TwoLetterISOLanguageName == ENGLISH_CULTURE.TwoLetterISOLanguageName;
        public static bool IsGerman => culture.TwoLetterISOLanguageName == GERMAN_CULTURE.TwoLetterISOLanguageName;

        /// <summary>
        /// Finds or creates the table for the enum's type and language, then returns the translated
        /// text, or the enum member's name when the table has no entry. The XML is loaded inside
        /// the lock, so the first lookup for a new enum or language holds up other lookups until it
        /// finishes.
        /// </summary>
        public static string GetString(CultureInfo culture, Enum entry, params object[] args)
        {
            LocalizerGroup group;
            lock (groups)
            {
                // Groups are matched by two-letter language, so the first request decides the
                // stored culture: asking with de-AT first builds a table that prefers de-AT
                // attributes, and a later de-DE request reuses it.
                group = groups.Find(i => i.Enumeration == entry.GetType() && i.Culture.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName);
                if (group == null) groups.Add(group = new LocalizerGroup(entry.GetType(), culture));
            }

            // The Hashtable indexer yields null for a missing key; then the member's Localizer
            // attribute is read, and without one the member name is returned unformatted.
            if ((group.Table[entry.ToString()] as string ?? LocalizerAttribute.Find(entry, culture)) is not string value) return entry.ToString();
            // Without arguments the text is returned as is, so literal braces in a translation are
            // not treated as placeholders.
            if (args == null || args.Length == 0) return value;
            return string.Format(value, args);
        }

        public static string GetString(Enum entry, params object[] args) => GetString(Culture, entry, args);

        /// <summary>
        /// Unlike the enum overload, this always runs string.Format, so a text such as "Step {0}"
        /// needs at least one argument, or a FormatException is thrown; a null text (as in
        /// default(LocalizerText)) becomes an empty string.
        /// </summary>
        public static string GetString(LocalizerText text, params object[] args)
        {
            // Every culture that is not German receives the English text.
            var translation = IsGerman ? text.German : text.English;
            if (translation == null) translation = string.Empty;
            return string.Format(translation, args);
        }

        public static string GetEnglishString(Enum entry, params object[] args) => GetString(ENGLISH_CULTURE, entry, args);
        public static string GetGermanString(Enum entry, params object[] args) => GetString(GERMAN_CULTURE, entry, args);

        /// <summary>
        /// Yes or No in the current language, so the result changes when Culture changes.
        /// </summary>
        public static string GetBooleanString(bool value) => value ? GetString(TEXT_WORD_YES) : GetString(TEXT_WORD_NO);

        /// <summary>
        /// Always stores the replacement, but notifies only when the language differs; switching
        /// from en-US to en-GB updates the culture silently. A null replacement throws
        /// NullReferenceException when the language names are compared.
        /// </summary>
        private static void SetCulture(CultureInfo replacement)
        {
            var changed = culture.TwoLetterISOLanguageName != replacement.TwoLetterISOLanguageName;
            culture = replacement;
            // Handlers run synchronously on the setter's thread, in the order they subscribed.
            if (changed) OnCultureChange();
        }

        /// <summary>
        /// Passing execute as true runs the handler at once, so the target shows texts for the
        /// current language without waiting for a change. Subscribing the same target twice adds
        /// its handler twice, and it then runs twice on each change.
        /// </summary>
        public static void SubscribeCultureChange(ILocalizable target, bool execute)
        {
            OnCultureChange += target.OnCultureChange;
            if (execute) target.OnCultureChange();
        }

        /// <summary>
        /// Removes one subscription; the static event keeps a reference to every subscribed target
        /// until it is removed here.
        /// </summary>
        public static void UnsubscribeCultureChange(ILocalizable target)
        {
            OnCultureChange -= target.OnCultureChange;
        }
    }

    /// <summary>
    /// Immutable pair of the two language variants; default(LocalizerText) carries null strings,
    /// which GetString turns into an empty text.
    /// </summary>
    public readonly struct LocalizerText(string english, string german)
    {
        public string English { get; } = english;
        public string German { get; } = german;

        /// <summary>
        /// Lets the field table above be written as plain ("English", "German") tuples.
        /// </summary>
        public static implicit operator LocalizerText((string, string) text) => new LocalizerText(text.Item1, text.Item2);
    }

    /// <summary>
    /// Translation table for one enum type in one culture, filled once from an embedded XML
    /// resource when it is constructed.
    /// </summary>
    class LocalizerGroup
    {
        public Type Enumeration { get; private set; }
        public CultureInfo Culture { get; private set; }
        public System.Collections.Hashtable Table { get; private set; }

        public LocalizerGroup(Type enumeration, CultureInfo culture)
        {
            Enumeration = enumeration;
            Culture = culture;
            Table = new System.Collections.Hashtable();
            // Builds the resource name from the enum's full name, with the nested-type '+'
            // replaced by '.', plus ".xml"; for example, a nested enum A.B+Mode looks for
            // "A.B.Mode.xml". If no stream comes back, the table stays empty and every lookup
            // falls back to the member name.
            var stream = Utils.FindResource(System.Reflection.Assembly.GetAssembly(Enumeration), Enumeration.FullName.Replace('+', '.') + ".xml");
            if (stream != null)
            {
                var document = new System.Xml.XmlDocument();
                document.Load(stream);
                stream.Dispose();

                // Each child element of the root names an enum member, and its attributes hold the
                // texts keyed by culture name.
                foreach (System.Xml.XmlNode node in document.DocumentElement.ChildNodes)
                {
                    if (node.NodeType != System.Xml.XmlNodeType.Element) continue;
                    // Tries the exact culture name first (for example "de-AT").
                    var attribute = node.Attributes[Culture.Name];
                    // A specific culture then tries its parent (de-AT falls back to "de"); neutral
                    // cultures skip this step.
                    if (attribute == null && !Culture.IsNeutralCulture) attribute = node.Attributes[Culture.Parent.Name];
                    // Failing both, it takes the first attribute in whatever language it is, so a
                    // member present only in English still gets that text.
                    if (attribute == null && node.Attributes.Count > 0) attribute = node.Attributes[0];
                    // A literal backslash-n in the XML becomes a real line break. Hashtable.Add
                    // throws on a duplicate key, so element names must be unique within a
                    // resource.
                    if (attribute != null) Table.Add(node.Name, attribute.Value.Replace("\\n", "\n"));
                }
            }
        }
    }
}
