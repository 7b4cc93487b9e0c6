using System;
using System.Globalization;

namespace Selvinex.Common
{
    /// <summary>
    /// English and German text of an enum member, which Localizer.GetString shows when no
    /// translation table holds the member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizerAttribute(string english, string german) : Attribute
    {
        public LocalizerText Text { get; } = (english, german);

        /// <summary>
        /// The member's text in the culture's language (English unless it is German), or null
        /// when the member has no attribute.
        /// </summary>
        public static string Find(Enum entry, CultureInfo culture)
        {
            var field = entry.GetType().GetField(entry.ToString());
            if (field == null || GetCustomAttribute(field, typeof(LocalizerAttribute)) is not LocalizerAttribute attribute) return null;
            return culture.TwoLetterISOLanguageName == Localizer.GERMAN_CULTURE.TwoLetterISOLanguageName ? attribute.Text.German : attribute.Text.English;
        }
    }
}
