namespace Selvinex.IO
{
    /// <summary>
    /// Starts at 1, so 0 is not a valid instance and marks an unset value.
    /// </summary>
    public enum IolinkPortEventInstance
    {
        PhysicalLayer = 1,
        DataLinkLayer = 2,
        ApplicationLayer = 3,
        Application = 4
    }
}
