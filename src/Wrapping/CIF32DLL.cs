using System;
using System.Runtime.InteropServices;

using Selvinex.Common;


namespace Selvinex.Wrapping
{
   public static class Cif32dll
   {
      public const string DLL_NAME = "cif32dll.dll";

      /// <summary>
      /// No calling convention is given here, so these imports use the platform default, unlike the
      /// Cdecl imports in Cyusbserial.
      /// </summary>
      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevOpenDriver(ushort device);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevCloseDriver(ushort device);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevGetBoardInfo(ushort device, ushort length, out Cif32dllDriverInfo info);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevInitBoard(ushort index, IntPtr address);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevExitBoard(ushort index);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevSetHostState(ushort index, ushort ready, uint timeout);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevGetMBXState(ushort index, out ushort device, out ushort host);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevGetMessage(ushort index, ushort length, out Cif32dllBoardMessage message, uint timeout);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevPutMessage(ushort index, ref Cif32dllBoardMessage message, uint timeout);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevPutTaskParameter(ushort index, ushort area, ushort length, ref Cif32dllDpmSetup setup);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevReset(ushort index, Cif32dllResetMode mode, uint timeout);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevGetTaskState(ushort index, ushort area, ushort length, out Cif32dllDpmState state);

      [DllImport(DLL_NAME)]
      public static extern Cif32dllReturnCode DevExchangeIO(ushort index, ushort sendOffset, ushort sendLength, byte[] sendData, ushort receiveOffset, ushort receiveLength, byte[] receiveData, uint timeout);

      /// <summary>
      /// Zero means success. Any other code throws an ErrorInfo with the localized text for that
      /// code.
      /// </summary>
      public static void Assert(Cif32dllReturnCode code)
      {
         if (code != 0)
         {
            throw new ErrorInfo(Localizer.GetString(code));
         }
      }

   } // Cif32dll

   /// <summary>
   /// The message marshals inline as fixed blocks of 8 + 255 + 25 = 288 bytes. Each array must have
   /// exactly its SizeConst length when it is passed to native code.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct Cif32dllBoardMessage
   {
      [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 8)]
      public byte[] Header;

      [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 255)]
      public byte[] Data;

      [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 25)]
      private byte[] Reserved;

      public Cif32dllBoardMessage(byte[] header, byte[] data)
      {
         // The header is always 8 bytes. A longer input is cut off, and a shorter one leaves the
         // remaining bytes zero. Neither header nor data may be null, because their Length is
         // read.
         Header = new byte[8];
         if (header.Length > 0)
         {
            Buffer.BlockCopy(header, 0, Header, 0, Math.Min(header.Length, Header.Length));
         }

         // The same rule applies to data: it is truncated after 255 bytes and zero-padded below
         // that.
         Data = new byte[255];
         if (data.Length > 0)
         {
            Buffer.BlockCopy(data, 0, Data, 0, Math.Min(data.Length, Data.Length));
         }
         // Reserved is allocated so that marshalling always has the full 25 bytes.
         Reserved = new byte[25];
      }
   }

} // Selvinex.Wrapping
