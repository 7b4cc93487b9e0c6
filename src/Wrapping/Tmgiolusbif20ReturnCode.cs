/*
 * Result codes from -16 to 4 without gaps, with Ok as zero between the negative and the positive
 * range.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// A sign test does not separate success from trouble. FunctionDelayed (-14) and NoEvent (-8)
    /// are negative yet describe a pending answer or an empty queue. ServicePending (3) and
    /// CommandNotSupported (2) are positive yet not Ok. Code that must tell these apart has to
    /// compare exact values, not just test &lt; 0 or != Ok. Members are listed by value from -16
    /// upward, and an unlisted value still casts and prints as a number.
    /// </summary>
    public enum Tmgiolusbif20ReturnCode : int
    {
        /// <summary>
        /// The function requires a firmware update or isn't supported by the device type.
        /// </summary>
        FirmwareNotCompatible = -16,
        /// <summary>
        /// You are trying call one function from a module callback. This isn't supported.
        /// </summary>
        FunctionCalledFromCallback = -15,
        /// <summary>
        /// The function started an operation and is waiting for a device to answer.
        /// </summary>
        FunctionDelayed = -14,
        /// <summary>
        /// The function is not available in this revision of the library.
        /// </summary>
        FunctionNotImplemented = -13,
        /// <summary>
        /// The requested operation isn't available in the current module state (i.e. enable() isn't allowed while in state active)
        /// </summary>
        FunctionStateConflict = -12,
        /// <summary>
        /// The requested subcommand isn't supported by dev_get() or dev_set().
        /// </summary>
        WrongCommand = -11,
        /// <summary>
        /// The requested IODD variable isn't available on the current port or the value is out of bounds.
        /// </summary>
        WrongParameter = -10,
        /// <summary>
        /// The device handle is not associated with any hardware device.
        /// </summary>
        WrongDevice = -9,
        /// <summary>
        /// There aren't any pending events.
        /// </summary>
        NoEvent = -8,
        /// <summary>
        /// The device handle doesn't exist.
        /// </summary>
        UnknownHandle = -7,
        /// <summary>
        /// The UART timed out while transmitting a command or waiting foer a response.
        /// </summary>
        UartTimeout = -6,
        /// <summary>
        /// The driver stopped answering commands. The DLL will try to reconnect until the application calls dev_connect().
        /// </summary>
        ConnectionLost = -5,
        /// <summary>
        /// The mudule ran out of memory
        /// <b>firmware bug:</b> This module should have checked available memory. It is allowed to call this function again.
        /// </summary>
        OutOfMemory = -4,
        /// <summary>
        /// DeviceTimeout, DeviceNotAvailable and InternalError take -3, -2 and -1, the negatives
        /// closest to Ok.
        /// </summary>
        DeviceTimeout = -3,
        DeviceNotAvailable = -2,
        InternalError = -1,
        /// <summary>
        /// Function finished successfully.
        /// </summary>
        Ok = 0,
        /// <summary>
        /// The requested operation hasn't been completed successfully because of conflicting conditions in the firmware
        /// This code is only to be received when downloading or storing IODD data in the device.
        /// The response to service 23 contains the reason for this error.
        /// </summary>
        CommandStateConflict = 1,
        /// <summary>
        /// The device isn't supporting the function called. This may be execeptable behaviour on a connected IO-Link device (e.g. when sending SIO 0xff00 to same of them)
        /// </summary>
        CommandNotSupported = 2,
        /// <summary>
        /// This code is only received after calling "dev_get()" for a value in preparation of an download or storage operation.
        /// The upcoming response to service 20 should not be evaluated because of this.
        /// </summary>
        ServicePending = 3,
        /// <summary>
        /// The message queue provided cannot hold enough data to store incoming messages for this module.
        /// <br/>(This only affects devices, that do not support (dynamic) allocation of memory for the message queues.)
        /// </summary>
        WrongParameterStack = 4
    }
}
