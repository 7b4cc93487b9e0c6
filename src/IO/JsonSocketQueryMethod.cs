namespace Selvinex.IO
{
    /// <summary>
    /// Addresses an ADI either by offset or by instance number; Offset is 0 and is the default.
    /// </summary>
    public enum JsonSocketQueryMethod
    {
        Offset,
        Instance
    }
}
