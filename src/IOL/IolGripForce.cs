/*
 * Grip force presets: bit 2 chooses Soft over Fast, and the low two bits choose the percentage,
 * e.g. Soft50 is 4 plus 2, giving 6.
 */
namespace Selvinex.IOL
{
    public enum IolGripForce
    {
        // this numeric codes work for MWS and MWI only

        Fast100 = 0x0,
        Fast75 = 0x1,
        Fast50 = 0x2,
        Fast25 = 0x3,
        Soft100 = 0x4,
        Soft75 = 0x5,
        Soft50 = 0x6,
        Soft25 = 0x7
    }
}
