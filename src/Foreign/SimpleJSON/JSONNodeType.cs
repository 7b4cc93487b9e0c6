namespace Selvinex.Foreign.SimpleJSON
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no node type; Custom is 0xFF, apart from the
    /// other values.
    /// </summary>
    public enum JSONNodeType
    {
        Array   = 1,
        Object  = 2,
        String  = 3,
        Number  = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7,
        Custom = 0xFF,
    }
}
