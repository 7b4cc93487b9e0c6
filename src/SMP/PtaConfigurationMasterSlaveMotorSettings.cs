namespace Selvinex.SMP
{
    /// <summary>
    /// Field order and widths follow a settings record; the order must stay as it is.
    /// </summary>
    public struct PtaConfigurationMasterSlaveMotorSettings
    {
        public ushort SingleBit;
        public ushort MultiBit;
        public float Ratio;
        public ushort Mode;
        public ushort Dummy;
    }
}
