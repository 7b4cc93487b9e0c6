/*
 * Drives a request-and-acknowledge flash protocol over a CommunicationPort and leaves the byte
 * transport to subclasses through SendData and ReceiveData. Every public command flushes the port,
 * builds a CommandHeader and hands it to a private Execute method. That method sends the header
 * sequence, then polls ReceiveData until a deadline and gathers the received chunks in a local
 * buffer. Replies are recognised by searching that buffer for three-word patterns, and each stage
 * reached is OR-ed into the FlashProtocolCommandResult flags that are returned. Program also
 * splits data into CRC-protected blocks and retries a block after a recovery handshake, while the
 * query commands decode fixed offsets after the acknowledgement. All calls run synchronously and
 * block the calling thread with Thread.Sleep while they wait.
 */
using Selvinex.Common;
using Selvinex.IO;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Selvinex.Flash
{
    /// <summary>
    /// Provides methods and members for defining a flash protocol.
    /// </summary>
    public abstract class FlashProtocol
    {
        /// <summary>
        /// Gets the communication port used for the protocol.
        /// </summary>
        public CommunicationPort Port { get; private set; }

        /// <summary>
        /// Gets the debug logger.
        /// </summary>
        protected DebugLogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlashProtocol"/> class using the specified <see cref="CommunicationPort"/>.
        /// </summary>
        /// <param name="port">The communication port used for the protocol.</param>
        protected FlashProtocol(CommunicationPort port)
        {
            this.logger = new DebugLogger(this);
            // Port can be set only here because its setter is private, so an instance stays bound
            // to one port for its whole lifetime.
            this.Port = port;
        }

        /// <summary>
        /// Sends the specified data to the target.
        /// </summary>
        /// <param name="data">The data bytes to send.</param>
        protected abstract void SendData(byte[] data);

        /// <summary>
        /// Receives data from the target.
        /// </summary>
        /// <param name="data">When this function returns, contains the bytes received from the target.</param>
        /// <returns><c>true</c> if any data was received; otherwise, <c>false</c>.</returns>
        protected abstract bool ReceiveData(out byte[] data);

        /// <summary>
        /// Reply words: every acknowledgement is matched as three 16-bit words. The first is a tag:
        /// 0x0000 for most commands, the block number for Program and 0xFFFF for Abort. The second
        /// is one of the three stage constants, and the third is COMMAND_SUCCESS or
        /// COMMAND_FAILURE.
        /// </summary>
        protected const ushort HEADER_TRANSMIT = 0x5F48;
        protected const ushort DATA_TRANSMIT = 0x5F44;
        protected const ushort FLASH_EXECUTION = 0x5F46;
        protected const ushort COMMAND_SUCCESS = 0x4B4F;
        protected const ushort COMMAND_FAILURE = 0x2121;

        /// <summary>
        /// Buffer.BlockCopy turns the words into bytes in the host's memory order (low byte first
        /// on little-endian machines), the same order BitConverter uses when the query methods
        /// decode fields. Three words give a 6-byte pattern, which is why callers skip to position
        /// + 6 to get past a matched acknowledgement. The method reports a match only when
        /// Bytes.Search gives a non-negative index.
        /// </summary>
        private bool FindPattern(byte[] data, out int index, params ushort[] values)
        {
            byte[] pattern = new byte[values.Length * 2];
            Buffer.BlockCopy(values, 0, pattern, 0, pattern.Length);
            index = Bytes.Search(data, pattern);
            return index >= 0;
        }

        /// <summary>
        /// Tries to resynchronise with the target after a failed block. It flushes the port, then
        /// sends the two bytes 0x12 0x34 every 10 ms until ReceiveData reports data or duration
        /// milliseconds pass. Program calls it with 5000 between retries and stops retrying a block
        /// when it returns false.
        /// </summary>
        private bool RecoverFromFailure(int duration)
        {
            Port.Flush();

            byte[] data;
            var end = DateTime.Now.AddMilliseconds(duration);

            // The loop body runs at least once, so the bytes are sent even when duration is zero.
            // ReceiveData is checked before the deadline, so a reply that arrives right at the
            // deadline still counts.
            do
            {
                this.SendData(new byte[] { 0x12, 0x34 });
                Thread.Sleep(10);
            }
            while (!ReceiveData(out data) && end > DateTime.Now);

            return data != null;
        }

        /// <summary>
        /// Executes the 'erase' command of the flash program.
        /// </summary>
        /// <param name="mask">The sector mask describing which parts should be erased.</param>
        /// <param name="count">The number of repetitions to be used if errors occur.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Erase(uint mask, ushort count)
        {
            // Flushing first drops leftover bytes from an earlier command, so acknowledgements
            // still queued in the port are not matched against this command's patterns.
            Port.Flush();

            // The timeout in milliseconds is 3000 per set bit in mask plus 10000, capped at 40000,
            // then multiplied by count. For example, mask 0x0000000F has 4 set bits, giving 4 ×
            // 3000 + 10000 = 22000 ms, and count 2 makes it 44000 ms; ten or more set bits hit the
            // cap. A count of 0 gives a zero timeout, so the header is sent but no reply is
            // awaited and NoResult comes back.
            return this.ExecuteErase(new CommandHeader(CommandHeaderFlashCode.Erase, 0x0000, mask, 0), Math.Min(Bytes.CountBits(BitConverter.GetBytes(mask)) * 3000 + 10000, 40000) * count);
        }

        /// <summary>
        /// Executes the 'erase' command of the flash program.
        /// </summary>
        /// <param name="mask">The sector mask describing which parts should be erased.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Erase(uint mask)
        {
            // With count 1 the erase wait is at most 40000 ms.
            return this.Erase(mask, 1);
        }

        /// <summary>
        /// Waits in two stages: first the header acknowledgement tagged 0x0000, then the
        /// flash-execution reply. If nothing at all arrives, the wait is abandoned after about 2
        /// seconds rather than the full duration. Once the header is acknowledged, only the overall
        /// duration ends the wait.
        /// </summary>
        private FlashProtocolCommandResult ExecuteErase(CommandHeader header, int duration)
        {
            var result = FlashProtocolCommandResult.NoResult;

            var end = DateTime.Now.AddMilliseconds(duration);
            var minimum = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    // Chunks are joined so that a pattern split across two reads is still found;
                    // the whole buffer is searched again on every pass.
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;
                        // Cutting the buffer just past the 6-byte acknowledgement means the length
                        // check below counts only bytes that arrived after it, and the same
                        // acknowledgement is not matched again on the next pass.
                        buffer = Bytes.Extract(buffer, position + 6, buffer.Length - position - 6);
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        // A header failure ends the command at once, so the flash stage is never
                        // awaited and the result is FeedbackReceipt | HeaderFailure.
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }

                    if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_SUCCESS))
                    {
                        return result |= FlashProtocolCommandResult.FlashSuccess;
                    }
                    else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.FlashFailure;
                    }

                    // After the header is acknowledged, six or more further bytes that match
                    // neither flash pattern end the wait early. The returned flags then stop at
                    // HeaderSuccess, without FlashSuccess or FlashFailure.
                    if (result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && buffer.Length >= 6)
                    {
                        break;
                    }
                }
                else
                {
                    // Silence is tolerated only up to the 2-second minimum while no header
                    // acknowledgement has arrived; empty reads otherwise sleep 100 ms.
                    if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && minimum < DateTime.Now)
                    {
                        break;
                    }

                    Thread.Sleep(100);
                }
            }

            // Reaching this line means the deadline or the silence limit ended the wait, so
            // FlashSuccess is never set on this path.
            return result;
        }

        /// <summary>
        /// Executes the 'program' command of the flash program.
        /// </summary>
        /// <param name="address">The flash address to start programing at.</param>
        /// <param name="data">The data bytes to be written onto the flash.</param>
        /// <param name="offset">The offset of the data inside the specified byte array.</param>
        /// <param name="length">The number of bytes to be programmed.</param>
        /// <param name="index">Sets the index of the first block to program and receives an updated index value.</param>
        /// <param name="count">The number of repetitions to be used if errors occur.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Program(uint address, byte[] data, int offset, int length, ref ushort index, ushort count)
        {
            Port.Flush();

            FlashProtocolCommandResult result;
            // restlength counts bytes not yet sent. length - restlength is the byte offset into
            // data, and half of it is the word offset from address.
            int restlength = length;

            // A zero length still makes one pass and sends a header with 0 words plus a 2-byte
            // CRC.
            do
            {
                // Blocks are at most 512 bytes, while addresses and header lengths are in 16-bit
                // words. For length 1200 the blocks are 512, 512 and 176 bytes, at address,
                // address + 256 and address + 512, with word counts 256, 256 and 88.
                int block = Math.Min(restlength, 512);
                var header = new CommandHeader(CommandHeaderFlashCode.Program, index, (uint)(address + (length - restlength) / 2), (ushort)(block / 2));

                // The block is sent with two extra bytes: the CRC16 of the block bytes, written in
                // BitConverter byte order right after the data.
                byte[] buffer = new byte[block + sizeof(ushort)];
                Buffer.BlockCopy(data, offset + (length - restlength), buffer, 0, block);
                Buffer.BlockCopy(BitConverter.GetBytes(Bytes.Crc16(buffer, 0, buffer.Length - sizeof(ushort))), 0, buffer, buffer.Length - sizeof(ushort), sizeof(ushort));

                int remaining = 0;

                // Each block gets up to five attempts of count × 5000 ms each, and
                // RecoverFromFailure must succeed between attempts. If recovery fails or the fifth
                // attempt fails, the last attempt's result is kept and the outer loop stops.
                do
                {
                    if ((result = this.ExecuteProgram(header, buffer, count * 5000)).HasFlag(FlashProtocolCommandResult.FlashSuccess))
                    {
                        break;
                    }
                }
                while (++remaining < 5 && this.RecoverFromFailure(5000));

                // index grows by one for every block attempted, including a block that finally
                // failed. On return it is one past the last block tried, so a caller can continue
                // numbering from it.
                index++;
                restlength -= block;
            }
            while (restlength > 0 && result.HasFlag(FlashProtocolCommandResult.FlashSuccess));

            // The result is the last block's, so FlashSuccess means every block succeeded.
            return result;
        }

        /// <summary>
        /// Executes the 'program' command of the flash program.
        /// </summary>
        /// <param name="address">The flash address to start programing at.</param>
        /// <param name="data">The data bytes to be written onto the flash.</param>
        /// <param name="offset">The offset of the data inside the specified byte array.</param>
        /// <param name="length">The number of bytes to be programmed.</param>
        /// <param name="index">Sets the index of the first block to program and receives an updated index value.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Program(uint address, byte[] data, int offset, int length, ref ushort index)
        {
            return this.Program(address, data, offset, length, ref index, 1);
        }

        /// <summary>
        /// Takes one block through three acknowledged stages: header, data and flash execution.
        /// Every reply must be tagged with header.Block, so replies for another block are not taken
        /// for this one. A failure reply at any stage returns at once with the flags gathered so
        /// far.
        /// </summary>
        private FlashProtocolCommandResult ExecuteProgram(CommandHeader header, byte[] data, int duration)
        {
            var result = FlashProtocolCommandResult.NoResult;

            var end = DateTime.Now.AddMilliseconds(duration);
            var minimum = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] source))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, source);

                    if (FindPattern(buffer, out int position, header.Block, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;
                        // This trim keeps the block data from being sent twice: without it, the
                        // same header acknowledgement would match again when the next chunk
                        // arrives.
                        buffer = Bytes.Extract(buffer, position + 6, buffer.Length - position - 6);

                        // Die Blockdaten erst senden, wenn die Headerbestätigung eingegangen ist
                        this.SendData(data);
                    }
                    else if (FindPattern(buffer, out position, header.Block, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }

                    if (FindPattern(buffer, out position, header.Block, DATA_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.DataSuccess;
                        // Trimming past the data acknowledgement leaves only later bytes to search
                        // for the flash-execution reply.
                        buffer = Bytes.Extract(buffer, position + 6, buffer.Length - position - 6);
                    }
                    else if (FindPattern(buffer, out position, header.Block, DATA_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.DataFailure;
                    }

                    if (FindPattern(buffer, out position, header.Block, FLASH_EXECUTION, COMMAND_SUCCESS))
                    {
                        return result |= FlashProtocolCommandResult.FlashSuccess;
                    }
                    else if (FindPattern(buffer, out position, header.Block, FLASH_EXECUTION, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.FlashFailure;
                    }
                }
                else
                {
                    // The 2-second silence limit applies only before any header or data
                    // acknowledgement; after either, only duration ends the wait. Empty reads
                    // sleep just 1 ms here, so replies are picked up with little delay.
                    if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && !result.HasFlag(FlashProtocolCommandResult.DataSuccess) && minimum < DateTime.Now)
                    {
                        break;
                    }

                    Thread.Sleep(1);
                }
            }

            // Reaching this line means a timeout, and the flags show how far the block got, for
            // example FeedbackReceipt | HeaderSuccess | DataSuccess without FlashSuccess.
            return result;
        }

        /// <summary>
        /// Executes the 'abort' command of the flash program.
        /// </summary>
        /// <param name="count">The number of repetitions to be used if errors occur.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Abort(ushort count)
        {
            Port.Flush();

            // Abort uses 0xFFFF as the block tag and 0xFFFFFFFF as the address, and waits 1000 ms
            // per count.
            return this.ExecuteAbort(new CommandHeader(CommandHeaderFlashCode.Abort, 0xFFFF, 0xFFFFFFFF, 0), 1000 * count);
        }

        /// <summary>
        /// Executes the 'abort' command of the flash program.
        /// </summary>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult Abort()
        {
            return this.Abort(1);
        }

        /// <summary>
        /// No success pattern is looked for, so the method always waits the whole duration unless a
        /// header failure tagged 0xFFFF arrives. A normal return therefore carries only
        /// FeedbackReceipt or NoResult.
        /// </summary>
        private FlashProtocolCommandResult ExecuteAbort(CommandHeader header, int duration)
        {
            FlashProtocolCommandResult result = FlashProtocolCommandResult.NoResult;

            var end = DateTime.Now.AddMilliseconds(duration);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] source))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, source);

                    if (FindPattern(buffer, out int position, 0xFFFF, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get memory' command of the flash program.
        /// </summary>
        /// <param name="address">The flash address to get memory from.</param>
        /// <param name="words">The number of words to read from the flash.</param>
        /// <param name="data">When this function returns, contains the data bytes read from the flash.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetMemory(uint address, ushort words, out byte[] data)
        {
            Port.Flush();

            return this.ExecuteGetMemory(new CommandHeader(CommandHeaderFlashCode.GetMemory, 0x0000, address, words), out data);
        }

        /// <summary>
        /// The wait is 4 ms per requested word plus 1000 ms, so 256 words give 2024 ms. The
        /// 2-second silence limit applies until the header is acknowledged.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetMemory(CommandHeader header, out byte[] data)
        {
            var result = FlashProtocolCommandResult.NoResult;

            data = null;

            var end = DateTime.Now.AddMilliseconds(header.Length * 4 + 1000);
            var minimum = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] source))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, source);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        // The whole frame must be present before it is decoded: the 6-byte
                        // acknowledgement, the echoed command code at +6, the data from +12 and a
                        // CRC word right after the data, 2 × words + 14 bytes in all. For words =
                        // 4 that is 22 bytes, with data at +12 to +19 and the CRC at +20; bytes +8
                        // to +11 are not read. Until then the loop keeps reading and finds the
                        // same acknowledgement again on each pass.
                        if (buffer.Length - position >= header.Length * 2 + 14 && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            data = Bytes.Extract(buffer, position + 12, header.Length * sizeof(ushort));

                            // A CRC mismatch returns without RequestSuccess, but data still holds the
                            // extracted bytes, so callers must test the flags rather than check
                            // data for null.
                            if (Bytes.Crc16(data) == BitConverter.ToUInt16(buffer, position + header.Length * sizeof(ushort) + 12))
                            {
                                return result |= FlashProtocolCommandResult.RequestSuccess;
                            }
                            else
                            {
                                return result;
                            }
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            // While the frame is incomplete, a flash-execution failure reply ends
                            // the read.
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    if (!result.HasFlag(FlashProtocolCommandResult.HeaderSuccess) && minimum < DateTime.Now)
                    {
                        break;
                    }

                    Thread.Sleep(100);
                }
            }

            // On this path data is still null, because a complete frame always returns earlier.
            return result;
        }

        /// <summary>
        /// Executes the 'get CPU type' command of the flash program.
        /// </summary>
        /// <param name="type">When this function returns, contains the CPU type value.</param>
        /// <param name="revision">When this function returns, contains the CPU revision value.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetCpuType(out ushort type, out ushort revision)
        {
            Port.Flush();

            return this.ExecuteGetCpuType(new CommandHeader(CommandHeaderFlashCode.GetCpuType, 0x0000, 0, 0), out type, out revision);
        }

        /// <summary>
        /// Needs 12 bytes from the acknowledgement: the command echo at +6, the processor type at
        /// +8 and the revision at +10. This query and the other fixed-size queries wait a flat 2
        /// seconds with no early exit on silence. A reply whose echo does not match is ignored
        /// until the deadline.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetCpuType(CommandHeader header, out ushort processor, out ushort revision)
        {
            var result = FlashProtocolCommandResult.NoResult;

            // Both outputs stay 0 unless RequestSuccess is set.
            processor = revision = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 0x0C && BitConverter.ToUInt16(buffer, position + 0x06) == (ushort)header.Command)
                        {
                            processor = BitConverter.ToUInt16(buffer, position + 0x08);
                            revision = BitConverter.ToUInt16(buffer, position + 0x0A);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get flash version' command of the selvinex algorithm.
        /// </summary>
        /// <param name="version">When this function returns, contains the flash version value.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetVersionSelvinex(out uint version)
        {
            Port.Flush();

            return this.ExecuteGetVersionSelvinex(new CommandHeader(CommandHeaderFlashCode.GetVersionSelvinex, 0x0000, 0, 0), out version);
        }

        /// <summary>
        /// Same frame as the CPU-type query, but bytes +8 to +11 are read as one 32-bit version.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetVersionSelvinex(CommandHeader header, out uint version)
        {
            var result = FlashProtocolCommandResult.NoResult;

            version = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 12 && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            version = BitConverter.ToUInt32(buffer, position + 8);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get flash version' command of the ti algorithm.
        /// </summary>
        /// <param name="version">When this function returns, contains the flash version value.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetVersionTi(out uint version)
        {
            Port.Flush();

            return this.ExecuteGetVersionTi(new CommandHeader(CommandHeaderFlashCode.GetVersionTi, 0x0000, 0, 0), out version);
        }

        /// <summary>
        /// Identical to ExecuteGetVersionSelvinex except for the command code in the header, which is
        /// also what the echo at +6 must match.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetVersionTi(CommandHeader header, out uint version)
        {
            var result = FlashProtocolCommandResult.NoResult;

            version = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 12 && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            version = BitConverter.ToUInt32(buffer, position + 8);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get hardware id' command of the flash program.
        /// </summary>
        /// <param name="id">When this function returns, contains the hardware id of the target.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetHardwareId(out ushort id)
        {
            Port.Flush();

            return this.ExecuteGetHardwareId(new CommandHeader(CommandHeaderFlashCode.GetHardwareId, 0x0000, 0, 0), out id);
        }

        /// <summary>
        /// Only the 16-bit id at +8 is decoded, yet the check still waits for 12 bytes, so bytes
        /// +10 and +11 must arrive before the id is returned.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetHardwareId(CommandHeader header, out ushort id)
        {
            var result = FlashProtocolCommandResult.NoResult;

            id = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 0x0C && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            id = BitConverter.ToUInt16(buffer, position + 8);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get cpu count' command of the flash program.
        /// </summary>
        /// <param name="count">When this function returns, contains the CPU count of the target.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetCpuCount(out ushort count)
        {
            Port.Flush();

            return this.ExecuteGetCpuCount(new CommandHeader(CommandHeaderFlashCode.GetCpuCount, 0x0000, 0, 0), out count);
        }

        /// <summary>
        /// Same 12-byte frame as the hardware-id query; the count is the 16-bit word at +8.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetCpuCount(CommandHeader header, out ushort count)
        {
            var result = FlashProtocolCommandResult.NoResult;

            count = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 0x0C && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            count = BitConverter.ToUInt16(buffer, position + 8);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the 'get build address' command of the flash program.
        /// </summary>
        /// <param name="address">When this function returns, contains the build address of the target.</param>
        /// <returns>A bit mask indicating the result of the command.</returns>
        public FlashProtocolCommandResult GetBuildAddress(out uint address)
        {
            Port.Flush();

            return this.ExecuteGetBuildAddress(new CommandHeader(CommandHeaderFlashCode.GetBuildAddress, 0x0000, 0, 0), out address);
        }

        /// <summary>
        /// The address fills bytes +8 to +11 of the 12-byte frame and is read as a 32-bit value in
        /// BitConverter byte order.
        /// </summary>
        private FlashProtocolCommandResult ExecuteGetBuildAddress(CommandHeader header, out uint address)
        {
            var result = FlashProtocolCommandResult.NoResult;

            address = 0;

            var end = DateTime.Now.AddSeconds(2);

            this.SendData(header.GetSequence());

            byte[] buffer = null;

            while (end > DateTime.Now)
            {
                if (this.ReceiveData(out byte[] data))
                {
                    result |= FlashProtocolCommandResult.FeedbackReceipt;
                    buffer = Bytes.Combine(buffer, data);

                    if (FindPattern(buffer, out int position, 0x0000, HEADER_TRANSMIT, COMMAND_SUCCESS))
                    {
                        result |= FlashProtocolCommandResult.HeaderSuccess;

                        if (buffer.Length - position >= 0x0C && BitConverter.ToUInt16(buffer, position + 6) == (ushort)header.Command)
                        {
                            address = BitConverter.ToUInt32(buffer, position + 8);

                            return result |= FlashProtocolCommandResult.RequestSuccess;
                        }
                        else if (FindPattern(buffer, out position, 0x0000, FLASH_EXECUTION, COMMAND_FAILURE))
                        {
                            return result |= FlashProtocolCommandResult.FlashFailure;
                        }
                    }
                    else if (FindPattern(buffer, out position, 0x0000, HEADER_TRANSMIT, COMMAND_FAILURE))
                    {
                        return result |= FlashProtocolCommandResult.HeaderFailure;
                    }
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }
    }
}
