/*
 * IO-Link device status levels from Ok (0) upward to Error (4).
 */
namespace Selvinex.IOL
{
    public enum IolDeviceStatus
    {
        Ok                      = 0x00,
        MaintenancePending      = 0x01,
        OutOfSpecification      = 0x02,
        FunctionalCheck         = 0x03,
        Error                   = 0x04
    }
}
