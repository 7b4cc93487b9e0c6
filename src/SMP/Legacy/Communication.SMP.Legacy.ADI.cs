using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Selvinex.Common;
namespace Selvinex.SMP.Legacy {
	/// <summary>Implements configuraion uint32_t parameter functionality text localization.</summary>
	public class ParameterUInt32Date : ParameterUInt32 {
		/// <summary>Gets the YYYY part of date.</summary>
		public Int32 Year { get { return Data[0] * 100 + Data[1]; } }
		/// <summary>Gets the MM part of date.</summary>
		public Int32 Month { get { return Data[2]; } }
		/// <summary>Gets the DD part of date.</summary>
		public Int32 Day { get { return Data[3]; } }
		/// <summary>Gets or sets the date.</summary>
		public DateTime Date {
			// Throws if the stored bytes are not a real date; Validity reports such values as
			// InvalidValue.
			get { return new DateTime(Year, Month, Day); }
			// Packs the century into the low byte, then year within the century, month and day,
			// e.g. 17.05.2024 gives 20 | 24<<8 | 5<<16 | 17<<24.
			set { Value = (UInt32)(value.Date.Year / 100 | (value.Date.Year % 100) << 8 | value.Date.Month << 16 | value.Date.Day << 24); }
		}
		/// <summary>Gets or sets the text acceptor.</summary>
		public override String Text { get { return Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture); } set { DateTime d; Date = DateTime.TryParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.Parse(value); } }
		/// <summary>Gets the validity status.</summary>
		public override ConfigurationParameterDataValidity Validity { get { return ((Int32)base.Validity == 0) && (!Utils.IsValidDate(Year, Month, Day)) ? ConfigurationParameterDataValidity.InvalidValue : base.Validity; } }
		/// <summary>Gets or sets the string value.</summary>
		public override String Storage { get { return base.Text; } set { base.Text = value; } }

		/// <summary>Initializes the ParameterUInt32Date class instance.</summary>
		/// <param name="code">The configuration code.</param>
		/// <param name="read">The user level that is needed to read.</param>
		/// <param name="write">The user level that is needed to write.</param>
		/// <param name="group">Group in navigators</param>
		public ParameterUInt32Date(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) : base(code, read, write, group) { }
		/// <summary>Clone configuration parameter</summary>
		protected override ConfigurationParameter CloneConfigurationParameter() {
			// The clone gets the same code, access levels and group, but the value is not copied.
			return new ParameterUInt32Date(Code, Read, Write, Group);
		}
	}
	/// <summary>Represents the parameter key structure.</summary>
	public struct KeyParameterValueKey {
		/// <summary>Gets the numeric key.</summary>
		public Decimal Number { get; private set; }
		/// <summary>Gets the text key.</summary>
		public String Text { get; private set; }
		internal KeyParameterValueKey(Decimal number, String text) : this() {
			// Update keys
			Number = number;
			// Both keys are fixed once set; the parameterless struct default leaves Number 0 and
			// Text null.
			Text = text;
		}
	}
}
