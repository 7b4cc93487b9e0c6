namespace Selvinex.IO
{
    /// <summary>
    /// Physical link type; Serial is 0 and is the default. Appending keeps existing values stable.
    /// </summary>
    public enum CommunicationPortInterfaceType
    {
        Serial,
        CAN,
        Profibus,
        Profinet,
        USB,
        TCP,
        IOLink,
        Ethernet,
        EtherCAT,
        EtherNetIP,
        Modbus
    }
}
