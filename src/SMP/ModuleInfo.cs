/*
 * Decodes the data of a GET_CONFIG reply into a module's type name, order number, versions,
 * firmware timestamp and identifier, reading each field at a fixed offset in Data. TryCreate is
 * the only way to build one, and it accepts only replies of 42 to 44 bytes.
 */
using System;

namespace Selvinex.SMP
{
   public class ModuleInfo : ResponseMessage
   {
      public string TypeName
      {
         get { return Common.Strings.FromNullTerminated(Data, 0, 8); }
      }

      public uint OrderNumber
      {
         get { return BitConverter.ToUInt32(Data, 8); }
      }

      public ushort ProtocolVersion
      {
         get { return BitConverter.ToUInt16(Data, 14); }
      }

      public ushort HardwareVersion
      {
         get { return BitConverter.ToUInt16(Data, 16); }
      }

      public ushort FirmwareVersion
      {
         // The fields are not in offset order: the firmware version sits at 12, before the
         // protocol version at 14.
         get { return BitConverter.ToUInt16(Data, 12); }
      }

      public string FirmwareTimestamp
      {
         // The timestamp runs from offset 18 up to the last four bytes, so a 42-byte Data gives 20
         // bytes and a 44-byte one gives 22.
         get { return Common.Strings.FromNullTerminated(Data, 18, Data.Length - 22); }
      }

      public string FirmwareIdentifier
      {
         // The identifier is always the final four bytes of Data.
         get { return Common.Strings.FromNullTerminated(Data, Data.Length - 4, 4); }
      }

      private ModuleInfo(byte address, SmpCmdCode command, byte[] data, int offset, int length)
         : base(address, command, data, offset, length)
      {
      }

      public override string ToString()
      {
         return Common.Strings.WordSequence(GetType().Name, Address, TypeName, OrderNumber, ProtocolVersion, HardwareVersion, FirmwareVersion, FirmwareTimestamp, FirmwareIdentifier);
      }

      public new static bool TryCreate(byte address, SmpCmdCode command, byte[] data, int offset, int length, out ResponseMessage response)
      {
         response = null;

         // For any other command or length, this returns false and the response stays null.
         if (command == SmpCmdCode.GET_CONFIG && length >= 42 && length <= 44)
            response = new ModuleInfo(address, command, data, offset, length);

         return response != null;
      }
   }
}
