namespace Selvinex.SMP
{
    /// <summary>
    /// Holds two float ratios, Ratio and Ratio1.
    /// </summary>
    public struct PtaConfigurationGearSettings
    {
        public float Ratio;
        public float Ratio1;
    }
}
