/*
 * Declares native entry points of dplib.dll and a check for their return codes. Every call passes
 * one DplibExchangeBuffer by reference, which the native side can read and write. Each call
 * returns a DplibReturnCode that can be handed to Assert.
 */
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.Wrapping
{
    public static class Dplib
    {
        /// <summary>
        /// Shared by every DllImport below, so all entry points are looked up in this one library
        /// file.
        /// </summary>
        public const string DLL_NAME = "dplib.dll";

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

        /// <summary>
        /// Any code other than the enum's default value is thrown as ErrorInfo with the localized
        /// text for that code. The default value returns quietly.
        /// </summary>
        public static void Assert(DplibReturnCode code)
        {
            if (code != default(DplibReturnCode))
            {
                throw new ErrorInfo(Localizer.GetString(code));
            }
        }
    }
}
