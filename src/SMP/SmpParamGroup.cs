/*
 * Groups numbered by position. None comes last at 13, so the zero default is Device, not None.
 */
namespace Selvinex.SMP {
    public enum SmpParamGroup : int {
        Device,
        Motor,
        Referencing,
        Controller,
        Positioning,
        Voltage,
        Gear,
        Brake,
        Communication,
        Ethernet,
        Common,
        Information,
        OTP,
        None
    }
}
