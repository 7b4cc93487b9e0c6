/*
 * Actuator states read from cyclic data; zero means Error, three Operational.
 */
namespace Selvinex.IOL
{
    public enum IolCyclicState
    {
        Error = 0x00,
        OutOfSpecification = 0x01,
        MaintenanceRequired = 0x02,
        Operational = 0x03
    }
}
