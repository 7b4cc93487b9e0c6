/*
 * Shared IO-Link constants: the polynomial for the flash CRC.
 */
namespace Selvinex.IOL
{
    public static class Iol
    {
        public const uint FLASH_CRC_POLYNOMIAL = 0xEB31D82E;
    }
}
