/*
 * Interface kinds numbered 0 to 4; NO_INTERFACE is 0 and is also the default value.
 */
namespace Selvinex.Wrapping
{
    public enum Mu3slInterfaceType : int
    {
        NO_INTERFACE,
        MB3U_SPI,
        MB3U_BISS,
        MB4U,
        MB5U
    }
}
