/*
 * Pairs a value with a short nickname, English and German labels and a group. Name picks the label
 * for the current language and falls back to the nickname when that label is blank.
 */
namespace Selvinex.Common
{
    public class NamedValue<T>
    {
        public T Value { get; private set; }
        public string Nickname { get; private set; }

        public string English { get; private set; }
        public string German { get; private set; }

        public string Group { get; private set; }

        public string Name
        {
            get
            {
                // With the two-argument constructor both labels are empty, so Name always returns
                // the nickname.
                var name = Localizer.IsGerman ? German : English;
                return !string.IsNullOrWhiteSpace(name) ? name : Nickname;
            }
        }

        public NamedValue(T value, string nickname, string english, string german, string group)
        {
            Value = value;
            Nickname = nickname;
            English = english;
            German = german;
            Group = group;
        }

        public NamedValue(T value, string nickname) : this(value, nickname, string.Empty, string.Empty, string.Empty)
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
