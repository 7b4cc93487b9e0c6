/*
 * Classifies an IO-Link port event by the layer it concerns, by whether it fires once, appears or
 * disappears, by whether device or master raised it, and by its severity.
 */
namespace Selvinex.IO
{
    public enum IolinkPortEventInstance
    {
        PhysicalLayer = 1,
        DataLinkLayer = 2,
        ApplicationLayer = 3,
        Application = 4
    }

    public enum IolinkPortEventMode
    {
        SingleShot = 1,
        Disappears = 2,
        Appears = 3
    }

    public enum IolinkPortEventSource
    {
        Device = 0,
        Master = 1
    }

    public enum IolinkPortEventType
    {
        Notification = 1,
        Warning = 2,
        Error = 3
    }
}
