namespace Selvinex.SMP
{
    /// <summary>
    /// Field order follows a stored settings record, with Crc as the last field.
    /// </summary>
    public struct PtaConfigurationBrakeSettings
    {
        public ushort Dummy;
        public SmpBrakeType Type;
        public float BrakeTimeout;
        public SmpBrakeUsageType Usage;
        public ushort Crc;
    }
}
