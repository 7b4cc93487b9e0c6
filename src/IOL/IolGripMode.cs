/*
 * Single-bit and small codes for MWS and MWI grippers: grip direction, grip side and target
 * workpiece. Zero selects Outwards, Outside and Undefined respectively.
 */
namespace Selvinex.IOL
{
    public enum IolGripMode
    {
        // this numeric codes work for MWS and MWI only
        // for other grippers, reference for "Mode" has to be significantly before "Grip"!

        Outwards = 0x0,
        Inwards = 0x1
    }

    public enum IolGripSite
    {
        // this numeric codes work for MWS and MWI only

        Outside = 0x0,
        Inside = 0x1
    }

    /// <summary>
    /// Undefined takes zero, so workpieces 1 to 8 map straight onto their own numbers.
    /// </summary>
    public enum IolGripWorkpiece
    {
        // this numeric codes work for MWS and MWI only

        Undefined = 0x0,
        Workpiece1 = 0x1,
        Workpiece2 = 0x2,
        Workpiece3 = 0x3,
        Workpiece4 = 0x4,
        Workpiece5 = 0x5,
        Workpiece6 = 0x6,
        Workpiece7 = 0x7,
        Workpiece8 = 0x8
    }
}
