using System;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;

namespace Selvinex.Foreign.NdefLibrary.Ndef
{
    /// <summary>
    /// An NDEF message is a list of NDEF record objects.
    /// </summary>
    [ComVisible(false)]
    public class NdefMessage : System.Collections.Generic.List<NdefRecord>
    {
        /// <summary>
        /// Parses a NFC data exchange format NDEF byte array into an NDEF message object.
        /// </summary>
        /// <param name="message">NDEF message byte array</param>
        /// <returns></returns>
        public static NdefMessage FromByteArray(byte[] message)
        {
            // Records are appended in input order; all chunks of a chunked record become one
            // entry.
            NdefMessage ndefMessage = new NdefMessage();

            bool messageBegin = false;
            bool messageEnd = false;
            // Collects the payloads of a chunked record across loop iterations, until the
            // terminating chunk takes them all.
            MemoryStream chunkBuffer = new MemoryStream();
            // The same record object is filled by every chunk of one chunked record and is only
            // replaced once a record without the chunk flag is stored.
            NdefRecord record = new NdefRecord();

            // At the top of the loop k points at a record's header byte; each field read below
            // leaves k on the last byte it consumed. A null array throws NullReferenceException
            // here.
            for (uint k = 0; k < message.Length; k++)
            {
                // mandatory records flags
                bool messageBeginMask = ((message[k] & 0x80) != 0);
                // Header byte bits: 0x80 MB, 0x40 ME, 0x20 chunk, 0x10 short record, 0x08 ID
                // length present, low three bits TNF.
                bool messageEndMask = ((message[k] & 0x40) != 0);

                if (messageBeginMask)
                {
                    if (messageBegin)
                        throw new NdefException(NdefExceptionMessage.ExMessageBeginLate);
                }

                // The first header byte must carry MB; otherwise parsing stops at once.
                if (!messageBeginMask && !messageBegin)
                    throw new NdefException(NdefExceptionMessage.ExMessageBeginMissing);

                if (messageBeginMask && !messageBegin)
                    messageBegin = true;

                if (messageEndMask)
                {
                    if (messageEnd)
                        throw new NdefException(NdefExceptionMessage.ExMessageEndLate);
                }

                if (messageEndMask && !messageEnd)
                    messageEnd = true;

                // chunk flag
                bool messageChunkMask = ((message[k] & 0x20) != 0);

                // short record flag
                bool messageLengthMask = ((message[k] & 0x10) != 0);

                // id length present flag
                bool messageIdMask = ((message[k] & 0x08) != 0);

                // type name format field
                NdefRecord.TypeNameFormatType messageTypeNameFormat = (NdefRecord.TypeNameFormatType)(message[k] & 0x07);

                // A chunk flag with a real TNF opens a new chunk sequence, which is rejected while
                // payload from an earlier sequence is still buffered.
                if (messageChunkMask)
                {
                    if (messageTypeNameFormat != NdefRecord.TypeNameFormatType.Unchanged)
                        if (chunkBuffer.Length > 0)
                            throw new NdefException(NdefExceptionMessage.ExMessagePartialChunk);
                }

                // check if enough bytes left
                int leftBytes = 1;
                // Counts the type length byte, the payload length field (1 byte when short, 4
                // otherwise) and the optional ID length byte; e.g. a short record with an ID needs
                // index k+3 inside the array.
                leftBytes += (messageLengthMask) ? 1 : 4;
                leftBytes += (messageIdMask) ? 1 : 0;

                // check bounds
                if ((k + leftBytes) >= message.Length)
                    throw new NdefException(NdefExceptionMessage.ExMessageUnexpectedEnd);

                // type field length, set at least once for every record within the messsage byte array
                byte messageTypeLength = message[++k];

                // check for mandatory unchanged type
                if (messageTypeNameFormat == NdefRecord.TypeNameFormatType.Unchanged && messageTypeLength != 0x00)
                    throw new NdefException(NdefExceptionMessage.ExMessageInvalidChunkedType);

                // payload length field
                uint messagePayloadLength;

                if (messageLengthMask)
                    messagePayloadLength = message[++k];
                else
                {
                    // The long form is big-endian: bytes 00 00 01 2C give 300.
                    messagePayloadLength = (uint)message[++k] << 24;
                    messagePayloadLength |= (uint)message[++k] << 16;
                    messagePayloadLength |= (uint)message[++k] << 8;
                    messagePayloadLength |= (uint)message[++k];
                }

                // id length field
                byte messageIdLength = (byte)((messageIdMask) ? message[++k] : 0x00);

                // check bounds
                if (((ulong)k + messageTypeLength + messagePayloadLength + messageIdLength) >= (ulong)message.Length)
                    throw new NdefException(NdefExceptionMessage.ExMessageUnexpectedEnd);

                // k now sits on the last header byte. The check above adds in ulong so a 4-byte
                // payload length cannot wrap, and it requires type, ID and payload to fit in the
                // array.
                if (messageTypeNameFormat == NdefRecord.TypeNameFormatType.Unchanged && messageIdLength != 0x00)
                    throw new NdefException(NdefExceptionMessage.ExMessageInvalidChunkedId);

                // Continuation chunks keep the TNF set by the first chunk.
                if (messageTypeNameFormat != NdefRecord.TypeNameFormatType.Unchanged)
                    record.TypeNameFormat = messageTypeNameFormat;

                if (messageTypeLength > 0)
                {
                    record.Type = new byte[messageTypeLength];
                    // ++k steps onto the first field byte; adding length - 1 afterward leaves k on
                    // the last one, so the next field read or the loop's k++ lands on the
                    // following byte.
                    Array.Copy(message, ++k, record.Type, 0, messageTypeLength);
                    k += (uint) (messageTypeLength - 1);
                }

                if (messageIdLength > 0)
                {
                    record.Id = new byte[messageIdLength];
                    Array.Copy(message, ++k, record.Id, 0, messageIdLength);
                    k += (uint)(messageIdLength - 1);
                }

                if (messagePayloadLength > 0)
                {
                    byte[] messagePayload = new byte[messagePayloadLength];
                    Array.Copy(message, ++k, messagePayload, 0, messagePayloadLength);

                    // A middle chunk only adds to the buffer; the final chunk (no chunk flag, TNF
                    // Unchanged) appends its part and takes the whole buffer as payload.
                    if (messageChunkMask)
                        chunkBuffer.Write(messagePayload, 0, messagePayload.Length);
                    else
                        if (messageTypeNameFormat == NdefRecord.TypeNameFormatType.Unchanged)
                        {
                            chunkBuffer.Write(messagePayload, 0, messagePayload.Length);
                            record.Payload = chunkBuffer.ToArray();
                            chunkBuffer.SetLength(0);
                        }
                        else
                            record.Payload = messagePayload;

                    k += (uint)(messagePayloadLength - 1);
                }
                else if (!messageChunkMask && messageTypeNameFormat == NdefRecord.TypeNameFormatType.Unchanged)
                {
                    record.Payload = chunkBuffer.ToArray();
                    chunkBuffer.SetLength(0);
                }

                if (!messageChunkMask)
                {
                    ndefMessage.Add(record);
                    record = new NdefRecord();
                }

                // Parsing stops after the record with ME; any bytes after it are ignored.
                if (!messageChunkMask)
                    if (messageEnd)
                        break;
            }

            // For a non-empty array the first iteration either throws or sets messageBegin, so
            // this only fires on an empty array.
            if (!messageBegin && !messageEnd)
                throw new NdefException(NdefExceptionMessage.ExMessageNoBeginOrEnd);

            return ndefMessage;
        }

