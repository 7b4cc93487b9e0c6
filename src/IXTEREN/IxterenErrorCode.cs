/*
 * Result and error numbers by name; each name carries one of the prefixes ERR_, INF_ or WRN_.
 */
namespace Selvinex.IXTEREN
{
	public enum IxterenErrorCode
	{
		ERR_NONE = 0,

		/// <summary>
		/// Numbers are explicit and have gaps, so an unlisted code casts to an unnamed value whose
		/// ToString is just the number.
		/// </summary>
		ERR_NO_RIGHTS = 3,
		INF_UNKNOWN_CMD = 4,
		INF_FAILED = 5,
		INF_WRONG_TYPE = 18,
		INF_NO_AUTHORITY = 20,
		INF_VAL_LIM_MAX = 27,
		INF_VAL_LIM_MIN = 28,

		ERR_BT_FAILED = 40,
		ERR_MOT_TEMP_LO = 108,
		ERR_MOT_TEMP_HI = 109,
		ERR_LGC_TEMP_LO = 112,
		ERR_LGC_TEMP_HI = 113,
		ERR_LGC_VOLT_LO = 114,
		ERR_LGC_VOLT_HI = 115,
		ERR_MOT_VOLT_LO = 116,
		ERR_MOT_VOLT_HI = 117,
		ERR_REBOOT = 124,
		ERR_POWER_STAGE = 126,
		ERR_ZV_NOT_FOUND = 137,
		ERR_ENC_PHASE = 138,
		ERR_ENC_SIN_LO = 139,
		ERR_ENC_SIN_HI = 140,
		ERR_ENC_COS_LO = 141,
		ERR_ENC_COS_HI = 142,
		ERR_ENC_SHORTCUT = 143,
		/// <summary>
		/// WRN_ values 144 to 161 sit between ERR_ values, so the prefix, not the number range,
		/// tells the kinds apart.
		/// </summary>
		WRN_LGC_TEMP_LO = 144,
		WRN_LGC_TEMP_HI = 145,
		WRN_MOT_TEMP_LO = 146,
		WRN_MOT_TEMP_HI = 147,
		WRN_NOT_FEASIBLE = 148,
		WRN_POS_LIMIT = 149,
		WRN_LGC_VOLT_LO = 150,
		WRN_LGC_VOLT_HI = 151,
		WRN_MOT_VOLT_LO = 152,
		WRN_MOT_VOLT_HI = 153,
		WRN_FLASH_FAILED = 155,
		WRN_ERASE_FAILED = 156,
		WRN_FACT_FAILED = 157,
		WRN_AUTH_FAILED = 158,
		WRN_SD_NOT_PREP = 159,
		WRN_ENC_HALL = 160,
		WRN_NO_PART = 161,
		ERR_ENC_PULSES = 180,
		ERR_ENC_NO_INDEX = 181,
		ERR_ENC_MN_INDEX = 182,
		ERR_ENC_HALL_ILL = 183,
		ERR_ENC_NO_HALL = 184,
		ERR_ENC_ABS_FAIL = 185,
		ERR_CHP_TIMEOUT = 186,
		ERR_CHP_FAILED = 187,

		ERR_INVAL_PHRASE = 212,
		ERR_SOFT_LOW = 213,
		ERR_SOFT_HIGH = 214,
		ERR_FAST_STOP = 217,
		ERR_CURRENT = 222,
		ERR_I2T = 223,
		ERR_INTERNAL = 225,
		ERR_TOO_FAST = 228,
		ERR_FLASH_FAILED = 231,
		ERR_COMM_LOST = 239,
		ERR_REF_ABORT_TO = 240,
		ERR_MOV_ABORT_TO = 241,
		ERR_NO_REF = 242,
		ERR_MOVE_BLOCKED = 244,
		ERR_UNKNOWN_HW = 245,
		ERR_BLOCK_FAILED = 246,
		ERR_NO_COMM = 247,
		ERR_WRONG_HW = 248,
		ERR_WRONG_MODULE = 249,
		ERR_SD_FAILED = 250,
		ERR_FLASH_LOST = 251,
		ERR_SW_COMM = 252
	}
}
