/*
 * Runs a parameter service over CAN. Requests go out as PARAMETER_REQUEST or PARAMETER_CHANGE
 * frames, and replies are picked from the incoming queue by identifier through ReceiveFrame. Every
 * exchange first empties the queue with DropIncoming, so older replies cannot be matched. Frames
 * are 8 bytes with little-endian fields. Status and control are the plc_sync_input and
 * plc_sync_output parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
    public class ServiceSocket : IxterenSocket
    {
        public const uint PARAMETER_CHANGE = 0x206;   // Out
        public const uint PARAMETER_REQUEST = 0x207;   // Out
        public const uint PARAMETER_CONFIRMATION = 0x404; // In
        public const uint PARAMETER_INFORMATION = 0x440; // In
        public const uint PARAMETER_VALUE = 0x441; // In

        public override bool HasLengthAtFirstByte => false;

        public ServiceSocket(CanPort port)
            : base(port)
        {
        }

        protected override IxterenSocketEndianness RetrieveEndianness()
        {
            return IxterenSocketEndianness.IntelLittleEndian;
        }

        protected override void EnsureConnectionCustom()
        {
            DropIncoming();

            (Port as CanPort).Send(new CanFrame(PARAMETER_REQUEST, 8) { }); // MAGIC NUMBER
            // Any PARAMETER_INFORMATION reply counts as a live connection. If none arrives within
            // ReceiveFrame's retries, it throws.
            ReceiveFrame(PARAMETER_INFORMATION);
        }

        protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
        {
            DropIncoming();

            (Port as CanPort).Send(new CanFrame(PARAMETER_REQUEST, 8) { }); // MAGIC NUMBER

            byte[] response;
            // Skips information frames until one whose first word is 0.
            for (response = null; BitConverter.ToUInt16(response = ReceiveFrame(PARAMETER_INFORMATION), 0) != 0; ) { }  // MAGIC NUMBER

            // Bytes 2-3 of that frame give the descriptor count. The next request, with first word
            // 1, is answered by that many descriptor frames, one per parameter.
            ushort count = BitConverter.ToUInt16(response, 2); // MAGIC NUMBER
            (Port as CanPort).Send(new CanFrame(PARAMETER_REQUEST, Bytes.Combine(BitConverter.GetBytes((ushort)1), new byte[6]))); // MAGIC NUMBERS

            List<AdiParameterDescriptor> result = new List<AdiParameterDescriptor>();
            for (int i = 0; i < count; i++)
            {
                AdiParameterDescriptor descriptor = AdiParameterDescriptor.CreateFromCan(ReceiveFrame(PARAMETER_INFORMATION));
                // A code seen twice aborts the whole metadata read.
                if (result.Exists((j) => j.Code == descriptor.Code))
                    throw new ErrorInfo(Localizer.GetString(("The parameter {0} is available several times under metadata!", "Den Parameter {0} gibt es mehrmals unter Metadaten!"), Ixteren.GetParameterIdentifier(descriptor.Code)));

                int index;
                // For a code also in matching, unit texts are copied position by position, up to
                // the shorter element and unit lists. Everything else comes from the device.
                if ((index = matching.FindIndex((j) => j.Code == descriptor.Code)) >= 0)
                {
                    for (int j = 0; j < Math.Min(descriptor.Elements.Length, matching[index].Elements.Length); j++)
                    {
                        for (int k = 0; k < Math.Min(descriptor.Elements[j].Units.Length, matching[index].Elements[j].Units.Length); k++)
                            descriptor.Elements[j].Units[k] = matching[index].Elements[j].Units[k];
                    }
                }

                result.Add(descriptor);
            }

            return result;
        }

        protected override void ReadParameterCustom(AdiParameter parameter)
        {
            DropIncoming();

            (Port as CanPort).Send(new CanFrame(PARAMETER_REQUEST, Bytes.Combine(BitConverter.GetBytes((ushort)3), BitConverter.GetBytes((ushort)parameter.Descriptor.Code), new byte[4]))); // MAGIC NUMBERS

            byte[] response;
            // Waits for the information frame whose first word echoes the requested code. Bytes
            // 2-3 of that frame hold the value length.
            for (response = null; BitConverter.ToUInt16(response = ReceiveFrame(PARAMETER_INFORMATION), 0) != (ushort)parameter.Descriptor.Code; ) { } // MAGIC NUMBER

            ushort length = BitConverter.ToUInt16(response, 2);  // MAGIC NUMBER

            response = new byte[0];
            // Value frames carry 8 bytes each and are joined until the length is reached, then
            // cut. Length 10 takes two frames, 16 bytes, and keeps 10. Length 0 gives empty data.
            while (response.Length < length)
                response = Bytes.Combine(response, ReceiveFrame(PARAMETER_VALUE));
            parameter.Data = Bytes.Extract(response, length);
        }

        protected override void WriteParameterCustom(AdiParameter parameter)
        {
            DropIncoming();

            byte[] data = (byte[])parameter.Data.Clone();
            int i = 0;
            // Each frame holds the code, the first element's data type, the bytes remaining from
            // this offset and up to 4 data bytes, zero-padded to 8. Ten bytes go out as three
            // frames with remaining counts 10, 6 and 2. Empty data still sends one frame with
            // count 0.
            do
            {
                byte[] frame = Bytes.Combine(BitConverter.GetBytes((ushort)parameter.Descriptor.Code), new byte[1] { (byte)Ixteren.ConvertDataType(parameter.Descriptor.Elements[0].Type) }, new byte[1] { (byte)(data.Length - i) }, Bytes.Extract(data, i, Math.Min(data.Length - i, 4)));
                Array.Resize(ref frame, 8); // MAGIC NUMBER

                (Port as CanPort).Send(new CanFrame(PARAMETER_CHANGE, frame)); // MAGIC NUMBER

                // ctrl_authority writes get no confirmation. Every other frame must be echoed byte
                // for byte, and a mismatch or timeout is rethrown with the parameter's name.
                if (parameter.Descriptor.Code != IxterenParameterCode.ctrl_authority)
                {
                    try { if (!Bytes.Identical(ReceiveFrame(PARAMETER_CONFIRMATION), frame)) throw new ErrorInfo(Localizer.GetString(("A wrong confirmation is received!", "Eine falsche Bestätigung ist empfangen!"))); }
                    catch (Exception error) { throw new ErrorInfo(Localizer.GetString(("No valid confirmation when writing parameter {0}!", "Keine gültige Bestätigung beim Schreiben des Parameters {0}!"), Ixteren.GetParameterIdentifier(parameter.Descriptor.Code)), error); }
                }

                i += 4;
            } while (i < data.Length);
        }

        protected override byte[] ReadStatusCustom()
        {
            return ReadParameter(IxterenParameterCode.plc_sync_input).Data;
        }

        protected override void WriteControlCustom(byte[] data)
        {
            WriteParameter(IxterenParameterCode.plc_sync_output, data);
        }

        /// <summary>
        /// Discards every frame queued on the port.
        /// </summary>
        public void DropIncoming()
        {
            CanFrame frame;
            while ((Port as CanPort).Receive(out frame)) { }
        }

        private byte[] ReceiveFrame(uint identifier)
        {
            // Runs four rounds, sleeping 1, 4, 16 and 64 ms between them. Frames with other
            // identifiers are consumed and lost while searching.
            for (int i = 0; i < 4; i++) // MAGIC NUMBER
            {
                CanFrame frame;
                while ((Port as CanPort).Receive(out frame))
                {
                    if (frame.Identifier != identifier)
                        continue;

                    if (frame.Data.Length != 8)
                        throw new ErrorInfo(Localizer.GetString(("The frame 0x{0:X} is received with the wrong length {1}!", "Der Frame 0x{0:X} ist mit der falschen Länge {1} empfangen!"), identifier, frame.Data.Length));

                    return frame.Data;
                }

                System.Threading.Thread.Sleep((int)Math.Pow(4, i)); // MAGIC NUMBER
            }

            throw new ErrorInfo(Localizer.GetString(("Timeout while waiting for frame 0x{0:X}!", "Zeitüberschreitung beim Warten auf Frame 0x{0:X}!"), identifier));
        }
    }
}
