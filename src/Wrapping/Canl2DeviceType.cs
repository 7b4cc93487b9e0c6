namespace Selvinex.Wrapping
{
    /// <summary>
    /// CAN interface kinds, stored as uint. Unknown is 0, so an unset value reads as Unknown.
    /// </summary>
    public enum Canl2DeviceType : uint
    {
        Unknown    = 0x00000000U,

        CANcard2   = 0x00000005U,
        CanAcxPci  = 0x00000007U,
        CanAcxPciDn = 0x00000008U,
        CanAcx104  = 0x00000009U,
        CanUsb     = 0x0000000AU,
        CanProxPcie = 0x0000000DU,
        CanProxPc104 = 0x0000000EU,
        /// <summary>
        /// A value above 0xFF; it shares its low byte with CANcard2 (0x05).
        /// </summary>
        EdicCard2   = 0x00000105U,
    }
}
