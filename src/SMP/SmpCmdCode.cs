/*
 * Gives every one-byte command code from 0x00 to 0xFF exactly one named member. Because of that,
 * casting any received byte to this int-backed enum lands on a defined name, and Enum.IsDefined is
 * true for all 256 values. Named commands sit at 0x63 and across 0x80 to 0xFF. Every other slot
 * holds an UNKNOWN_COMMAND_xx placeholder whose hex suffix equals its own value. Below 0x80 every
 * value comes only from position. From 0x80 on, the named members carry explicit values, and the
 * placeholders between them count on from the explicit member just before them.
 */
namespace Selvinex.SMP {
    public enum SmpCmdCode : int {
        /// <summary>
        /// Implicit numbering starts at 0 here. The placeholders 00 to 62 take the values 0x00 to
        /// 0x62 only as long as none is added, removed or reordered.
        /// </summary>
        UNKNOWN_COMMAND_00,
        UNKNOWN_COMMAND_01,
        UNKNOWN_COMMAND_02,
        UNKNOWN_COMMAND_03,
        UNKNOWN_COMMAND_04,
        UNKNOWN_COMMAND_05,
        UNKNOWN_COMMAND_06,
        UNKNOWN_COMMAND_07,
        UNKNOWN_COMMAND_08,
        UNKNOWN_COMMAND_09,
        UNKNOWN_COMMAND_0A,
        UNKNOWN_COMMAND_0B,
        UNKNOWN_COMMAND_0C,
        UNKNOWN_COMMAND_0D,
        UNKNOWN_COMMAND_0E,
        UNKNOWN_COMMAND_0F,
        UNKNOWN_COMMAND_10,
        UNKNOWN_COMMAND_11,
        UNKNOWN_COMMAND_12,
        UNKNOWN_COMMAND_13,
        UNKNOWN_COMMAND_14,
        UNKNOWN_COMMAND_15,
        UNKNOWN_COMMAND_16,
        UNKNOWN_COMMAND_17,
        UNKNOWN_COMMAND_18,
        UNKNOWN_COMMAND_19,
        UNKNOWN_COMMAND_1A,
        UNKNOWN_COMMAND_1B,
        UNKNOWN_COMMAND_1C,
        UNKNOWN_COMMAND_1D,
        UNKNOWN_COMMAND_1E,
        UNKNOWN_COMMAND_1F,
        UNKNOWN_COMMAND_20,
        UNKNOWN_COMMAND_21,
        UNKNOWN_COMMAND_22,
        UNKNOWN_COMMAND_23,
        UNKNOWN_COMMAND_24,
        UNKNOWN_COMMAND_25,
        UNKNOWN_COMMAND_26,
        UNKNOWN_COMMAND_27,
        UNKNOWN_COMMAND_28,
        UNKNOWN_COMMAND_29,
        UNKNOWN_COMMAND_2A,
        UNKNOWN_COMMAND_2B,
        UNKNOWN_COMMAND_2C,
        UNKNOWN_COMMAND_2D,
        UNKNOWN_COMMAND_2E,
        UNKNOWN_COMMAND_2F,
        UNKNOWN_COMMAND_30,
        UNKNOWN_COMMAND_31,
        UNKNOWN_COMMAND_32,
        UNKNOWN_COMMAND_33,
        UNKNOWN_COMMAND_34,
        UNKNOWN_COMMAND_35,
        UNKNOWN_COMMAND_36,
        UNKNOWN_COMMAND_37,
        UNKNOWN_COMMAND_38,
        UNKNOWN_COMMAND_39,
        UNKNOWN_COMMAND_3A,
        UNKNOWN_COMMAND_3B,
        UNKNOWN_COMMAND_3C,
        UNKNOWN_COMMAND_3D,
        UNKNOWN_COMMAND_3E,
        UNKNOWN_COMMAND_3F,
        UNKNOWN_COMMAND_40,
        UNKNOWN_COMMAND_41,
        UNKNOWN_COMMAND_42,
        UNKNOWN_COMMAND_43,
        UNKNOWN_COMMAND_44,
        UNKNOWN_COMMAND_45,
        UNKNOWN_COMMAND_46,
        UNKNOWN_COMMAND_47,
        UNKNOWN_COMMAND_48,
        UNKNOWN_COMMAND_49,
        UNKNOWN_COMMAND_4A,
        UNKNOWN_COMMAND_4B,
        UNKNOWN_COMMAND_4C,
        UNKNOWN_COMMAND_4D,
        UNKNOWN_COMMAND_4E,
        UNKNOWN_COMMAND_4F,
        UNKNOWN_COMMAND_50,
        UNKNOWN_COMMAND_51,
        UNKNOWN_COMMAND_52,
        UNKNOWN_COMMAND_53,
        UNKNOWN_COMMAND_54,
        UNKNOWN_COMMAND_55,
        UNKNOWN_COMMAND_56,
        UNKNOWN_COMMAND_57,
        UNKNOWN_COMMAND_58,
        UNKNOWN_COMMAND_59,
        UNKNOWN_COMMAND_5A,
        UNKNOWN_COMMAND_5B,
        UNKNOWN_COMMAND_5C,
        UNKNOWN_COMMAND_5D,
        UNKNOWN_COMMAND_5E,
        UNKNOWN_COMMAND_5F,
        UNKNOWN_COMMAND_60,
        UNKNOWN_COMMAND_61,
        UNKNOWN_COMMAND_62,

