using System;

namespace Selvinex.Wrapping
{

// Defines a data buffer that is used for I2C and SPI data transfers
// 
//  Notes:
//  BufferPointer:    The pointer to the data buffer.  If the buffer is to be
//      managed by the developer then this pointer must point to a valid buffer address.
//      If the buffer is to be managed by the USBSERIAL.dll the the buffer pointer can
//      contain a value of NULL, the USBSERIAL.dll will automatically allocate a
//      buffer of the appropriate size and update the BufferPointer.  If the BufferPointer
//      is non-NULL, then this memory will be reused if the existing buffer size is  
//      appropriate for the transfer otherwise the buffer will be freed and 
//      an appropriate sized buffer will be allocated.  It is the responsibility
//      of the developer to free the memory that is allocated.
//  BufferLength:     This is the actual length of the transfer.  For SPI write transfers,
//      this length includes the length of the data to be transferred and any dummy bytes
//      required on the MOSI lines.  
//  TransferLength:   This is the length of the data to be transferred.  For write 
//      operations, this is just the length of the data to be written.
// 
//  For I2C:
//      - BufferPointer is a buffer that contains the data that needs to be written,
//        including the slave address in the first byte.  If the operation is a read,
//        this field is ignored.
//      - BufferLength For writes this field must contain the amount of data that 
//        is to be written to the I2C device plus the address byte.  For reads this
//        field specifies the amount of data to be read.
//      - TransferLength  For writes this field must contain the amount of data that 
//        is to be written to the I2C device.  For reads this field species the amount
//        of data to be read.
//
//  For SPI:
//      - BufferPointer is a buffer that contains the data that needs to be written,
//        including the number of dummy bytes on MOSI that will be transferred after
//        the data is transferred.  If the operation is a read, this field is ignored.
//      - BufferLength For writes this field must contain the amount of data that 
//        is to be written to the SPI device plus the number of dummy bytes that are to 
//        be transferred.  For reads this field specifies the amount of data to be read.
//      - TransferLength  For writes this field must contain the amount of data that 
//        is to be transferred to the SPI device.  For reads this field specifies the 
//        amount of data to be read.
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct CyusbserialDataBuffer
{

  // Pointer to the buffer that contains the data.  For write operations, this buffer
  // contains the data that will be transferred.  If for read operations, if the BufferPointer
  // is NULL, then the USBSERIAL.dll will allocate one.  As mentioned above if there is an 
  // existing buffer, the memory space of the buffer will be reused if an appropriate
  // sized buffer already exists otherwise the buffer will be freed and automatically
  // expanded to encompass the number of bytes indicated by TransferLength.
  public IntPtr Pointer;

  // For I2C operations this indicates the number of bytes to read from the device. For SPI operations, this indicates the number 
  // of bytes to be transferred (including address bytes and any required latency bytes)
  public int Length;            

  // For any read operation this indicates the number of bytes to read from 
  // the device.  For write operations this indicates the number of bytes to be
  // written.
  public int Transfer;          

}

}
