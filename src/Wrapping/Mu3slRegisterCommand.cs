/*
 * Register command numbers, NO_FUNCTION = 0 through ROT_POS_E2P = 20, assigned by implicit
 * increment.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Member order fixes every value, so a member may only be added at the end.
    /// </summary>
    public enum Mu3slRegisterCommand : int
    {
        NO_FUNCTION,        // No function
        WRITE_ALL,          // *Write all
        WRITE_OFF,          // Write offset 
        ABS_RESET,          // ABS encoder reset
        NON_VER,            // Error check
        MT_RESET,           // Master reset
        MT_VER,             // Error verification
        SOFT_RESET,         // Software reset
        SOFT_PRES,          // +All LED light up
        SOFT_E2P_PRES,      // EEPROM contents
        I2C_COM,            // Execute I2C-command
        EVENT_COUNT,        // Count error clear
        SWITCH,             // Counter clear
        CRC_VER,            // Register verification clear
        CRC_CALC,           // Register verification calculation
        SET_MTC,            // Set MT confidentiality code
        RES_MTC,            // Reset MT confidentiality code (restore)
        /// <summary>
        /// RESERVED0 holds slot 17 so that MODEA_SPI stays 18, ROT_POS 19 and ROT_POS_E2P 20;
        /// removing it shifts those three down by one.
        /// </summary>
        RESERVED0,          // reserved
        MODEA_SPI,          // Only for MB3U. M0 switch in SPI operation
        ROT_POS,            // *Update of position data
        ROT_POS_E2P,        // Update of position data resolution
    }
}