        /// <summary>
        /// CMD_ASCII has no explicit value and gets 0x63 only from its place after
        /// UNKNOWN_COMMAND_62. Inserting or deleting any placeholder above it changes the code it
        /// stands for.
        /// </summary>
        CMD_ASCII,

        UNKNOWN_COMMAND_64,
        UNKNOWN_COMMAND_65,
        UNKNOWN_COMMAND_66,
        UNKNOWN_COMMAND_67,
        UNKNOWN_COMMAND_68,
        UNKNOWN_COMMAND_69,
        UNKNOWN_COMMAND_6A,
        UNKNOWN_COMMAND_6B,
        UNKNOWN_COMMAND_6C,
        UNKNOWN_COMMAND_6D,
        UNKNOWN_COMMAND_6E,
        UNKNOWN_COMMAND_6F,
        UNKNOWN_COMMAND_70,
        UNKNOWN_COMMAND_71,
        UNKNOWN_COMMAND_72,
        UNKNOWN_COMMAND_73,
        UNKNOWN_COMMAND_74,
        UNKNOWN_COMMAND_75,
        UNKNOWN_COMMAND_76,
        UNKNOWN_COMMAND_77,
        UNKNOWN_COMMAND_78,
        UNKNOWN_COMMAND_79,
        UNKNOWN_COMMAND_7A,
        UNKNOWN_COMMAND_7B,
        UNKNOWN_COMMAND_7C,
        UNKNOWN_COMMAND_7D,
        UNKNOWN_COMMAND_7E,
        UNKNOWN_COMMAND_7F,
        
        /// <summary>
        /// From here on, explicit values pin the named commands. The implicit run above must end at
        /// exactly 0x7F, because if it went further, two names would share a value, which C#
        /// accepts without complaint.
        /// </summary>
        GET_CONFIG = 0x80,
        SET_CONFIG = 0x81,
        GET_CONFIG_EXT = 0x82,
        SET_CONFIG_EXT = 0x83,
        FRAG_START = 0x84,
        FRAG_MIDDLE = 0x85,
        FRAG_END = 0x86,
        FRAG_ACK = 0x87,
        CMD_ERROR = 0x88,
        CMD_WARNING = 0x89,
        CMD_INFO = 0x8A,
        CMD_ACK = 0x8B,
        CMD_DEFAULT = 0x8C,

        /// <summary>
        /// These two take 0x8D and 0x8E by counting on from CMD_DEFAULT = 0x8C, which fills the gap
        /// before CMD_CALIB_CUR = 0x8F.
        /// </summary>
        UNKNOWN_COMMAND_8D,
        UNKNOWN_COMMAND_8E,

        CMD_CALIB_CUR = 0x8F,
        CMD_FAST_STOP = 0x90,
        CMD_STOP = 0x91,
        CMD_REFERENCE = 0x92,
        CMD_MOVE_BLOCKED = 0x93,
        CMD_POS_REACHED = 0x94,
        GET_STATE = 0x95,
        GET_DETAILED_ERROR_INFO = 0x96,
        CMD_REFERENCE_HAND = 0x97,
        GET_STATE_AXIS = 0x98,
        GET_OTP_AREA = 0x99,
        GET_CYCLE_TIME = 0x9A,

        /// <summary>
        /// Counting on from GET_CYCLE_TIME = 0x9A, these five become 0x9B to 0x9F and end just
        /// below SET_TARGET_VEL = 0xA0.
        /// </summary>
        UNKNOWN_COMMAND_9B,
        UNKNOWN_COMMAND_9C,
        UNKNOWN_COMMAND_9D,
        UNKNOWN_COMMAND_9E,
        UNKNOWN_COMMAND_9F,

        SET_TARGET_VEL = 0xA0,
        SET_TARGET_ACC = 0xA1,
        SET_TARGET_JERK = 0xA2,
        SET_TARGET_CUR = 0xA3,
        SET_TARGET_TIME = 0xA4,
        SET_TARGET_FORCE = 0xA5,
        SET_TARGET_POS = 0xA6,
        SET_TARGET_POS_REL = 0xA7,

        /// <summary>
        /// These become 0xA8 to 0xAF, counted on from SET_TARGET_POS_REL = 0xA7, and end just below
        /// MOVE_POS = 0xB0.
        /// </summary>
        UNKNOWN_COMMAND_A8,
        UNKNOWN_COMMAND_A9,
        UNKNOWN_COMMAND_AA,
        UNKNOWN_COMMAND_AB,
        UNKNOWN_COMMAND_AC,
        UNKNOWN_COMMAND_AD,
        UNKNOWN_COMMAND_AE,
        UNKNOWN_COMMAND_AF,

