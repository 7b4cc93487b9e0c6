/*
 * Result codes of the CAN library, also used as NtcanBoardStatus.State; only Ok is zero.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Codes come in two ranges: large negative numbers and small positive ones such as NetNotFound
    /// 2, InvalidHandle 6, InvalidParameter 0x57 and InsufficientResources 0x5aa. A sign test
    /// therefore misses failures, and only a comparison with Ok separates success from the rest.
    /// IoPending 0x3e5 and IoIncomplete 0x3e4 are also positive and non-Ok. Members are listed by
    /// name, not by value, so numeric order must be read from each initializer. An unlisted code
    /// still casts into this enum and prints as a plain number, so logs can show values that appear
    /// nowhere here.
    /// </summary>
    public enum NtcanReturnCode : int
    {
        /// <summary>
        ///No error occurred.
        /// </summary>
        Ok = 0x0000,
        /// <summary>
        /// Hardware busy
        /// </summary>
        ControllerBusy = -536870906,
        /// <summary>
        /// Error Passive
        /// </summary>
        ErrorPassive = -536870905,
        /// <summary>
        /// Channel closed
        /// </summary>
        HandleForcedClose = 0x0026,
        /// <summary>
        /// No Host
        /// </summary>
        HostNotFound = -536870782,
        /// <summary>
        /// CAN-ID already enabled
        /// </summary>
        IdAlreadyEnabled = -536870902,
        /// <summary>
        /// CAN-ID does not enabled
        /// </summary>
        IdNotEnabled = -536870901,
        /// <summary>
        /// Client ran out of resources
        /// </summary>
        InsufficientResources = 0x5aa,
        /// <summary>
        /// Driver version is too old.
        /// </summary>
        InvalidDriver = -536870894,
        /// <summary>
        /// Invalid firmware on CAN-module
        /// </summary>
        InvalidFirmware = -536870899,
        /// <summary>
        /// Invalid channel handle
        /// </summary>
        InvalidHandle = 0x0006,
        /// <summary>
        /// Invalid hardware
        /// </summary>
        InvalidHardware = -536870897,
        /// <summary>
        /// Invalid parameter
        /// </summary>
        InvalidParameter = 0x0057,
        /// <summary>
        /// Overlapped IO operation is incomplete
        /// </summary>
        IoIncomplete = 0x3e4,
        /// <summary>
        /// Overlapped IO operation is pending
        /// </summary>
        IoPending = 0x3e5,
        /// <summary>
        /// Message lost
        /// </summary>
        MessageLost = -536870898,
        /// <summary>
        /// Net doesn't exist
        /// </summary>
        NetNotFound = 0x0002,
        /// <summary>
        /// No CAN-ID enabled for reception
        /// </summary>
        NoIdEnabled = -536870903,
        /// <summary>
        /// Not yet implemented
        /// </summary>
        NotImplemented = 0x0001,
        /// <summary>
        /// Not supported driver version
        /// </summary>
        NotSupported = 0x0032,
        /// <summary>
        /// CAN-Controller is in state Bus off
        /// </summary>
        OffBus = -536870907,
        /// <summary>
        /// Operation Aborted
        /// </summary>
        OperationAborted = 0x03e3,
        /// <summary>
        /// Read operation not completed
        /// </summary>
        PendingRead = -536870895,
        /// <summary>
        /// Write request not completed
        /// </summary>
        PendingWrite = -536870896,
        /// <summary>
        /// Receive time elapsed
        /// </summary>
        ReceiveTimeout = -536870911,
        /// <summary>
        /// Timeout during command transition through socket
        /// </summary>
        SocketCommandTimeout = -536870783,
        /// <summary>
        /// Timeout during driver communication with driver
        /// </summary>
        SocketTimeout = -536870784,
        /// <summary>
        /// CAN transceiver error
        /// </summary>
        TransmitError = -536870908,
        /// <summary>
        /// CAN write timeout occurred
        /// </summary>
        TransmitTimeout = -536870910,
        /// <summary>
        /// Wronger status of the device
        /// </summary>
        WrongDeviceState = 0x0015
    }
}
