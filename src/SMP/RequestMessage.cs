using System;

namespace Selvinex.SMP
{
    /// <summary>
    /// A request to one bus address; Processing gives the extra wait, in milliseconds, for slow
    /// commands.
    /// </summary>
    public class RequestMessage : ProtocolMessage
    {
        public RequestMessage(Byte address, SmpCmdCode command) :
            base(address, command, 0)
        {
        }

        public RequestMessage(Byte address, SmpCmdCode command, Byte[] data, int offset, int length) :
            base(address, command, data, offset, length)
        {
        }

        public RequestMessage(Byte address, SmpCmdCode command, Byte[] data) :
            this(address, command, data, 0, data.Length)
        {
        }

        /// <summary>
        /// Determines whether this message can trigger a specific response message.
        /// </summary>
        public bool CanTrigger(ResponseMessage response)
        {
            // A response from another address never matches, whatever its command.
            if (Address == response.Address)
            {
                if (Command == SmpCmdCode.CMD_FAST_STOP)
                {
                    // A fast stop can be answered by an error notification instead of an echo of
                    // its own command; both count as its reply.
                    if (response.Command == SmpCmdCode.CMD_ERROR && response is ErrorNotification)
                    {
                        // always answers with error message if motor is disabled (wrong password, too hot, not initialized...)
                        return true;
                    }
                }
                else if (Command == SmpCmdCode.CMD_HWTEST && Data.Length == 2 && BitConverter.ToUInt16(Data, 0) == (ushort)SmpTestCode.TEST_END)
                {
                    if (response.Command == SmpCmdCode.CMD_ERROR && response is ErrorNotification)
                    {
                        // always answers with error message if motor is disabled (never entered hardware test mode)
                        return true;
                    }
                }

                return Command == response.Command;
            }

            return false;
        }

        /// <summary>
        /// Extra time in milliseconds the module needs for this command; 0 means no allowance. The
        /// default falls through for unlisted tests and for test data shorter than two bytes.
        /// </summary>
        public int Processing
        {
            get
            {
                if (Command == SmpCmdCode.SET_CONFIG)
                {
                    return 500;
                }
                else if (Command == SmpCmdCode.GET_TEMPERATURE)
                {
                    return 200;
                }
                else if (Command == SmpCmdCode.CMD_DEFAULT)
                {
                    return 450;
                }
                else if (Command == SmpCmdCode.CMD_FLASH_MODE)
                {
                    return 4000;
                }
                else if (Command == SmpCmdCode.CMD_HWTEST && Data.Length >= 2)
                {
                    switch ((SmpTestCode)BitConverter.ToUInt16(Data, 0))
                    {
                        case SmpTestCode.CALIB_CURRENT: return 12000;
                        case SmpTestCode.COMMUTATION_TABLE: return 3000;
                        case SmpTestCode.FERRULE_RESISTOR: return 8000;
                        case SmpTestCode.INDUCTANCE: return 4000;
                        case SmpTestCode.TEST_ERASE_EEPROM: return 5000;
                        // Temperature test allowance is 10 times 35, which gives 350 ms.
                        case SmpTestCode.TEST_TEMPERATURE: return 10 * 35;
                    }
                }

                return 0;
            }
        }
    }
}
