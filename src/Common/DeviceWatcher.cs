using System.Collections.Concurrent;
using System.Management;

namespace Selvinex.Common
{
    /// <summary>
    /// The values are the standard Windows WM_DEVICECHANGE wParam event codes and are listed by
    /// meaning, not by number. UserDefined (0xFFFF) is not a Windows code, so it cannot arrive from
    /// the system, only from this program.
    /// </summary>
    public enum DeviceWatcherEventCode
    {
        ConfigurationChangeCanceled = 0x0019,   // WM_DEVICECHANGE: A request to change the current configuration (dock or undock) has been canceled. 
        ConfigurationChanged = 0x0018,          // WM_DEVICECHANGE: The current configuration has changed, due to a dock or undock. 
        CustomEvent = 0x8006,                   // WM_DEVICECHANGE: A custom event has occurred.
        DeviceArrival = 0x8000,                 // WM_DEVICECHANGE: A device or piece of media has been inserted and is now available. 
        DeviceQueryRemove = 0x8001,             // WM_DEVICECHANGE: Permission is requested to remove a device or piece of media. Any application can deny this request and cancel the removal. 
        DeviceQueryRemoveFailed = 0x8002,       // WM_DEVICECHANGE: A request to remove a device or piece of media has been canceled. 
        DeviceRemoveComplete = 0x8004,          // WM_DEVICECHANGE: A device or piece of media has been removed. 
        DeviceRemovePending = 0x8003,           // WM_DEVICECHANGE: A device or piece of media is about to be removed. Cannot be denied. 
        DeviceTypeSpecific = 0x8005,            // WM_DEVICECHANGE: A device-specific event has occurred. 
        DeviceNodesChanged = 0x0007,            // WM_DEVICECHANGE: The device tree has changed. 
        QueryChangeConfiguration = 0x0017,      // WM_DEVICECHANGE: Permission is requested to change the current configuration (dock or undock). 
        UserDefined = 0xFFFF                    // WM_DEVICECHANGE: This is a user-defined event. (Not an "official" WM_DEVICECHANGE, but custom.)
    }

    /// <summary>
    /// Receivers of TimeEvent notifications implement this single callback.
    /// </summary>
    public interface IListener
    {
        void OnEvent(TimeEvent e);
    }
}
