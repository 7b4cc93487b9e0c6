using System;
using System.Runtime.InteropServices;

using Selvinex.Common;


namespace Selvinex.Wrapping
{
   public static class Cyusbserial
   {
      public const string DLL_NAME = "cyusbserial.dll";

      /// <summary>
      /// These exports use Cdecl, and every declaration here must keep it. A calling convention
      /// that differs from the native one corrupts the stack.
      /// </summary>
      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyGetDeviceInfo(byte index, out CyusbserialDeviceInfo info);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyOpen(byte index, byte socket, out IntPtr handle);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyClose(IntPtr handle);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyGetUartConfig(IntPtr handle, out CyusbserialUartConfiguration configuration);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CySetUartConfig(IntPtr handle, ref CyusbserialUartConfiguration configuration);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyUartRead(IntPtr handle, ref CyusbserialDataBuffer buffer, uint timeout);

      [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
      public static extern CyusbserialReturnCode CyUartWrite(IntPtr handle, ref CyusbserialDataBuffer buffer, uint timeout);

      /// <summary>
      /// Zero means success. Any other code becomes an ErrorInfo that carries the localized text
      /// for that code.
      /// </summary>
      public static void Assert(CyusbserialReturnCode code)
      {
         if (code != 0)
         {
            throw new ErrorInfo(Localizer.GetString(code));
         }
      }

   } // Cyusbserial

   /// <summary>
   /// Native code reads this struct by layout, so field order and types fix the offsets. The bool
   /// field marshals as a 4-byte value by default.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct CyusbserialUartConfiguration
   {
      public uint Rate;
      public byte Bits;
      public uint Stop;
      public CyusbserialParityMode Parity;
      public bool Drop;

      public CyusbserialUartConfiguration(uint rate, byte bits, uint stop, CyusbserialParityMode parity, bool drop)
      {
         Rate     = rate;
         Bits     = bits;
         Stop     = stop;
         Parity   = parity;
         Drop     = drop;
      }
   }

} // Selvinex.Wrapping
