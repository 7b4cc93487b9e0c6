/*
 * Channel status codes, mostly single bits, yet without [Flags], so combined values print as plain
 * numbers.
 */
namespace Selvinex.Wrapping
{
    public enum PcanbasicReturnCode : int
    {
        Ok = 0x00000,
        TransmitBufferFull = 0x00001,
        ControllerOverrun = 0x00002,
        BusLoadLight = 0x00004,
        BusLoadHeavy = 0x00008,
        BusOff = 0x00010,
        ReceiveQueueEmpty = 0x00020,
        ReceiveQueueOverrun = 0x00040,
        TransmitQueueFull = 0x00080,
        ControllerTestFail = 0x00100,
        DriverNotLoaded = 0x00200,
        HardwareInUse = 0x00400,
        NetInUse = 0x00800,
        /// <summary>
        /// 0x1400, 0x1800 and 0x1C00 combine 0x1000 with the HardwareInUse or NetInUse bits, so a
        /// bit test for 0x400 also matches InvalidHardwareHandle and InvalidClientHandle.
        /// </summary>
        InvalidHardwareHandle = 0x01400,
        InvalidNetHandle = 0x01800,
        InvalidClientHandle = 0x01c00,
        CannotCreateResource = 0x02000,
        InvalidParameterType = 0x04000,
        InvalidParameterValue = 0x08000,
        UnknownError = 0x10000,
        InvalidData = 0x20000,
        ChannelNotInitialized = 0x40000
    }
}
