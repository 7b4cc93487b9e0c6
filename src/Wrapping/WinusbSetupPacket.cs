using System;
using System.Runtime.InteropServices;

using Selvinex.Common;


namespace Selvinex.Wrapping
{
   /// <summary>
   /// The fields are marshalled in this order with these sizes (1+1+2+2+2 = 8 bytes), so their
   /// order and types must not change.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct WinusbSetupPacket
   {
      public byte Type;
      public byte Request;
      public ushort Value;
      public ushort Index;
      public ushort Length;

      public WinusbSetupPacket(byte type, byte request, ushort value, ushort index, ushort length)
      {
         Type     = type;
         Request  = request;
         Value    = value;
         Index    = index;
         Length   = length;
      }
   }

} // Selvinex.Wrapping
