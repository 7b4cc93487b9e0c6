using System;
using System.Text;
using System.Text.RegularExpressions;

using Selvinex.IO;
using Selvinex.Common;


namespace Selvinex.SMP.Legacy {
	/// <summary>
	/// Unsigned 16-bit parameter kept as two bytes in BitConverter order.
	/// </summary>
	public class ParameterUInt16 : ConfigurationParameter, INumericValue {
		#region Properties
		public ushort Value {
			get { return BitConverter.ToUInt16(Data, 0); }
			set { Data = BitConverter.GetBytes(value); }
		}
		#endregion

		#region Properties (ConfigurationParameter)
		/// <summary>
		/// The setter throws on text that is not a number in the ushort range.
		/// </summary>
		public override string Text { get { return Value.ToString(); } set { Value = ushort.Parse(value); } }
		public override ConfigurationParameterDataValidity Validity {
			get {
				if (Data == null) return ConfigurationParameterDataValidity.NoData;
				if (Data.Length != 2) return ConfigurationParameterDataValidity.WrongLength;
				return ConfigurationParameterDataValidity.Ok;
			}
		}
		#endregion

		#region Properties (INumericValue)
		/// <summary>
		/// Convert.ToUInt16 rounds fractional values and throws outside 0 to 65535.
		/// </summary>
		public decimal Number { get { return Value; } set { Value = Convert.ToUInt16(value); } }
		#endregion

		#region Constructors
		public ParameterUInt16(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
			: base(SmpDataType.DT_UINT16, code, read, write, group) { }
		#endregion

		protected override ConfigurationParameter CloneConfigurationParameter() {
			return new ParameterUInt16(Code, Read, Write, Group);
		}
	}


	/// <summary>
	/// Shows the value as a version while Storage keeps the plain number, so files hold the raw
	/// integer.
	/// </summary>
	public class ParameterUInt16Version : ParameterUInt16 {
		#region Properties (ConfigurationParameter)
		/// <summary>
		/// Major and minor are packed as major * 100 + minor; "3.12" becomes 312, and a minor of
		/// 100 or more overflows into the major part.
		/// </summary>
		public override string Text { get { return Smp.FormatVersion(Value); } set { Version v = Version.Parse(value); Value = Convert.ToUInt16(v.Major * 100 + v.Minor); } }
		public override string Storage {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
			}
		}
		#endregion

		#region Constructors
		public ParameterUInt16Version(SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group)
			: base(code, read, write, group) { }
		#endregion

		protected override ConfigurationParameter CloneConfigurationParameter() {
			return new ParameterUInt16Version(Code, Read, Write, Group);
		}
	}
}