        /// <summary>
        /// Returns the NDEF message object as NDEF binary format byte array.
        /// </summary>
        /// <returns>byte array containing NDEF binary message</returns>
        /// <exception cref="Ndef.NdefException">thrown at any byte array length constraint overruns</exception>
        public byte[] ToByteArray()
        {
            // An empty message is written as a single default record; the recursion runs once,
            // since that message has one record.
            if(this.Count == 0)
            {
                // There is an empty record
                NdefMessage ndefMessage = new NdefMessage{new NdefRecord()};
                return ndefMessage.ToByteArray();
            }
            byte[] message;

            using (MemoryStream octets = new MemoryStream())
            {
                for (int i = 0; i < this.Count; i++)
                {
                    NdefRecord record = this[i];

                    byte octet0 = (byte)record.TypeNameFormat;

                    // A single record gets both MB and ME.
                    if (i == 0)
                        octet0 |= 0x80;

                    if (i == this.Count - 1)
                        octet0 |= 0x40;

                    // Short form only below 255 bytes: a 254-byte payload gets length byte FE, a
                    // 255-byte one gets 00 00 00 FF. A null payload counts as short.
                    if (record.Payload == null || record.Payload.Length < 255)
                        octet0 |= 0x10;

                    if (record.Id != null && record.Id.Length > 0)
                        octet0 |= 0x08;

                    // No chunk flag is set here, so every record is written whole.
                    octets.WriteByte(octet0);

                    if (record.Type != null)
                        octets.WriteByte((byte)record.Type.Length);
                    else
                        octets.WriteByte((byte)0x00);

                    // A null payload is written as length 0 in the one-byte short form.
                    if (record.Payload == null)
                        octets.WriteByte((byte)0x00);
                    else
                        if ((octet0 & 0x10) != 0)
                            octets.WriteByte((byte)record.Payload.Length);
                        else
                        {
                            // Big-endian, matching the parser.
                            uint payloadLength = (uint)record.Payload.Length;
                            octets.WriteByte((byte)(payloadLength >> 24));
                            octets.WriteByte((byte)(payloadLength >> 16));
                            octets.WriteByte((byte)(payloadLength >> 8));
                            octets.WriteByte((byte)(payloadLength & (uint)0xFF));
                        }

                    // Field order matches FromByteArray: header, type length, payload length, ID
                    // length, then type, ID and payload.
                    if (record.Id != null && (octet0 & 0x08) != 0)
                        octets.WriteByte((byte)record.Id.Length);

                    if (record.Type != null && record.Type.Length > 0)
                        octets.Write(record.Type, 0, record.Type.Length);

                    if (record.Id != null && record.Id.Length > 0)
                        octets.Write(record.Id, 0, record.Id.Length);

                    if (record.Payload != null && record.Payload.Length > 0)
                        octets.Write(record.Payload, 0, record.Payload.Length);
                }
                message = octets.ToArray();
            }
            return message;
        }
    }
}
