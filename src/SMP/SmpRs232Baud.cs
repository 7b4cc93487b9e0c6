/*
 * Serial baud rates, stored in two bytes of the firmware settings. The code pins no numbers: they
 * follow the order of the legacy catalogue RobustConfiguration.
 */
namespace Selvinex.SMP {
    public enum SmpRs232Baud : ushort {
        RS232_BAUD_1200,
        RS232_BAUD_2400,
        RS232_BAUD_4800,
        RS232_BAUD_9600,
        RS232_BAUD_19200,
        RS232_BAUD_38400,
        RS232_BAUD_57600,
        RS232_BAUD_115200
    }
}
