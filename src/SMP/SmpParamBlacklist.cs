/*
 * Single-bit flags meant to be combined with OR. UsbHost | Profibus is 0x05, and None is 0.
 */
namespace Selvinex.SMP {
    [System.Flags]
    public enum SmpParamBlacklist : int {
        None = 0x00,
        UsbHost = 0x01,
        Anybus = 0x02,
        Profibus = 0x04,
        Web = 0x08
    }
}
