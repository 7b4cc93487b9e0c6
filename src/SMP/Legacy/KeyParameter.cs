/*
 * Maps a parameter's numeric value onto a fixed list of labelled keys, so subclasses only supply
 * the byte length and how Number reads and writes Data. Keys are built once in a constructor, from
 * enum members with their numeric values or from texts numbered by position. Text turns the
 * current Number into its label and parses a label or plain number back. Validity checks presence,
 * length and key membership in that order. Cloning asks the subclass for a fresh instance and then
 * copies the key list onto it.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    public abstract class KeyParameter : ConfigurationParameter, INumericValue
    {
        protected abstract int Length { get; }
        public abstract decimal Number { get; set; }

        protected abstract KeyParameter CloneKeyParameter();

        public KeyParameterValueKey[] Keys { get; protected set; }

        public override string Text
        {
            get
            {
                // If no key matches Number, Array.Find returns a default key, so the result is
                // null.
                return Array.Find(Keys, i => i.Number == Number).Text;
            }
            set
            {
                if (Array.Exists(Keys, i => i.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase)))
                {
                    Number = Array.Find(Keys, i => i.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase)).Number;
                }
                else
                {
                    // Text that matches no label (compared case-insensitively) is parsed as a
                    // decimal in the current culture; a number outside Keys is still stored, and
                    // only Validity flags it.
                    Number = decimal.Parse(value);
                }
            }
        }

        public override ConfigurationParameterDataValidity Validity
        {
            get
            {
                if (Data == null)
                    return ConfigurationParameterDataValidity.NoData;

                // Length is checked before Number is read, so a short array never reaches the
                // subclass's byte conversion.
                if (Data.Length != Length)
                    return ConfigurationParameterDataValidity.WrongLength;

                if (!Array.Exists(Keys, i => i.Number == Number))
                    return ConfigurationParameterDataValidity.InvalidValue;

                return ConfigurationParameterDataValidity.Ok;
            }
        }

        protected KeyParameter(SmpDataType type, SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, Enum[] items) : base(type, code, read, write, group)
        {
            var keyParameterValueKeys = new List<KeyParameterValueKey>();

            foreach (var item in items)
            {
                keyParameterValueKeys.Add(new KeyParameterValueKey(Convert.ToDecimal(item), Localizer.GetString(item)));
            }

            Keys = keyParameterValueKeys.ToArray();
        }

        protected KeyParameter(SmpDataType type, SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group, LocalizerText[] items) : base(type, code, read, write, group)
        {
            Keys = new KeyParameterValueKey[items.Length];

            for (int i = 0; i < Keys.Length; i++)
            {
                // Keys are numbered by position, so the first text stands for 0 and the second for
                // 1.
                Keys[i] = new KeyParameterValueKey(i, Localizer.GetString(items[i]));
            }
        }

        protected override ConfigurationParameter CloneConfigurationParameter()
        {
            var keyParameter = CloneKeyParameter();

            var keyParameterValueKeys = new List<KeyParameterValueKey>();

            foreach (var key in Keys)
            {
                keyParameterValueKeys.Add(new KeyParameterValueKey(key.Number, key.Text));
            }

            // Replaces any keys the subclass constructor built, such as the empty list of an
            // enumeration created without items.
            keyParameter.Keys = keyParameterValueKeys.ToArray();

            return keyParameter;
        }
    }

    public struct KeyParameterValueKey
    {
        public decimal Number { get; private set; }
        public string Text { get; private set; }

        internal KeyParameterValueKey(decimal number, string text)
        {
            // Zeroes the struct first so that the auto-property setters may be called inside the
            // constructor.
            this = new KeyParameterValueKey();

            Number = number;
            Text = text;
        }
    }
}
