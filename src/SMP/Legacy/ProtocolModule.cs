/*
 * Identifies a module at an address and then exchanges request and reply messages with it through
 * the shared ProtocolSocket. Initialize runs a fixed query sequence and returns a subclass chosen
 * from the reply and the firmware identifier. Execute is the base for most commands: it sends one
 * request, throws on no reply or on an error reply, and can also check the reply length. Await and
 * Ping only wait for any message from the address. State, user-level and hardware-test commands
 * build on Execute.
 */
using System;
using System.Text;
using Selvinex.Common;
using Selvinex.Flash;

namespace Selvinex.SMP.Legacy
{
    public abstract class ProtocolModule
    {
        /// <summary>
        /// Message templates filled with the address, the command and, where needed, an error code,
        /// a length or a firmware identifier.
        /// </summary>
        protected static readonly LocalizerText TEXT_NO_RESPONSE = ("Module {0} does not respond {1}!", "Modul {0} antwortet {1} nicht!");
        protected static readonly LocalizerText TEXT_ERROR_RESPONSE = ("Module {0} responds {1} with {2}!", "Modul {0} antwortet {1} mit {2}!");
        protected static readonly LocalizerText TEXT_NOT_PROTOCOL_COMPLIANT = ("Module {0} responds {1} not SMP compliant!", "Modul {0} antwortet {1} nicht SMP konform!");
        protected static readonly LocalizerText TEXT_WRONG_LENGTH = ("Module {0} responds {1} with the wrong length {2}!", "Modul {0} antwortet {1} mit der falschen Länge {2}!");
        protected static readonly LocalizerText TEXT_NOT_SUPPORTED = ("Module {0} with the firmware {1} is not supported!", "Modul {0} mit der Firmware {1} wird nicht unterstützt!");
        protected static readonly LocalizerText TEXT_WRONG_IDENTIFICATION = ("Module {0} sends a wrong identification!", "Modul {0} sendet eine falsche Kennung!");
        protected static readonly LocalizerText TEXT_NO_MESSAGE = ("Module {0} does not answer!", "Modul {0} meldet sich nicht!");

        public byte Address { get; private set; }
        public ProtocolSocket Socket { get; private set; }

        public ProtocolModuleSummary Summary { get; protected set; }
        public abstract ProtocolModuleSummary RefreshSummary();

        protected ProtocolModule(byte address, ProtocolSocket socket, ProtocolModuleSummary summary)
        {
            Address = address;
            Socket = socket;
            Summary = summary;
        }

