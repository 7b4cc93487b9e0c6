using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Selvinex.Common;
using Selvinex.Flash;
using Selvinex.Legacy;
using Selvinex.Properties;

namespace Selvinex.SMP.Legacy
{
	#region Classes
	/// <summary>Represents configuration item holding <c>Int16</c> value.</summary>
	public class ParameterInt16: ConfigurationParameter, INumericValue
	{
		/// <summary>Calculated Int16 value of the parameter. Setting the value to a new one also stores it on the serialization data byte array.</summary>
		public short Value
		{
			// Throws when Data is null or shorter than two bytes; check Validity first.
			get { return BitConverter.ToInt16(Data, 0); }
			set { Data = BitConverter.GetBytes(value); }
		}

		/// <summary>Calculated text value of the parameter. Setting the value to a new one converts the provided text to numeric value and assigns it.</summary>
		public override string Text
		{
			get { return Value.ToString(); }
			// Uses the current culture and throws on text outside the Int16 range.
			set { Value = short.Parse(value); }
		}

		/// <summary>Gets the validity state of the data.</summary>
		public override ConfigurationParameterDataValidity Validity
		{
			get
			{
				if (Data == null)
					return ConfigurationParameterDataValidity.NoData;
				// Any length other than exactly two bytes is reported as a wrong length.
				if (Data.Length != 2)
					return ConfigurationParameterDataValidity.WrongLength;
				return ConfigurationParameterDataValidity.Ok;
			}
		}

		/// <summary>Gets or sets the numeric value of the parameter.</summary>
		public decimal Number
		{
			get { return (decimal)Value; }
			// Convert rounds to the nearest even value and throws OverflowException outside -32768
			// to 32767.
			set { Value = Convert.ToInt16(value); }
		}

		/// <summary>Constructs a new parameter specification with the specified code and minimum and maximum access rights.</summary>
		/// <param name="code">SMP code of the parameter.</param>
		/// <param name="read">Minimum required user level for reading the parameter.</param>
		/// <param name="write">Minimum required user level for writing the parameter.</param>
		/// <param name="group">Group of the parameter.</param>
		public ParameterInt16(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
			: base(SmpDataType.DT_INT16, code, read, write, group) { }

		/// <summary>See <c>CloneConfigurationParameter</c>.</summary>
		/// <returns>Result of the cloning of this object.</returns>
		override protected ConfigurationParameter CloneConfigurationParameter()
		{
			// The copy is built from the code, access levels and group only; Data is not carried
			// over.
			return new ParameterInt16(Code, Read, Write, Group);
		}
	}
	#endregion
}
