/*
 * Feature bits reported in NtcanBoardStatus.Features; test them with a bitwise AND, since None is
 * zero and HasFlag(None) is always true.
 */
using System;
namespace Selvinex.Wrapping
{
    [Flags]
    public enum NtcanDeviceFeature : ushort
    {
        None = 0x0000,
        FullCanController = 0x0001,
        ExtendedMessage = 0x0002,
        DeviceNet = 0x0004,
        CyclicalTransmit = 0x0008,
        ObjectMode = 0x0010,
        Timestamp = 0x0020,
        ListenOnlyMode = 0x0040,
        SmartDisconnect = 0x0080,
    }
}
