namespace Selvinex.IO
{
    /// <summary>
    /// Codes 0 to 12 run in sequence; SINT64 jumps to 16 and the members after it continue as 17
    /// and 18.
    /// </summary>
    public enum JsonSocketDataType
    {
        BOOL,
        SINT8,
        SINT16,
        SINT32,
        UINT8,
        UINT16,
        UINT32,
        CHAR,
        ENUM,
        BITS8,
        BITS16,
        BITS32,
        OCTET,
        SINT64 = 16,
        UINT64,
        FLOAT
    }
}