        MOVE_POS = 0xB0,
        MOVE_POS_TIME = 0xB1,
        MOVE_SRU_POS = 0xB2,
        MOVE_CUR = 0xB3,
        MOVE_FORCE = 0xB4,
        MOVE_VEL = 0xB5,
        MOVE_PWM = 0xB6,
        MOVE_GRIP = 0xB7,
        MOVE_POS_REL = 0xB8,
        MOVE_POS_TIME_REL = 0xB9,
        MOVE_POS_LOOP = 0xBA,
        MOVE_POS_TIME_LOOP = 0xBB,
        MOVE_POS_REL_LOOP = 0xBC,
        MOVE_POS_TIME_REL_LOOP = 0xBD,

        /// <summary>
        /// This is the single gap 0xBE, between MOVE_POS_TIME_REL_LOOP = 0xBD and MOVE_CUR_PWM =
        /// 0xBF.
        /// </summary>
        UNKNOWN_COMMAND_BE,

        MOVE_CUR_PWM = 0xBF,
        SET_PHRASE = 0xC0,
        EXE_PHRASE = 0xC1,
        GET_PHRASES = 0xC2,
        PRG_GOTO = 0xC3,
        PRG_WAIT = 0xC4,
        PRG_END = 0xC5,
        CONFIG_VES = 0xC6,
        OPCODE = 0xC7,
        PRG_GET_PROGRAM_NO = 0xC8,
        PRG_SET_PARAMETER = 0xC9,
        PRG_GET_PARAMETER = 0xCA,
        PRG_END_PROGRAM = 0xCB,

        /// <summary>
        /// These are 0xCC to 0xCE, counted on from PRG_END_PROGRAM = 0xCB and ending before PRG_EXE
        /// = 0xCF.
        /// </summary>
        UNKNOWN_COMMAND_CC,
        UNKNOWN_COMMAND_CD,
        UNKNOWN_COMMAND_CE,

        PRG_EXE = 0xCF,
        /// <summary>
        /// The sixteen EXE_PHRASEn members follow value = 0xD0 + n. For example, EXE_PHRASE10 is
        /// 0xD0 + 10 = 0xDA and EXE_PHRASE15 is 0xDF, so adding a number 0 to 15 to EXE_PHRASE0
        /// gives the matching member.
        /// </summary>
        EXE_PHRASE0 = 0xD0,
        EXE_PHRASE1 = 0xD1,
        EXE_PHRASE2 = 0xD2,
        EXE_PHRASE3 = 0xD3,
        EXE_PHRASE4 = 0xD4,
        EXE_PHRASE5 = 0xD5,
        EXE_PHRASE6 = 0xD6,
        EXE_PHRASE7 = 0xD7,
        EXE_PHRASE8 = 0xD8,
        EXE_PHRASE9 = 0xD9,
        EXE_PHRASE10 = 0xDA,
        EXE_PHRASE11 = 0xDB,
        EXE_PHRASE12 = 0xDC,
        EXE_PHRASE13 = 0xDD,
        EXE_PHRASE14 = 0xDE,
        EXE_PHRASE15 = 0xDF,
        CMD_REBOOT = 0xE0,
        CMD_DIO = 0xE1,
        CMD_FLASH_MODE = 0xE2,
        CHANGE_USER = 0xE3,
        CHECK_MC_PC_COMMUNICATION = 0xE4,
        CHECK_PC_MC_COMMUNICATION = 0xE5,
        CMD_DISCONNECT = 0xE6,
        CMD_TOGGLE_IMPULSE_MESSAGE = 0xE7,
        CMD_FLASH_MODE_SWITCH = 0xE8,
        CMD_GET_DIO = 0xE9,
        CMD_SET_DIO = 0xEA,
        CMD_DIO_AXIS = 0xEB,
        CMD_SLAVE_MODE = 0xEC,
        CMD_MASTER_MODE = 0xED,
        CMD_MAG_PROTOCOL_ACTIVE = 0xEE,
        GET_SENSOR_TEMPERATURE = 0xEF,
        GET_TEMPERATURE = 0xF0,
        CMD_HWTEST = 0xF1,
        CMD_MSM_PARAM_READ = 0xF2,
        CMD_MSM_PARAM_WRITE = 0xF3,
        CMD_MSM_CONTROL = 0xF4,
        CMD_MAG_SET_VALVE = 0xF5,
        CMD_LASE = 0xF6,
        CMD_LASE_IMPULSE = 0xF7,
        CAMAT_CHANGE_PROGRAM = 0xF8,
        CAMAT_SETTINGS_CHANGED = 0xF9,
        CAMAT_RES_MEASUREMENT_BLOCK = 0xFA,
        CMD_ROBOT = 0xFB,
        CMD_ROBOT_PARAM = 0xFC,
        CMD_ROBOT_RESERVED = 0xFD,
        CAMAT_TRIGGER = 0xFE,
        /// <summary>
        /// ERASE_CYCLE_COUNT is 0xFF, the largest value a byte holds, so no member lies outside one
        /// byte's range.
        /// </summary>
        ERASE_CYCLE_COUNT = 0xFF
    }
}
