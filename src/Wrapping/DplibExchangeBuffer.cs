using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{

/// <summary>
/// Sequential layout with byte-sized fields ahead of the data block. Result is a short, so the
/// marshaller may insert a padding byte before it.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct DplibExchangeBuffer
{
  public byte Reference;                    // Message token
  public DplibAccessRights Rights;          // Message access rights
  public byte Address;                      // Logical slave address
  /// <summary>
  /// This is a byte, so at most 255 service octets are counted, which matches the size of Data.
  /// </summary>
  public byte Length;                       // Service data length octets (MR = Request String, MR/MP = Response String)
  public DplibReturnCode Result;            // Return codes
  public DplibSlaveState Slave;             // Slave device state
  public DplibMasterState Master;           // Master operating mode
  public DplibSystemEvents Events;          // System session events
  /// <summary>
  /// The marshaller requires exactly 255 elements when this struct is sent, and a shorter or null
  /// array fails.
  /// </summary>
  [System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
  public byte[] Data;                       // Service data additional octets
}

}
