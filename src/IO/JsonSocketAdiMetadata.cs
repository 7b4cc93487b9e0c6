namespace Selvinex.IO
{
    /// <summary>
    /// The element arrays run in parallel, each indexed per element, and are expected to hold
    /// NumberOfElements entries.
    /// </summary>
    public struct JsonSocketAdiMetadata
    {
        public int InstanceNumber;
        public string InstanceName;
        public int NumberOfElements;
        public JsonSocketDataType[] ElementTypes;
        public int[] ElementDescriptors;
        public string[] ElementNames;
        public int[] ElementQuantities;
        public byte[] MinimumValue;
        public byte[] MaximumValue;
        public byte[] DefaultValue;
    }
}
