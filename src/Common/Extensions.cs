using System;

namespace Selvinex.Common
{
    /// <summary>
    /// Extension forms of the Localizer and Strings methods, as the callers write them.
    /// </summary>
    public static class Extensions
    {
        public static string GetString(this LocalizerText text, params object[] args) => Localizer.GetString(text, args);
        public static string GetString(this Enum entry, params object[] args) => Localizer.GetString(entry, args);
        public static string GetEnglishString(this Enum entry, params object[] args) => Localizer.GetEnglishString(entry, args);
        public static string GetGermanString(this Enum entry, params object[] args) => Localizer.GetGermanString(entry, args);
        public static string[] GetWords(this string s) => Strings.GetWords(s);
    }
}
