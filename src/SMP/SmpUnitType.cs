/*
 * Unit systems; the value is the index into UnitSystem's ratios, so the order is pinned by that
 * table (and matches the legacy catalogue RobustConfiguration). Types above UNIT_INTERN are
 * integer systems.
 */
namespace Selvinex.SMP {
    public enum SmpUnitType : byte {
        UNIT_MM,
        UNIT_M,
        UNIT_INCH,
        UNIT_RAD,
        UNIT_GRAD,
        UNIT_INTERN,
        UNIT_MICRO_M_INTEGER,
        UNIT_MICRO_GRAD_INTEGER,
        UNIT_MICRO_INCH_INTEGER,
        UNIT_MILLI_GRAD_INTEGER
    }
}
