/*
 * Codes for the command an actuator receives in its cyclic output data; FastStop is zero, so a
 * default or cleared value selects it.
 */
using System.Linq;

namespace Selvinex.IOL
{
    /// <summary>
    /// Setting of actuator in cyclic data of PDout
    /// doesn't overwrite cyclic commands from master!
    /// </summary>
    public enum IolCyclicCommand
    {
        FastStop = 0x00,
        Acknowlege = 0x01,
        Reference = 0x02,
        Release = 0x03,
        Grip = 0x04,
        AbsolutePosition = 0x05,
        RelativePosition = 0x06,
        Stroke = 0x07,
        Stop = 0x08
    }
}
