/*
 * Resolver excitation frequencies. The code pins no numbers: they follow the order of the legacy
 * catalogue RobustConfiguration.
 */
namespace Selvinex.SMP {
    public enum SmpResolverFreq : byte {
        RESOLVER_FRQ_1_KHZ,
        RESOLVER_FRQ_2_KHZ,
        RESOLVER_FRQ_4_KHZ,
        RESOLVER_FRQ_8_KHZ
    }
}
