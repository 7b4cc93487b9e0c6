namespace Selvinex.IO
{
    /// <summary>
    /// CAN error states ordered from healthy to bus-off; code that compares ordinals relies on this
    /// order.
    /// </summary>
    public enum CanPortBusState
    {
        Active,
        Warning,
        Passive,
        Off
    }
}
