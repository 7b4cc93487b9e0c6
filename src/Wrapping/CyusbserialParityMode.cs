namespace Selvinex.Wrapping
{

/// <summary>
/// Parity setting passed to the native UART configuration. The numeric values are fixed by the
/// native library.
/// </summary>
public enum CyusbserialParityMode: int
{
  None  = 0,  // No parity bit is used
  Odd   = 1,  // The parity bit is set if there is an odd number of bits set in the data.
  Even  = 2,  // The parity bit is set if there is an even number of bits set in the data.
  Mark  = 3,  // The parity bit as set for every data byte.
  Space = 4,  // The parity bit is never set.
}

}
