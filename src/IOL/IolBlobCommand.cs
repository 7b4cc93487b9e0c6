/*
 * IO-Link BLOB command codes; the first two fit one byte, while the bootloader codes need 16 bits.
 */
namespace Selvinex.IOL
{
    public enum IolBlobCommand
    {
        CurrentIdentifier = 0x31,
        TransmissionChannel = 0x32,
        BootloaderPassword = 0x43BD,
        BootloaderStatus = 0x43BF
    }
}
