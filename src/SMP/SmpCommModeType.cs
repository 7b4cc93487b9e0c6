/*
 * Communication modes numbered by position, from COMM_MODE_AUTO = 0, the default, to COMM_MODE_USB
 * = 8.
 */
namespace Selvinex.SMP {
    public enum SmpCommModeType : int {
        COMM_MODE_AUTO,
        COMM_MODE_RS232,
        COMM_MODE_CAN,
        COMM_MODE_PROFI_BUS,
        COMM_MODE_RS232_NO_IMPULSE_MESSAGE,
        COMM_MODE_CANOPEN,
        COMM_MODE_NONE,
        COMM_MODE_ANYBUS,
        COMM_MODE_USB
    }
}
