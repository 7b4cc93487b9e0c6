namespace Selvinex.IO
{
    /// <summary>
    /// IntelFormat chooses little-endian byte order when decoding ADI values.
    /// </summary>
    public struct JsonSocketAdiInfo
    {
        public int ApiVersion;
        public bool IntelFormat;
        public int AdiCount;
    }
}
