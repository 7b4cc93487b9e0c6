/*
 * Parameter selectors numbered 0x01 to 0x0F without gaps; the summaries describe what each one
 * reads or writes.
 */
namespace Selvinex.Wrapping
{
    /// <summary>
    /// The underlying type is byte, and 0 is not a member, so a default value names no parameter.
    /// The enum has no [Flags], so each member selects exactly one parameter.
    /// </summary>
    public enum PcanbasicParameterType : byte
    {
        /// <summary>
        /// USB adapter number of an USB channel
        /// </summary>
        UsbDeviceNumber = 0x01,
        /// <summary>
        /// Power feeding of 5V over an PCI card (see Hardware Manual for more Information about this value)
        /// </summary>
        PcCard5VoltPower = 0x02,
        /// <summary>
        /// CAN message receive event handler. This event is triggered when a new CAN message is received.
        /// </summary>
        ReceiveEvent = 0x03,
        /// <summary>
        /// If ON_FS is leave 11 Bit id as well as 29 Bit id of CAN message filtered at
        /// <br/>ON_DS is filter only 29 Bit id of CAN message
        /// <br/>ON_OFF is clean all CAN message filter
        /// </summary>
        MessageFilter = 0x04,
        /// <summary>
        /// Return TPCANStatus.PCAN_ERROR_INITIALIZE if value of parameter is not available
        /// </summary>
        ApiVersion = 0x05,
        /// <summary>
        ///  Return TPCANStatus.PCAN_ERROR_INITIALIZE if value of parameter is not available
        /// </summary>
        DeviceVersion = 0x06,
        /// <summary>
        /// ON_ will resets a CAN controller from BUS-Off condition automaticly
        /// <br/> OFF_ will cleans a CAN from BUS-Off automaticly
        /// </summary>
        AutoResetBusOff = 0x07,
        /// <summary>
        /// ON_ will the CAN controller is in silent mode
        /// <br/> OFF_ will the CAN controller is in normal mode.
        /// </summary>
        ListenOnlyMode = 0x08,
        /// <summary>
        /// gets the file name including the folder that Logfile will writed to (Type Char)
        /// <br/>sets the new filepath for the Logfile (Type Char)
        /// <br/>tests the size of file name used for the Logfile (Type DWord)
        /// </summary>
        LogLocation = 0x09,
        /// <summary>
        /// LogStatus, LogConfiguration and LogText have no summary. They fill 0x0a to 0x0c between
        /// LogLocation and DeviceCondition, and since every value is written out, removing them
        /// would not shift the others.
        /// </summary>
        LogStatus = 0x0a,
        LogConfiguration = 0x0b,
        LogText = 0x0c,
        /// <summary>
        /// should check status off USB and PCC-Card
        /// </summary>
        DeviceCondition = 0x0d,
        /// <summary>
        /// gets the name of hardware to its CAN channel (Type String)
        /// </summary>
        HardwareName = 0x0e,
        /// <summary>
        /// Receive status off FIFO-queue with lost of message
        /// <b>Value:</b> 1 = queue is emty, 0 = queue is not empty )
        /// <br/><b>Return:</b> <see langword="true"/> if successfull, otherwise <see langword="false"/>
        /// </summary>
        ReceiveStatus = 0x0f,
    }
}
