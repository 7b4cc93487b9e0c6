using System.Net.NetworkInformation;

namespace Selvinex.SMP.Legacy
{
	/// <summary>
	/// Implements a configuration parameter, that holds a media access control address.
	/// </summary>
	public class ParameterUInt64Mac : ParameterUInt64
	{
		/// <summary>
		/// Returns or assigns the media access control address that is held by the associated instance.
		/// </summary>
		public PhysicalAddress Mac
		{
			// The address is held in the upper six bytes of the 64-bit value in reverse order, so
			// the last byte of the address sits at index 2 and the first at index 7; indices 0 and
			// 1 are always zero.
			get { return new PhysicalAddress(new byte[] { Data[7], Data[6], Data[5], Data[4], Data[3], Data[2] }); }
			set
			{
				// Clears the whole value first so the two low bytes never keep stale content.
				Value = 0x00;
				for (int i = 0; i < 6; ++i)
					Data[7 - i] = value.GetAddressBytes()[i];
			}
		}

		public override string Text
		{
			// Bytes are read from index 7 down to 2 to print the address in its natural order, for
			// example "00:1A:2B:3C:4D:5E".
			get { return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", Data[7], Data[6], Data[5], Data[4], Data[3], Data[2]); }
			// Colons are removed because PhysicalAddress.Parse does not accept them here;
			// hyphen-separated or plain hex input passes through unchanged.
			set { Mac = PhysicalAddress.Parse(value.Replace(":", "")); }
		}

		public override string Storage
		{
			// Always sixteen hex digits, so the two zero low bytes stay visible in the stored
			// text.
			get { return string.Format("0x{0:X16}", Value); }
			// The "0x" prefix is optional on input; NumberStyles.HexNumber rejects it, so it is
			// stripped before parsing.
			set { Value = ulong.Parse(value.Replace("0x", string.Empty), System.Globalization.NumberStyles.HexNumber); }
		}

		/// <summary>
		/// Initializes the instance.
		/// </summary>
		/// <param name="code">ADI code of the represented configuration parameter.</param>
		/// <param name="read">Least required access right to read this parameter.</param>
		/// <param name="write">Least required access right to write this parameter.</param>
		/// <param name="group">Reference to a group which is to assign the constructed instance.</param>
		public ParameterUInt64Mac(SmpAdiParamCode code, SmpUserType read, SmpUserType write, System.Enum group)
            : base(code, read, write, group)
		{
		}

		protected override ConfigurationParameter CloneConfigurationParameter()
		{
			// Only the descriptor is copied; the held address is not part of the clone.
			return new ParameterUInt64Mac(Code, Read, Write, Group);
		}
	}
}
