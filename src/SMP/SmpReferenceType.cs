/*
 * Referencing methods. The code pins no numbers: they follow the order of the legacy catalogue
 * RobustConfiguration; the configuration record keeps one byte for it.
 */
namespace Selvinex.SMP {
    public enum SmpReferenceType : byte {
        REF_NONE,
        REF_VEL_LEFT,
        REF_VEL_RIGHT,
        REF_VEL_LEFT_DIST,
        REF_VEL_RIGHT_DIST,
        REF_CURRENT_LEFT,
        REF_CURRENT_RIGHT,
        REF_CURRENT_LEFT_DIST,
        REF_CURRENT_RIGHT_DIST,
        REF_SWITCH_INTERN_LEFT,
        REF_SWITCH_INTERN_RIGHT,
        REF_SWITCH_EXTERN_LEFT,
        REF_SWITCH_EXTERN_RIGHT
    }
}
