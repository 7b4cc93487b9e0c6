using System;
using System.Linq;
using System.Text;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.Flash
{
    public abstract class FlashProtocol
    {
        protected const UInt16 HEADER_TRANSMIT = 0x5F48;
        protected const UInt16 DATA_TRANSMIT = 0x5F44;
        protected const UInt16 FLASH_EXECUTION = 0x5F46;
        protected const UInt16 COMMAND_SUCCESS = 0x4B4F;
        protected const UInt16 COMMAND_FAILURE = 0x2121;

        protected DebugLogger logger;

        public CommunicationPort Port { get; private set; }

        protected FlashProtocol(CommunicationPort port)
        {
            logger = new DebugLogger(this);
            Port = port;
        }

        protected abstract void SendData(byte[] data);
        protected abstract bool ReceiveData(out byte[] data);

        /// <summary>
        /// Builds the byte pattern by copying the UInt16 values in machine order, so on a
        /// little-endian host 0x5F48 is searched as 0x48 0x5F. The first value is the block index
        /// echoed by the bootloader, so each pattern is 6 bytes for three values.
        /// </summary>
        private bool FindPattern(byte[] data, out int index, params UInt16[] values)
        {
            // Convert pattern values to byte array
            byte[] pattern = new byte[values.Length * 2];
            // BlockCopy counts bytes, not elements, hence pattern.Length (values.Length * 2) as
            // the byte count.
            Buffer.BlockCopy(values, 0, pattern, 0, pattern.Length);

            index = Bytes.Search(data, pattern);

            // Bytes.Search gives a negative index when the pattern is absent; a null or too short
            // buffer is left to Bytes.Search.
            return index >= 0;
        }

        /// <summary>
        /// Sends filler bytes until the bootloader answers or the duration in milliseconds runs
        /// out. Returns true only if something was received, which lets Program retry the block.
        /// </summary>
        private bool RecoverFromFailure(int duration)
        {
            // Flush the input buffer to abort any further reception of data
            Port.Flush();

            byte[] data;
            // Despite the name, this is the end of the recovery window, not its start.
            DateTime begin = DateTime.Now.AddMilliseconds(duration);
            do
            {
                // Send any character (which is not DC1)
                SendData(new byte[] { 0x12, 0x34 });

                // Wait for transmission of the character
                Thread.Sleep(10);
            }
            while (ReceiveData(out data) == false && begin > DateTime.Now);

            // data is the last ReceiveData output; if the loop ended on timeout this depends on
            // ReceiveData leaving data null when it fails.
            return data != null;
        }

        /// <summary>
        /// Erases the sectors selected by the bit mask. The timeout is 3 s per set bit plus 10 s,
        /// capped at 40 s, then multiplied by count. For example, a mask with 4 bits set gives
        /// 4*3000+10000 = 22000 ms, and count 2 gives 44000 ms.
        /// </summary>
        public FlashProtocolCommandResult Erase(UInt32 mask, UInt16 count)
        {
            Port.Flush();

            // The cap applies before multiplying by count, so count scales the timeout past 40 s.
            // The mask is counted bit by bit over its four bytes.
            FlashProtocolCommandResult result = ExecuteErase(new CommandHeader(CommandHeaderFlashCode.Erase, 0, mask, 0), Math.Min(Bytes.CountBits(BitConverter.GetBytes(mask)) * 3000 + 10000, 40000) * count);

            return result;
        }

        public FlashProtocolCommandResult Erase(UInt32 mask)
        {
            return Erase(mask, 1);
        }

        /// <summary>
        /// Waits for the header acknowledge and then the flash execution reply. A header failure or
        /// flash result ends the wait at once. Without any header acknowledge, it gives up after 2
        /// s even if duration is longer.
        /// </summary>
        private FlashProtocolCommandResult ExecuteErase(CommandHeader header, int duration)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;

            // Calculate begin of transfer timeout
            DateTime commandBeginTime = DateTime.Now.AddSeconds(2); // Abort command after 2 second if no reaction to header
            // duration shorter than 2 s makes this the earlier limit, so the header timeout never
            // takes effect.
            DateTime commandEndTime = DateTime.Now.AddMilliseconds(duration);

            // Send header (at least one additional block)
            SendData(header.GetSequence());

            byte[] data;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of the complete response
            while (commandEndTime > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out data))
                {
                    // Set on any received bytes, even if they match no pattern, so callers can
                    // tell a silent device from a garbled reply.
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, data);

                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        // Command was acknowledged correctlly by bootloader
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Remove acknowledge string from buffer
                        buffer = Bytes.Extract(buffer, index + 6, buffer.Length - index - 6);
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        // Command was not properlly understood by bootloader (not even transmitted correctlly)
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }

                    // Checked on the same pass after the header acknowledge is removed, so a reply
                    // with both acknowledges in one read is handled.
                    if (FindPattern(buffer, out index, 0, FLASH_EXECUTION, COMMAND_SUCCESS))
                    {
                        return result | FlashProtocolCommandResult.FlashSuccess;
                    }
                    if (FindPattern(buffer, out index, 0, FLASH_EXECUTION, COMMAND_FAILURE))
                    {
                        return result | FlashProtocolCommandResult.FlashFailure;
                    }

                    // End when header was acknowledged and we received 6 bytes
                    if (result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && buffer.Length >= 6)
                    {
                        break;
                    }
                }

                // Check for header receipt time-out
                else if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && commandBeginTime < DateTime.Now)
                {
                    break;
                }

                // Check more frequently when we did something
                else
                {
                    // Only reached after the 2 s header window or once the header is acknowledged.
                    // Polling slows to 100 ms, because erase takes seconds.
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes length bytes from data at offset in blocks of up to 512 bytes. Each block carries
        /// a CRC16 trailer and gets up to 5 attempts. index is the running block number echoed by
        /// the bootloader and rises by one per block even when the block fails. Stops at the first
        /// block that does not report FlashSuccess.
        /// </summary>
        public FlashProtocolCommandResult Program(UInt32 address, byte[] data, int offset, int length, ref UInt16 index, UInt16 count)
        {
            Port.Flush();

            FlashProtocolCommandResult result;

            int reservoir = length;
            do
            {
                // Block size is in bytes; the header counts 16-bit words, so block / 2 words. An
                // odd length leaves the last byte out of the word count.
                int block = Math.Min(reservoir, 512);

                // Address is in words: the byte offset into the image is halved. For example, the
                // second 512-byte block goes to address + 256.
                CommandHeader command = new CommandHeader(CommandHeaderFlashCode.Program, index, address + (uint)(length - reservoir) / 2, (UInt16)(block / 2));

                // Two extra bytes hold the CRC16 over the payload, appended in machine byte order.
                byte[] pgntData = new byte[block + 2];
                Buffer.BlockCopy(data, offset + length - reservoir, pgntData, 0, block);
                Buffer.BlockCopy(BitConverter.GetBytes(Bytes.Crc16(pgntData, 0, (pgntData.Length - 2))), 0, pgntData, pgntData.Length - 2, 2);

                int attempt = 0;
                do
                {
                    // Per-attempt timeout is 5 s times count. A retry resends the same header and
                    // index, so the bootloader sees the same block number again.
                    result = ExecuteProgram(command, pgntData, count * 5000);

                    if (result.HasFlag(FlashProtocolCommandResult.FlashSuccess))
                    {
                        break;
                    }
                }
                while (++attempt < 5 && RecoverFromFailure(5000));

                // Advances even after the last attempt fails, so the caller's index is past the
                // failed block.
                index++;

                // Decrease reservoir
                reservoir -= block;
            }
            while (reservoir > 0 && result.HasFlag(FlashProtocolCommandResult.FlashSuccess));

            return result;
        }

        public FlashProtocolCommandResult Program(UInt32 address, byte[] data, int offset, int length, ref UInt16 index)
        {
            return Program(address, data, offset, length, ref index, 1);
        }

        /// <summary>
        /// Sends the header, sends the payload only after the header acknowledge for this block
        /// index, then waits for the data acknowledge and the flash execution reply. A checksum
        /// failure of header or data returns at once.
        /// </summary>
        private FlashProtocolCommandResult ExecuteProgram(CommandHeader header, byte[] data, int duration)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;

            // Calculate begin of transfer timeout
            DateTime commandEndTime = DateTime.Now.AddMilliseconds(duration);
            // Header window of 2 s. It is skipped once either the header or the data has been
            // acknowledged, so then only duration bounds the wait.
            DateTime commandBeginTime = DateTime.Now.AddSeconds(2); // Abort command after 2 second if no reaction to header

            // Send header (at least one additional block)
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;

            // Loop to wait for the reception of the complete response
            while (commandEndTime > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);

                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, header.Block, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        // Command was acknowledged correctlly by bootloader
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Remove acknowledge string from buffer
                        buffer = Bytes.Extract(buffer, index + 6, buffer.Length - index - 6);

                        // Transmit data
                        SendData(data);
                    }
                    else if (FindPattern(buffer, out index, header.Block, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        // Command was not properlly understood by bootloader (not even transmitted correctlly)
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }

                    if (FindPattern(buffer, out index, header.Block, DATA_TRANSMIT, COMMAND_SUCCESS))
                    {
                        // Command was acknowledged correctlly by bootloader
                        result |= FlashProtocolCommandResult.DataSuccess;

                        // Remove acknowledge string from buffer
                        buffer = Bytes.Extract(buffer, index + 6, buffer.Length - index - 6);
                    }
                    else if (FindPattern(buffer, out index, header.Block, DATA_TRANSMIT, COMMAND_FAILURE))
                    {
                        // Command was not properlly understood by bootloader (not even transmitted correctlly)
                        return result | FlashProtocolCommandResult.DataChecksumFail;
                    }

                    if (FindPattern(buffer, out index, header.Block, FLASH_EXECUTION, COMMAND_SUCCESS))
                    {
                        return result | FlashProtocolCommandResult.FlashSuccess;
                    }
                    if (FindPattern(buffer, out index, header.Block, FLASH_EXECUTION, COMMAND_FAILURE))
                    {
                        return result | FlashProtocolCommandResult.FlashFailure;
                    }
                }
                // Check for header and data receipt time-out
                else if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && !result.HasFlag(FlashProtocolCommandResult.DataSuccess) && commandBeginTime < DateTime.Now)
                {
                    break;
                }

                // Check more frequently when we did something
                else
                {
                    // 1 ms polling keeps the data handshake quick, since this runs once per
                    // 512-byte block.
                    Thread.Sleep(1);
                }
            }

            return result;
        }

        /// <summary>
        /// Sends an abort with block 0xFFFF and address 0xFFFFFFFF. There is no success pattern; it
        /// always waits the full 1 s times count unless a header checksum failure arrives.
        /// </summary>
        public FlashProtocolCommandResult Abort(UInt16 count)
        {
            Port.Flush();

            // Block 0xFFFF here must match the 0xFFFF searched in ExecuteAbort's failure pattern.
            FlashProtocolCommandResult result = ExecuteAbort(new CommandHeader(CommandHeaderFlashCode.Abort, 0xFFFF, 0xFFFFFFFF, 0), 1000 * count);

            return result;
        }

        public FlashProtocolCommandResult Abort()
        {
            return Abort(1);
        }

        private FlashProtocolCommandResult ExecuteAbort(CommandHeader header, int duration)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddMilliseconds(duration);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;

            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);

                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0xFFFF, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        // Command was not properlly understood by bootloader (not even transmitted correctlly)
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads words 16-bit words from address. data is null unless the full reply arrived with a
        /// matching command echo.
        /// </summary>
        public FlashProtocolCommandResult GetMemory(UInt32 address, UInt16 words, out byte[] data)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetMemory(new CommandHeader(CommandHeaderFlashCode.GetMemory, 0, address, words), out data);

            return result;
        }

        /// <summary>
        /// Reply layout after the header acknowledge at index: command echo at +6, payload at +12
        /// of words*2 bytes, CRC16 after it. That makes words*2 + 14 bytes from index.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetMemory(CommandHeader header, out byte[] data)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            data = null;

            // Calculate begin of transfer timeout
            DateTime commandBeginTime = DateTime.Now.AddSeconds(2); // Abort command after 2 second if no reaction to header
            // Timeout grows with the read size: 4 ms per word plus 1 s. For example, 1000 words
            // gives 5 s.
            DateTime commandEndTime = DateTime.Now.AddMilliseconds(header.Length * 4 + 1000); // Abort after timeout

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (commandEndTime > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result (with failed data checksum)
                        if (buffer.Length - index >= (header.Length * 2 + 14) && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            // data is set before the CRC check, so the caller gets the bytes even
                            // when the result lacks DataChecksumSuccess.
                            data = Bytes.Extract(buffer, index + 12, header.Length * 2);

                            // The CRC is read at index + words*2 + 12, right after the payload.
                            if (Bytes.Crc16(data) == BitConverter.ToUInt16(buffer, index + header.Length * 2 + 12))
                            {
                                return result | FlashProtocolCommandResult.DataChecksumSuccess;
                            }
                            else
                            {
                                return result;
                            }
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        // Bootloader notified about a communication problem during command header transfer
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check for header and data receipt time-out
                else if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && commandBeginTime < DateTime.Now)
                {
                    break;
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        public FlashProtocolCommandResult GetCpuType(out UInt16 type, out UInt16 revision)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetCpuType(new CommandHeader(CommandHeaderFlashCode.GetCpuType, 0, 0, 0), out type, out revision);

            return result;
        }

        /// <summary>
        /// Expects at least 12 bytes from the header acknowledge: command echo at +6, processor
        /// type at +8, revision at +10. There is no checksum on this reply; DataChecksumSuccess
        /// only marks a complete reply with the right command echo.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetCpuType(CommandHeader header, out UInt16 processor, out UInt16 revision)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            processor = revision = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            processor = BitConverter.ToUInt16(buffer, index + 8);
                            revision = BitConverter.ToUInt16(buffer, index + 10);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Same reply layout as GetCpuType, with a 32-bit version at +8.
        /// </summary>
        public FlashProtocolCommandResult GetVersionSelvinex(out UInt32 version)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetVersionSelvinex(new CommandHeader(CommandHeaderFlashCode.GetVersionSelvinex, 0, 0, 0), out version);

            return result;
        }

        private FlashProtocolCommandResult ExecuteGetVersionSelvinex(CommandHeader header, out UInt32 version)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            version = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            version = BitConverter.ToUInt32(buffer, index + 8);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Same reply layout as GetVersionSelvinex, with a 32-bit version at +8.
        /// </summary>
        public FlashProtocolCommandResult GetVersionTi(out UInt32 version)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetVersionTi(new CommandHeader(CommandHeaderFlashCode.GetVersionTi, 0, 0, 0), out version);

            return result;
        }

        private FlashProtocolCommandResult ExecuteGetVersionTi(CommandHeader header, out UInt32 version)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            version = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            version = BitConverter.ToUInt32(buffer, index + 8);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Same reply layout as GetCpuType, with a 16-bit id at +8.
        /// </summary>
        public FlashProtocolCommandResult GetHardwareId(out UInt16 id)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetHardwareId(new CommandHeader(CommandHeaderFlashCode.GetHardwareId, 0, 0, 0), out id);

            return result;
        }

        private FlashProtocolCommandResult ExecuteGetHardwareId(CommandHeader header, out UInt16 id)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            id = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            id = BitConverter.ToUInt16(buffer, index + 8);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Same reply layout as GetCpuType, with a 16-bit count at +8.
        /// </summary>
        public FlashProtocolCommandResult GetCpuCount(out UInt16 count)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetCpuCount(new CommandHeader(CommandHeaderFlashCode.GetCpuCount, 0, 0, 0), out count);

            return result;
        }

        private FlashProtocolCommandResult ExecuteGetCpuCount(CommandHeader header, out UInt16 count)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            count = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            count = BitConverter.ToUInt16(buffer, index + 8);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Same reply layout as GetVersionSelvinex, with a 32-bit address at +8.
        /// </summary>
        public FlashProtocolCommandResult GetBuildAddress(out UInt32 address)
        {
            Port.Flush();

            FlashProtocolCommandResult result = ExecuteGetBuildAddress(new CommandHeader(CommandHeaderFlashCode.GetBuildAddress, 0, 0, 0), out address);

            return result;
        }

        private FlashProtocolCommandResult ExecuteGetBuildAddress(CommandHeader header, out UInt32 address)
        {
            // Result default
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;
            address = 0;

            // Calculate begin of transfer timeout
            DateTime deadline = DateTime.Now.AddSeconds(2);

            // Send header
            SendData(header.GetSequence());

            byte[] feedback;
            byte[] buffer = null;
            int index;


            // Loop to wait for the reception of a complete response
            while (deadline > DateTime.Now)
            {
                // Try to receive data
                if (ReceiveData(out feedback))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;

                    // Received some data - append to receive buffer
                    buffer = Bytes.Combine(buffer, feedback);


                    // Check for typical feedback strings
                    if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // Return result
                        if (buffer.Length - index >= 12 && BitConverter.ToUInt16(buffer, index + 6) == (UInt16)header.Command)
                        {
                            address = BitConverter.ToUInt32(buffer, index + 8);

                            return result | FlashProtocolCommandResult.DataChecksumSuccess;
                        }
                        else if (FindPattern(buffer, out index, 0, 0x5F46, 0x2121)) // Flash execution fail
                        {
                            return result | FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out index, 0, HEADER_TRANSMIT, COMMAND_FAILURE)) // Command header fail
                    {
                        return result | FlashProtocolCommandResult.HeaderChecksumFail;
                    }
                }

                // Check more frequently when we did something
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }
    }
}
