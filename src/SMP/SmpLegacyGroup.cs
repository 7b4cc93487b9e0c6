/*
 * Groups numbered by position, with Undefined at 0, so an unassigned value reads as Undefined.
 */
namespace Selvinex.SMP {
    public enum SmpLegacyGroup : int {
        Undefined,
        Device,
        Referencing,
        Positioning,
        Motor,
        Controller,
        Gear,
        Brake
    }
}
