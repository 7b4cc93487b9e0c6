/*
 * Numbers the encoder chip's parameters, from analog track tuning through interface, incremental
 * output and offset setup to identity, checksum and error-counter registers. Values run without
 * gaps from 0 to 115, and each one is written out. Members can therefore be moved without
 * renumbering, but changing a number changes which parameter the native side receives.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// The underlying int is the value passed across; an int above 115 still casts here without
    /// error but names no parameter.
    /// </summary>
    public enum Mu3slChipParameter : int
    {
        /// <summary>
        /// GF_M through PHR_M (0 to 6) repeat as GF_N through PHR_N (9 to 15), so each N member
        /// equals its M partner plus 9; for example, VOSS_M is 3 and VOSS_N is 12. CIBM and ENAC
        /// sit between the two runs.
        /// </summary>
        GF_M = 0,   // Signal P of master track Ma
        GC_M = 1,   // Signal N of master track Ma
        GX_M = 2,   // Front-panel gain of master track Ma
        VOSS_M = 3,   // Offset of master track Ma
        VOSC_M = 4,   // Offset of master track Ma
        PH_M = 5,   // Phase of master track Ma
        PHR_M = 6,   // Phase of master track Ma
        CIBM = 7,   // Enable master track simulation
        ENAC = 8,   // Simulated master clock enable
        GF_N = 9,    // Signal P of master track Mb
        GC_N = 10,   // Signal N of master track Mb
        GX_N = 11,   // Front-panel gain of master track Mb
        VOSS_N = 12,   // Offset of master track Mb
        VOSC_N = 13,  // Offset of master track Mb
        PH_N = 14,   // Phase of master track Mb
        PHR_N = 15,   // Phase of master track Mb
        MODEA = 16,   // Interface mode
        NTOA = 17,   // Number of bits for timeout
        MODEB = 18,   // Operation mode
        CFGEW = 19,   // Delay adjustment
        EMTD = 20,   // Timeout encoding mode
        ACRM_RES = 21,   // Resolution adjustment
        NCHK_NON = 22,   // Absolute encoder error monitoring
        NCHK_CRC = 23,   // Position value error monitoring
        ACC_STAT = 24,   // Speed detection threshold
        FILT = 25,   // Analog filter performance
        LIN = 26,   // Linearity adjustment
        ESSI_MT = 27,   // Control frame transmission
        ROT_MT = 28,   // Position value read
        MPC = 29,   // Position value processing
        SPO_MT = 30,   // Position value offset
        MODE_MT = 31,   // Cyclic calculation
        SBL_MT = 32,    // Timeout
        CHK_MT = 33,    // CRC calculation
        GET_MT = 34,    // Position value updates
        OUT_MSB = 35,    // Value of error bit 
        OUT_ZERO = 36,    // Output type
        OUT_LSB = 37,    // Value of warning bit 
        MODE_ST = 38,    // Additional cyclic calculation
        RSSI = 39,    // RSSI processing
        GSSI = 40,    // Synchronization baud-rate
        RESABZ = 41,    // Resolution of incremental output
        FRQAB = 42,    // Frequency of incremental output
        ENIF_AUTO = 43,   // Automatic zero setting
        SS_AB = 44,    // Signal synchronous output
        ROT_ALL = 45,    // Cyclic updates
        INV_Z = 46,    // Inverting analog Z signals 
        INV_B = 47,    // Inverting analog B signals 
        INV_A = 48,    // Inverting analog A signals 
        PP60UVW = 49,   // 60° polar p. of increm. output
        CHYS_AB = 50,   // Hysteresis of increm. output
        LENZ = 51,   // Length pulse of increm. output
        PPUVW = 52,   // 120° polar pair of increm. output
        RPL = 53,   // Rotation p. of the increm. output
        TEST = 54,   // Test mode
        /// <summary>
        /// ROT_MT (28), ROT_ALL (45) and ROT_POS (55) are distinct parameters. Mu3slRegisterCommand
        /// has its own ROT_POS, numbered 19, which is a command and not this parameter.
        /// </summary>
        ROT_POS = 55,   // Position value output
        OFF_ABZ = 56,   // Offset of increm. output
        OFF_POS = 57,   // Offset of magnetic encoder
        OFF_COM = 58,   // Commutation position
        PA0_CONF = 59,   // Output amplitude adjustment
        /// <summary>
        /// AFGAIN and ACGAIN come as M and N pairs, 60 and 61 for M and 62 and 63 for N, unlike the
        /// +9 spacing of the analog run above.
        /// </summary>
        AFGAIN_M = 60,   // Amplitude coefficient of master track Ma
        ACGAIN_M = 61,   // Amplitude coefficient of master track Ma
        AFGAIN_N = 62,   // Amplitude coefficient of master track Mb
        ACGAIN_N = 63,   // Amplitude coefficient of master track Mb
        EDSBANK = 64,   // EDS megasection
        PROFILE_ID = 65,   // Profile ID of chip
        SERIAL = 66,   // Serial code of chip
        OFF_UVW = 67,   // Offset of increm. output
        PRES_POS = 68,   // Position value output
        SPO_BASE = 69,   // Position value offset
        /// <summary>
        /// SPO_0 to SPO_15 are consecutive, so SPO_n is 70 + n; for example, SPO_10 is 80. The base
        /// plus sixteen entries match in count the SpoBase and sixteen SpoN values of
        /// Mu3slOffsetTable.
        /// </summary>
        SPO_0 = 70,   // Magnetic pole offset setting register
        SPO_1 = 71,   // Magnetic pole offset setting register
        SPO_2 = 72,   // Magnetic pole offset setting register
        SPO_3 = 73,   // Magnetic pole offset setting register
        SPO_4 = 74,   // Magnetic pole offset setting register
        SPO_5 = 75,   // Magnetic pole offset setting register
        SPO_6 = 76,   // Magnetic pole offset setting register
        SPO_7 = 77,   // Magnetic pole offset setting register
        SPO_8 = 78,   // Magnetic pole offset setting register
        SPO_9 = 79,   // Magnetic pole offset setting register
        SPO_10 = 80,   // Magnetic pole offset setting register
        SPO_11 = 81,   // Magnetic pole offset setting register
        SPO_12 = 82,   // Magnetic pole offset setting register
        SPO_13 = 83,   // Magnetic pole offset setting register
        SPO_14 = 84,   // Magnetic pole offset setting register
        SPO_15 = 85,   // Magnetic pole offset setting register
        RPL_RESET = 86,   // Reset resolution of increm. output
        I2C_DEV_START = 87,   // ID of EEPROM 
        I2C_RAM_START = 88,   // Inactive
        I2C_RAM_END = 89,   // Inactive
        I2C_DEVID = 90,   // ID of I2C
        I2C_RETRY = 91,   // Possible number of arguments in the event of an error
        HARD_REV = 92,   // Hardware version
        /// <summary>
        /// DEV_ID0 to DEV_ID5 run from 93 to 98, and MFG_ID0 and MFG_ID1 follow at 99 and 100. A
        /// six-part ID can therefore be addressed as DEV_ID0 + i for i from 0 to 5.
        /// </summary>
        DEV_ID0 = 93,   // ID of connected device
        DEV_ID1 = 94,   // ID of connected device
        DEV_ID2 = 95,   // ID of connected device
        DEV_ID3 = 96,   // ID of connected device
        DEV_ID4 = 97,   // ID of connected device
        DEV_ID5 = 98,   // ID of connected device
        MFG_ID0 = 99,   // Product identification code
        MFG_ID1 = 100,  // Product identification code
        /// <summary>
        /// CRC16 and CRC8 (101, 102) are parameters separate from CHK_MT (33) and from the CRC_VER
        /// and CRC_CALC commands in Mu3slRegisterCommand.
        /// </summary>
        CRC16 = 101,  // Register verification is performed during operation
        CRC8 = 102,  // EEPROM verification
        /// <summary>
        /// AM_MIN, AM_MAX, AN_MIN and AN_MAX take 103 to 106, in min-then-max order for each pair.
        /// </summary>
        AM_MIN = 103,  // minimum phase signal in master
        AM_MAX = 104,  // maximum phase signal amplitude of the master
        AN_MIN = 105,  // Minimum amplitude of offset signal of the master
        AN_MAX = 106,  // Maximum amplitude of offset signal of the master
        STUP = 107, // Automatic startup mode
        CMD_EXE = 108, // Register command
        FRQ_CNV = 109, // Conversion frequency 
        FRQ_ABZ = 110,   // Clock frequency of incremental signal
        NON_CTR = 111,   // Absolute encoder error occurrence frequency
        MT_CTR = 112,   // Communication error occurrence frequency
        MT_ERR = 113,   // Condition indicating details of communication error 
        EPR_ERR = 114,   // EEPROM error status
        /// <summary>
        /// CRC_ERR is the highest value, 115; a member added after it without an explicit number
        /// gets 116.
        /// </summary>
        CRC_ERR = 115,   // Register verification error information
    }
}
