namespace Selvinex.Wrapping {
    /// <summary>
    /// Only the top two bits are used: 0x00, 0x40, 0x80 and 0xC0.
    /// </summary>
    public enum Cif32dllOperationMode : byte {
        Offline   = 0x00,
        Stop      = 0x40,
        Clear     = 0x80,
        Operate   = 0xC0
    }
}
