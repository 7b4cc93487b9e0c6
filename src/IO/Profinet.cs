namespace Selvinex.IO {
	/// <summary>
	/// Base for Profinet ports. The interface type is fixed, and the vendor and channel come from
	/// the subclass.
	/// </summary>
	public abstract class ProfinetPort : CyclicPort {
		public const CommunicationPortInterfaceType INTERFACE_TYPE =
			CommunicationPortInterfaceType.Profinet;
		protected ProfinetPort(
				CommunicationPortInterfaceVendor vendor,
				string channel)
				: base(INTERFACE_TYPE, vendor, channel) { }
		/// <summary>
		/// Only the Hilscher format is recognized. The method returns false and leaves result null
		/// when that parse fails.
		/// </summary>
		public static bool TryParse(string s, out ProfinetPort result) {
			result = null;
			HilscherProfinet port;
			if(HilscherProfinet.TryParse(s, out port)) {
				result = port;
			}
			return result != null;
		}
	}

	public class ProfinetPortDiagnostics : CyclicPortDiagnostics {
		internal ProfinetPortDiagnostics(byte[] data) : base(data) { }
	}
}
