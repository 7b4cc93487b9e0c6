/*
 * IO-Link system command codes and device access lock values. Each lock is a single bit in the
 * high byte, so ParameterWriteAccessAndDataStorage is 0x0100 OR 0x0200, which gives 0x0300.
 */
namespace Selvinex.IOL
{
    public enum IolSystemCommand
    {
        UnlockStart = 0x50,
        UnlockCommand1 = 0x51,
        UnlockCommand2 = 0x52,
        ActivateFirmware = 0x53,

        FactoryReset = 0x82,
        TeachWorkpiece = 0xA0,
        MaintenanceReset = 0xA1
    }

    public enum IolWriteLock
    {
        None = 0x0000,
        ParameterWriteAccess = 0x0100,
        DataStorage = 0x0200,
        ParameterWriteAccessAndDataStorage = 0x0300
    }
}
