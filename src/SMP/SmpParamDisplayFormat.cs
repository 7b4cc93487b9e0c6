/*
 * Display formats numbered by position. Default is 0 and so the enum default, and OtpAssembly is
 * 10.
 */
namespace Selvinex.SMP {
    public enum SmpParamDisplayFormat : int {
        Default,
        HexFull,
        HexShort,
        Date,
        Time,
        Version,
        Decimals0,
        Decimals1,
        IP,
        MAC,
        OtpAssembly
    }
}