        public static ProtocolModule Initialize(byte address, ProtocolSocket socket)
        {
            // *** Mute module ***
            var request = new RequestMessage(address, SmpCmdCode.GET_STATE);
            // Short-circuiting stops at the first query that gets no reply, and `request` has
            // already been reassigned to that command, so the exception at the end names the
            // command that failed. For the first two queries only the arrival of a reply matters,
            // not its content.
            if(socket.Query(request, out var response) &&
               socket.Query(request = new RequestMessage(address, SmpCmdCode.CMD_FAST_STOP), out response) &&
               socket.Query(request = new RequestMessage(address, SmpCmdCode.GET_CONFIG), out response))
            {
                // *** Known configuration ***
                if(response is ModuleInfo)
                {
                    var summary = new ProtocolModuleSummary(response as ModuleInfo);
                    switch(InfoView.ParseBoardType(summary.FirmwareIdentifier))
                    {
                        // *** PTA module ***
                        case InfoViewBoardType.Pta:
                            // The second GET_CONFIG carries the section byte and must return the
                            // configuration block plus one extra byte; parsing starts at offset 1
                            // so that byte is skipped.
                            if(socket.Query(request = new RequestMessage(address, SmpCmdCode.GET_CONFIG, new byte[] { (byte)SmpParamList.SECT_CONFIG }), out response))
                            {
                                if(response is ErrorNotification)
                                {
                                    throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, request.Address, request.Command, (response as ErrorNotification).Error));
                                }
                                if(response.Data.Length == PtaConfiguration.DATA_LENGTH + 1)
                                {
                                    return new PtaModule(address, socket, summary, PtaConfiguration.Create(response.Data, 1));
                                }
                                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_LENGTH, request.Address, request.Command, response.Data.Length));
                            }
                            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, request.Address, request.Command));
                        default:
                            throw new ErrorInfo(Localizer.GetString(TEXT_NOT_SUPPORTED, address, summary.FirmwareIdentifier));
                    }
                }
                // *** Unknown configuration ***
                if((response is ErrorNotification) && ((response as ErrorNotification).Error == SmpErrorCode.INFO_UNKNOWN_COMMAND || (response as ErrorNotification).Error == SmpErrorCode.INFO_WRONG_PARAMETER))
                {
                    var module = new RobustModule(address, socket, new ProtocolModuleSummary());
                    module.RefreshSummary();
                    return module;
                }
                // *** Wrong configuration ***
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_IDENTIFICATION, request.Address));
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, request.Address, request.Command));
        }

        public void Send(SmpCmdCode command, byte[] request)
        {
            Socket.Send(new RequestMessage(Address, command, request));
        }
        public void Send(SmpCmdCode command)
        {
            Socket.Send(new RequestMessage(Address, command));
        }

        /// <summary>
        /// An error reply is passed through, with its Data, in only two cases: CMD_FAST_STOP, and
        /// CMD_HWTEST whose request is exactly two bytes reading 0xFFFF. Every other error reply
        /// throws.
        /// </summary>
        public byte[] Execute(SmpCmdCode command, byte[] request)
        {
            if(Socket.Query(new RequestMessage(Address, command, request), out var response))
            {
                if(response is ErrorNotification && command != SmpCmdCode.CMD_FAST_STOP && (command != SmpCmdCode.CMD_HWTEST || request.Length != 2 || BitConverter.ToUInt16(request, 0) != 0xFFFF))
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, command, (response as ErrorNotification).Error));
                }
                return response.Data;
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, command));
        }
        public byte[] Execute(SmpCmdCode command)
        {
            return Execute(command, new byte[0]);
        }

        /// <summary>
        /// `response` is the exact payload length expected. Because it is a byte, a length check
        /// can only be made for payloads of up to 255 bytes.
        /// </summary>
        public byte[] Execute(SmpCmdCode command, byte[] request, byte response)
        {
            var bytes = Execute(command, request);
            if(bytes.Length == response)
            {
                return bytes;
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_LENGTH, Address, command, bytes.Length));
        }
        public byte[] Execute(SmpCmdCode command, byte response)
        {
            return Execute(command, new byte[0], response);
        }

        /// <summary>
        /// Polls the socket until any message arrives from this address or `duration` milliseconds
        /// pass. Messages from other addresses are read and dropped. Because the loop is do-while,
        /// there is at least one receive attempt even when the duration is zero or negative.
        /// </summary>
        public void Await(Int32 duration)
        {
            var endtime = DateTime.Now.AddMilliseconds(duration);
            do
            {
                if(Socket.Receive(out var response))
                {
                    if(response.Address == Address)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(0);
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            while(endtime > DateTime.Now);
            throw new ErrorInfo(Localizer.GetString(TEXT_NO_MESSAGE, Address));
        }

        /// <summary>
        /// Resends UNKNOWN_COMMAND_00 every 200 ms and returns on the first message from this
        /// address. For example, a duration of 1000 allows about five sends before it throws.
        /// </summary>
        public void Ping(Int32 duration)
        {
            var endtime = DateTime.Now.AddMilliseconds(duration);
            do
            {
                Socket.Send(new RequestMessage(Address, SmpCmdCode.UNKNOWN_COMMAND_00));
                var starttime = DateTime.Now.AddMilliseconds(200);
                // Both deadlines bound the inner loop, so the last window is cut short at the
                // overall end time.
                while(endtime > DateTime.Now && starttime > DateTime.Now)
                {
                    if(Socket.Receive(out var response))
                    {
                        if(response.Address == Address)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(0);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }

            }
            while(endtime > DateTime.Now);
            throw new ErrorInfo(Localizer.GetString(TEXT_NO_MESSAGE, Address));
        }

        // *** System commands ***
        public void GetState(out SmpStateFlags state, out SmpErrorCode error)
        {
            // The request is five zero bytes and the reply must be exactly two bytes: the state
            // flags, then the error code.
            var response = Execute(SmpCmdCode.GET_STATE, new byte[5], 2);
            state = (SmpStateFlags)response[0];
            error = (SmpErrorCode)response[1];
        }
        public void ChangeUser(byte[] password, out SmpUserType user)
        {
            // The reply must be three bytes, and the user level is read from the third.
            var response = Execute(SmpCmdCode.CHANGE_USER, password, 3);
            user = (SmpUserType)response[2];
        }
        public void ChangeUser(string password, out SmpUserType user)
        {
            // ASCII encoding turns characters outside ASCII into '?', so such passwords are sent
            // altered.
            ChangeUser(Encoding.ASCII.GetBytes(password), out user);
        }
        public SmpUserType ChangeUser(byte[] password)
        {
            ChangeUser(password, out var user);
            return user;
        }
        public SmpUserType ChangeUser(string password)
        {
            return ChangeUser(Encoding.ASCII.GetBytes(password));
        }

        public byte[] HardwareTest(SmpTestCode code, byte[] parameters, byte response)
        {
            // The request is the test code as two bytes in host byte order (little-endian on .NET
            // Framework), followed by the parameters. The reply must be the requested payload
            // length plus two bytes. For example, a payload of 4 means a 6-byte reply.
            var bytes = Execute(SmpCmdCode.CMD_HWTEST, Bytes.Combine(BitConverter.GetBytes((UInt16)code), parameters), (byte)(response + 2));
            // The next-to-last reply byte must match the test code. Otherwise the mismatching byte
            // is reported as the code the module answered with.
            if(bytes[bytes.Length - 2] == (UInt16)code)
            {
                return Bytes.Extract(bytes, response);
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, code, (SmpTestCode)bytes[bytes.Length - 2]));
        }
        public byte[] HardwareTest(SmpTestCode code, byte response)
        {
            return HardwareTest(code, new byte[0], response);
        }
        public void HardwareTest(SmpTestCode code)
        {
            // TEST_END goes straight to Execute, so no reply length or echoed code is checked.
            // Every other code expects a two-byte payload.
            if(code == SmpTestCode.TEST_END)
            {
                Execute(SmpCmdCode.CMD_HWTEST, BitConverter.GetBytes((UInt16)code));
            }
            else
            {
                HardwareTest(code, 2);
            }
        }
    }
}
