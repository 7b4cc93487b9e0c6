using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace Selvinex.Common
{
    public static class Localizer
    {
        #region Static
        public static CultureInfo ENGLISH_CULTURE = CultureInfo.GetCultureInfo("en");
        public static CultureInfo GERMAN_CULTURE = CultureInfo.GetCultureInfo("de");

        private static CultureInfo culture = CultureInfo.CurrentCulture;
        private static List<LocalizerGroup> groups = new List<LocalizerGroup>();
        #endregion

        #region Properties

        public static CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        /// <summary>
        /// Only the two-letter language is compared, so de-AT or de-CH also count as German.
        /// </summary>
        public static bool IsEnglish { get { return culture.TwoLetterISOLanguageName == ENGLISH_CULTURE.TwoLetterISOLanguageName; } }

        public static bool IsGerman { get { return culture.TwoLetterISOLanguageName == GERMAN_CULTURE.TwoLetterISOLanguageName; } }
        #endregion

        #region Methods

        public static string GetString(CultureInfo culture, Enum entry, params object[] args)
        {
            LocalizerGroup group;

            // One group per enum type and culture is loaded once and cached. The lock keeps two
            // callers from adding the same group twice.
            lock (groups)
            {
                group = groups.Find(delegate(LocalizerGroup i)
                {
                    return (i.Enumeration == entry.GetType()) && (i.Culture == culture);
                });

                if (group == null)
                {
                    groups.Add(group = new LocalizerGroup(entry.GetType(), culture));
                }
            }

            string text = group.Table[entry.ToString()] as string;

            // A missing entry yields the enum member name, so a caption absent from the resource
            // shows that name instead of failing.
            if (text == null)
            {
                return entry.ToString();
            }

            // Formatting runs only when arguments are given, so braces in a text used without
            // arguments stay literal.
            if ((args != null) && (args.Length > 0))
            {
                return string.Format(text, args);
            }

            return text;
        }

        public static string GetString(Enum entry, params object[] args)
        {
            return GetString(Culture, entry, args);
        }

        public static string GetEnglishString(Enum entry, params object[] args)
        {
            return GetString(ENGLISH_CULTURE, entry, args);
        }

        public static string GetGermanString(Enum entry, params object[] args)
        {
            return GetString(GERMAN_CULTURE, entry, args);
        }

        public static string GetEllipsisString(CultureInfo culture, Enum entry, params object[] args)
        {
            return Strings.AddEllipsis(GetString(culture, entry, args));
        }

        public static string GetEllipsisString(Enum entry, params object[] args)
        {
            return Strings.AddEllipsis(GetString(Culture, entry, args));
        }

        public static string GetBooleanString(bool value)
        {
            if (!value)
            {
                return GetString(LocalizerCaption.WordNo);
            }

            return GetString(LocalizerCaption.WordYes);
        }
        #endregion
    }

    class LocalizerGroup
    {
        #region Properties

        public Type Enumeration { get; private set; }

        public CultureInfo Culture { get; private set; }

        public Hashtable Table { get; private set; }
        #endregion

        #region Constructors

        public LocalizerGroup(Type enumeration, CultureInfo culture)
        {
            Enumeration = enumeration;
            Culture = culture;
            Table = new Hashtable();

            // The resource name is the enum's full name with nested-type '+' turned into '.', plus
            // ".xml". If no such resource is found the table stays empty.
            using (System.IO.Stream stream = Utils.FindResource(System.Reflection.Assembly.GetAssembly(Enumeration),
                Enumeration.FullName.Replace('+', '.') + ".xml"))
            {
                if (stream != null)
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    System.Xml.XmlNode root = doc.DocumentElement;

                    foreach (System.Xml.XmlNode node in root.ChildNodes)
                    {
                        // The attribute is chosen by exact culture name first, then by the parent
                        // culture for specific cultures (de-AT falls back to de), and finally the
                        // first attribute.
                        if (node.Attributes == null)
                        {
                            continue;
                        }

                        System.Xml.XmlAttribute attrib = node.Attributes[Culture.Name];

                        if ((attrib == null) && !Culture.IsNeutralCulture)
                        {
                            attrib = node.Attributes[Culture.Parent.Name];
                        }

                        if ((attrib == null) && (node.Attributes.Count > 0))
                        {
                            attrib = node.Attributes[0];
                        }

                        if (attrib != null)
                        {
                            // Literal backslash-n sequences become newlines. Add throws on a
                            // duplicate element name.
                            Table.Add(node.Name, attrib.Value.Replace("\\n", "\n"));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
