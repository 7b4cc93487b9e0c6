namespace Selvinex.IO
{
    /// <summary>
    /// Adapter vendor; Generic is 0 and is the default. Simulation marks a port with no hardware
    /// behind it.
    /// </summary>
    public enum CommunicationPortInterfaceVendor
    {
        Generic,
        SELVINEX,
        ESD,
        Vector,
        PEAK,
        IXXAT,
        Softing,
        Hilscher,
        Siemens,
        TMG,
        IQ2,
        Simulation,
        RTU
    }
}
