/*
 * Hardware test codes, sent as two bytes in front of a test's parameters. TEST_END = 0xFFFF is
 * pinned by the code; the legacy catalogue RobustConfiguration lists no tests, so the others are
 * numbered by position.
 */
namespace Selvinex.SMP {
    public enum SmpTestCode : ushort {
        CALIB_CURRENT,
        COMMUTATION_TABLE,
        FERRULE_RESISTOR,
        INDUCTANCE,
        TEST_ERASE_EEPROM,
        TEST_TEMPERATURE,
        TEST_RAWCURRENT,
        TEST_RAWCURRENT_PTA62,
        TEST_END = 0xFFFF
    }
}
