/*
 * Command codes for the CAN library's control call: queue flushing, timeouts, filters, serial and
 * timestamp queries, aborts, and transmit objects with their schedules.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// Values are written out and run from 0x01 to 0x15, with 0x12 unassigned, so an int cast here
    /// can produce an unnamed value. Getters and setters pair by purpose: GetRxTimeout 0x03 goes
    /// with SetRxTimeout 0x0b, and GetTxTimeout 0x04 with SetTxTimeout 0x0c. TxObjAutoAnswerOn,
    /// TxObjAutoAnswerOff and TxObjUpdate share one summary text, so only the member name and
    /// number tell them apart. Changing a number sends a different command to the native side.
    /// </summary>
    public enum NtcanIoctlCode : uint
    {
        /// <summary>
        /// Flushes all still waiting messages from the RX queue 
        /// </summary>
        FlushRxFifo = 0x0001,
        /// <summary>
        /// Get number of received messages in default queue.
        /// The value returned is code dependend and may not be the total number of messages in queue.
        /// </summary>
        GetRxMsgCount = 0x0002,
        /// <summary>
        /// Get the read timeout value from the NTCAN-API.
        /// </summary>
        GetRxTimeout = 0x0003,
        /// <summary>
        /// Get the write timeout value from the NTCAN-API.
        /// </summary>
        GetTxTimeout = 0x0004,
        /// <summary>
        /// Set the read filters for one handle.
        /// Creates 20 new ID-Objects for the 11-bit objects for each handle.
        /// Accept input buffers are not fixed in the functions but will also be fixed only when the Ioctl() call returns.
        /// </summary>
        SetHndFilter20B = 0x0005,
        /// <summary>
        /// Returns the serial number or unique id of the device.
        /// </summary>
        GetSerial = 0x0006,
        /// <summary>
        /// Returns the frequency of the high resolution timestamp in Hertz.
        /// </summary>
        GetTimestampFreq = 0x0007,
        /// <summary>
        /// Returns the current value of the high resolution timestamp.
        /// </summary>
        GetTimestamp = 0x0008,
        /// <summary>
        /// Stop processing and unblock the current ReadMsg() function calls.
        /// </summary>
        AbortRx = 0x0009,
        /// <summary>
        /// Stop processing and unblock the current Write() function calls.
        /// </summary>
        AbortTx = 0x000a,
        /// <summary>
        /// Sets a read timeout (applicable for next ReadMsg() calls).
        /// </summary>
        SetRxTimeout = 0x000b,
        /// <summary>
        /// Sets a write timeout (applicable for next Write() calls).
        /// </summary>
        SetTxTimeout = 0x000c,
        /// <summary>
        /// Create a TX message object.
        /// </summary>
        TxObjCreate = 0x000d,
        /// <summary>
        /// Update a TX message object.
        /// </summary>
        TxObjAutoAnswerOn = 0x000e,
        /// <summary>
        /// Update a TX message object.
        /// </summary>
        TxObjAutoAnswerOff = 0x000f,
        /// <summary>
        /// Update a TX message object.
        /// </summary>
        TxObjUpdate = 0x0010,
        /// <summary>
        /// Destroy a message object.
        /// </summary>
        TxObjDestroy = 0x0011,
        /// <summary>
        /// Start the scheduling of TX objects.
        /// Up to 4 schedules can be active at a time.
        /// The 4 schedules can use up to 64 different TX objects.
        /// </summary>
        TxObjScheduleStart = 0x0013,
        /// <summary>
        /// Stop the scheduling of a TX objects schedule.
        /// </summary>
        TxObjScheduleStop = 0x0014,
        /// <summary>
        /// Get the scheduling status.
        /// </summary>
        TxObjSchedule = 0x0015
    }
}
