namespace Selvinex.IO
{
    /// <summary>
    /// ValueData is null by default; check ResultCode before using the data.
    /// </summary>
    public struct JsonSocketAdiData
    {
        public JsonSocketResultCode ResultCode;
        public byte[] ValueData;
    }
}
