namespace Selvinex.SMP.Legacy {
    /// <summary>
    /// Groups into which configuration parameters are sorted. Values follow declaration order,
    /// starting with Cyclic as 0.
    /// </summary>
    public enum RobustConfigurationParameterGroup
    {
        Cyclic,
        Motor,
        Voltage,
        Gear,
        Brake,
        Referencing,
        Controller,
        Positioning,
        Device,
        Communication,
        Common,
        Info,
        Special
    }
}
