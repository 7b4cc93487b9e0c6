namespace Selvinex.Common
{
    public class NamedValue<T>
    {
        #region Properties

        public T Value { get; private set; }

        public string Nickname { get; private set; }

        public string English { get; private set; }

        public string German { get; private set; }

        public string Group { get; private set; }

        /// <summary>
        /// German is used only when the localizer's language is German, and every other language
        /// gets English. A null, empty or whitespace caption falls back to Nickname.
        /// </summary>
        public string Name
        {
            get
            {
                string name = Localizer.IsGerman ? German : English;

                if (!string.IsNullOrWhiteSpace(name))
                {
                    return name;
                }

                return Nickname;
            }
        }
        #endregion

        #region Constructors

        public NamedValue(T value, string nickname, string english, string german, string group)
        {
            Value = value;
            Nickname = nickname;
            English = english;
            German = german;
            Group = group;
        }

        /// <summary>
        /// Both captions stay empty, so Name always returns the nickname.
        /// </summary>
        public NamedValue(T value, string nickname)
            : this(value, nickname, string.Empty, string.Empty, string.Empty)
        {
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
