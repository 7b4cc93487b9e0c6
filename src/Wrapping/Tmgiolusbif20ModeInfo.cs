/*
 * Port mode snapshot: fixed byte arrays for the port name and IDs, then four single-byte status
 * fields, 21 bytes in all.
 */
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    /// <summary>
    /// By the SensorState encoding, 0x40 means a connected sensor that has been found and talks
    /// IO-Link, while 0x0A means a connected sensor still scanning for communication profiles.
    /// Several bits can be set at once, so test each bit with AND rather than comparing whole
    /// values. ComPort is turned into text only up to its first zero byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Tmgiolusbif20ModeInfo
    {
        /// <summary>
        /// Null-terminated DOS port name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public byte[] ComPort;
        /// <summary>
        /// Hardware specific device id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] DeviceId;
        /// <summary>
        /// USB vendor id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] VendorId;
        /// <summary>
        /// Manufacturer specific function id
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] FunctionId;
        /// <summary>
        /// Current operation mode.
        /// </summary>
        public byte ActualMode;
        /// <summary>
        /// Current sensor state. A connected sensor will scan for profiles until it finds a compatible mode.
        /// IO-Link sensors will fall back to SDCI mode afterwards.
        /// </summary>
        /// <remarks>
        /// SensorState encoding:
        /// <br/>bit 0: sensor not connected (true) or connected(false)
        /// <br/>bit 1: scanning in progress (true) or sensor found (false)
        /// <br/>bit 3: scanning for communication profiles
        /// <br/>bit 5: SDCI communication
        /// <br/>bit 6: IO-Link communication
        /// </remarks>
        public byte SensorState;
        /// <summary>
        /// Master cycle time encoded as in case of IO-Link, e.g. 0x80 means 3.2ms.
        /// </summary>
        public byte MasterCycle;
        /// <summary>
        /// Communication baudrate encoded as in case of IO-Link, 0 = sensor not connected, 1 = COM1 (4.8kbps), 2 = COM2 (38.4kbps), 3 = COM3 (230.4kbps)
        /// </summary>
        public byte CurrentBaudrate;
    }
}
