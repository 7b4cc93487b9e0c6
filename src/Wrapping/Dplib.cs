/*
 * Declares the dplib.dll entry points, each passing one DplibExchangeBuffer by reference and
 * returning a DplibReturnCode, and adds Assert to turn any non-zero code into an exception. The
 * buffer is the only channel for requests and results, so a caller fills it, makes one call, reads
 * results back from the same struct and then passes the code to Assert.
 */
namespace Selvinex.Wrapping {
	using System.Runtime.InteropServices;

	public static class Dplib {
		public const string DLL_NAME = "dplib.dll";

		/// <summary>
		/// No CallingConvention is given, so these imports use the platform default (Winapi, which
		/// is StdCall on Windows), and ref lets the driver both read and write the caller's buffer.
		/// </summary>
		[DllImport(DLL_NAME, EntryPoint = "dpn_init")]
		public static extern DplibReturnCode dpn_init(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_reset")]
		public static extern DplibReturnCode dpn_reset(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_read_bus_par")]
		public static extern DplibReturnCode dpn_read_bus_par(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_read_slv_par")]
		public static extern DplibReturnCode dpn_read_slv_par(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_read_cfg")]
		public static extern DplibReturnCode dpn_read_cfg(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_slv_diag")]
		public static extern DplibReturnCode dpn_slv_diag(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_read_sys_info")]
		public static extern DplibReturnCode dpn_read_sys_info(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_out_slv")]
		public static extern DplibReturnCode dpn_out_slv(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_in_slv")]
		public static extern DplibReturnCode dpn_in_slv(ref DplibExchangeBuffer buffer);

		[DllImport(DLL_NAME, EntryPoint = "dpn_get_mode")]
		public static extern DplibReturnCode dpn_get_mode(ref DplibExchangeBuffer buffer);

		// Convert error code to exception
		public static void Assert(DplibReturnCode code) {
			// The enum is compared with literal 0, so only the zero member counts as success and
			// every other value, named or not, is thrown.
			if (code != 0) {
				throw new Common.ErrorInfo(Common.Localizer.GetString(code));
			}
		}
	}
}
