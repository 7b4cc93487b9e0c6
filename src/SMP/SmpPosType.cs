/*
 * Position systems. The code pins no numbers: the first five follow the order of the legacy
 * catalogue RobustConfiguration, the two it does not list come after.
 */
namespace Selvinex.SMP {
    public enum SmpPosType : byte {
        POS_ENCODER,
        POS_ENCODER_INDEX,
        POS_ENCODER_DIFF,
        POS_ENCODER_DIFF_INDEX,
        POS_RESOLVER,
        POS_ABSOLUTE,
        POS_SSI
    }
}
