namespace Selvinex.Wrapping
{

/// <summary>
/// Ioctl command codes. Value 0x0012 is not defined.
/// </summary>
public enum NtcanIoctlCode: uint
{
  FlushRxFifo         = 0x0001,   // Flush the receive fifo
  GetRxMsgCount       = 0x0002,   // Get number of events in receive fifo
  GetRxTimeout        = 0x0003,   // Get object buffer receive read timeout
  GetTxTimeout        = 0x0004,   // Get object buffer transmit send timeout
  SetHndFilter20B     = 0x0005,   // Set hardware filter for 20B (nonexistent)
  GetSerial           = 0x0006,   // Get the serial number of the hardware module
  GetTimestampFreq    = 0x0007,   // Timestamp frequency in Hz (MHz for PCM-020)
  GetTimestamp        = 0x0008,   // Get the current counter value
  AbortRx             = 0x0009,   // Object buffer read cancel
  AbortTx             = 0x000A,   // Object buffer write cancel
  SetRxTimeout        = 0x000B,   // Object buffer receive read timeout configure
  SetTxTimeout        = 0x000C,   // Object buffer transmit send timeout configure
  TxObjCreate         = 0x000D,   // Object buffer create new TX buffer object
  TxObjAutoAnswerOn   = 0x000E,   // Object buffer add object to the auto answer list
  TxObjAutoAnswerOff  = 0x000F,   // Object buffer delete object from auto answerer list
  TxObjUpdate         = 0x0010,   // Object buffer update the data in the TX buffer object
  TxObjDestroy        = 0x0011,   // Object buffer delete the object from the device memory
  TxObjScheduleStart  = 0x0013,   // Object buffer start the cyclic schedule list processing
  TxObjScheduleStop   = 0x0014,   // Object buffer stop the cyclic schedule list processing
  TxObjSchedule       = 0x0015,   // Object buffer configure an object for cyclic processing
}

}
