/*
 * Info selectors: by implicit numbering, SERIAL_NUMBER is 0 and DRIVER_VERSION is 1.
 */
namespace Selvinex.Wrapping
{
    public enum Mu3slInterfaceInformation : int
    {
        SERIAL_NUMBER,
        DRIVER_VERSION
    }
}
