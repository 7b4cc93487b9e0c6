using Selvinex.Common;
using System;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Base of legacy modules: holds the bus address, socket and identity summary, and wraps
    /// request and reply handling.
    /// </summary>
    public abstract class ProtocolModule
    {
        public Byte Address
        {
            get;
            private set;
        }

        public ProtocolSocket Socket
        {
            get;
            private set;
        }

        public ProtocolModuleSummary Summary
        {
            get;
            protected set;
        }

        protected ProtocolModule(Byte address, ProtocolSocket socket, ProtocolModuleSummary summary)
        {
            Address = address;
            Socket = socket;
            Summary = summary;
        }





        #region Static

        /// <summary>
        /// Probes a module and picks its handler: GET_STATE, CMD_FAST_STOP and GET_CONFIG run in
        /// order and stop at the first that gets no reply; request then names that failing command
        /// in the error.
        /// </summary>
        public static ProtocolModule Initialize(Byte address, ProtocolSocket socket)
        {
            RequestMessage request;
            ResponseMessage response;

            if (!socket.Query(request = new RequestMessage(address, SmpCmdCode.GET_STATE), out response) ||
                !socket.Query(request = new RequestMessage(address, SmpCmdCode.CMD_FAST_STOP), out response) ||
                !socket.Query(request = new RequestMessage(address, SmpCmdCode.GET_CONFIG), out response))
            {
                throw new ErrorInfo
                (
                    Localizer.GetString(ProtocolModuleErrorCode.NoResponse, request.Address, request.Command)
                );
            }
            else if (response is ErrorNotification)
            {
                // These two error codes mark old firmware, which gets a RobustModule built with an
                // empty summary and then filled by RefreshSummary.
                if ((response as ErrorNotification).Error == SmpErrorCode.INFO_UNKNOWN_COMMAND ||
                    (response as ErrorNotification).Error == SmpErrorCode.INFO_WRONG_PARAMETER)
                {
                    // old firmware => wait for transmissions
                    RobustModule module = new RobustModule(address, socket, default(ProtocolModuleSummary));

                    module.RefreshSummary();

                    return module;
                }
            }
            else if (response is ModuleInfo)
            {
                ProtocolModuleSummary summary = new ProtocolModuleSummary(response as ModuleInfo);

                // Of the new-firmware boards, only PTA is accepted; any other board type raises
                // NotSupported.
                if (Flash.InfoView.ParseBoardType(summary.FirmwareIdentifier) == Flash.InfoViewBoardType.Pta)
                {
                    // PTA protocol port card
                    if (!socket.Query(request = new RequestMessage(address, SmpCmdCode.GET_CONFIG, new byte[] { 254 /* configuration version */}), out response))
                    {
                        // no response and no error flags...
                        throw new ErrorInfo
                        (
                            Localizer.GetString(ProtocolModuleErrorCode.NoResponse, request.Address, request.Command)
                        );
                    }
                    else if (response is ErrorNotification)
                    {
                        throw new ErrorInfo
                        (
                            Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, request.Address, request.Command, (response as ErrorNotification).Error)
                        );
                    }
                    else if (response.Data.Length == PtaConfiguration.DATA_LENGTH + 1 /* configuration version */)
                    {
                        // The first response byte is the configuration version, so the reply must
                        // be DATA_LENGTH + 1 long and parsing starts at offset 1.
                        return new PtaModule(address, socket, summary, PtaConfiguration.Create(response.Data, 1 /* skip configuration version */));
                    }
                    else
                    {
                        throw new ErrorInfo
                        (
                            Localizer.GetString(ProtocolModuleErrorCode.WrongLength, request.Address, request.Command, response.Data.Length)
                        );
                    }
                }
                else
                {
                    throw new ErrorInfo
                    (
                        Localizer.GetString(ProtocolModuleErrorCode.NotSupported, address, summary.FirmwareIdentifier)
                    );
                }
            }

            // Reached by an error code other than the two old-firmware ones, or by a reply that is
            // neither error nor ModuleInfo.
            throw new ErrorInfo
            (
                Localizer.GetString(ProtocolModuleErrorCode.WrongIdentification, request.Address)
            );
        }





        #region Overloads

        /// <summary>
        /// Sends a request to a module without waiting for a response.
        /// </summary>
        public void Send(SmpCmdCode command, Byte[] request)
        {
            Socket.Send(new RequestMessage(Address, command, request));
        }

        /// <summary>
        /// Sends a request to a module without waiting for a response.
        /// </summary>
        public void Send(SmpCmdCode command)
        {
            Socket.Send(new RequestMessage(Address, command));
        }

        /// <summary>
        /// Sends a request to a module and waits until the response has been received.
        /// </summary>
        /// <exception cref="Selvinex.Common.ErrorInfo">If the attempt times out.</exception>
        public Byte[] Execute(SmpCmdCode command, Byte[] request)
        {
            ResponseMessage response;

            if (!Socket.Query(new RequestMessage(Address, command, request), out response))
            {
                // no response and no error flags...
                throw new ErrorInfo
                (
                    Localizer.GetString(ProtocolModuleErrorCode.NoResponse, Address, command)
                );
            }
            else if (response is ErrorNotification)
            {
                // Error replies to fast stop and to a two-byte TEST_END are passed through; for
                // those calls the error's data is returned instead of throwing.
                if (command != SmpCmdCode.CMD_FAST_STOP && (command != SmpCmdCode.CMD_HWTEST || (request.Length != 2 || BitConverter.ToUInt16(request, 0) != (UInt16)SmpTestCode.TEST_END)))
                {
                    // standard exception case
                    throw new ErrorInfo
                    (
                        Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, Address, command, (response as ErrorNotification).Error)
                    );
                }
            }

            return response.Data;
        }

        /// <summary>
        /// Sends a request to a module and waits until the response has been received.
        /// </summary>
        /// <exception cref="Selvinex.Common.ErrorInfo">If the attempt times out.</exception>
        public Byte[] Execute(SmpCmdCode command)
        {
            return Execute(command, new byte[] { /* no data */ });
        }

        /// <summary>
        /// Sends a request to a module and waits until the response has been received.
        /// </summary>
        /// <exception cref="Selvinex.Common.ErrorInfo">If the attempt times out or an unexpected response was received.</exception>
        public Byte[] Execute(SmpCmdCode command, Byte[] request, Byte response)
        {
            var data = Execute(command, request);

            if (data.Length == response)
            {
                return data;
            }
            else
            {
                // wrong length
                throw new ErrorInfo
                (
                    Localizer.GetString(ProtocolModuleErrorCode.WrongLength, Address, command, data.Length)
                );
            }
        }

        /// <summary>
        /// Sends a request to a module and waits until the response has been received.
        /// </summary>
        /// <exception cref="Selvinex.Common.ErrorInfo">If the attempt times out or an unexpected response was received.</exception>
        public Byte[] Execute(SmpCmdCode command, Byte response)
        {
            return Execute(command, new byte[] { /* no data */ }, response);
        }



        /// <summary>
        /// Wait a specific time for any message addressed to this unit.
        /// </summary>
        /// <param name="duration">Time in milliseconds</param>
        public void Await(Int32 duration)
        {
            // Waits until any message from this address arrives, discarding messages for other
            // addresses; throws NoMessage after duration milliseconds.
            DateTime barrier = DateTime.Now.AddMilliseconds(duration);
            ResponseMessage message;

            do
            {
                if (Socket.Receive(out message))
                {
                    if (message.Address == Address)
                    {
                        return;
                    }
                    else System.Threading.Thread.Sleep(0);
                }
                else System.Threading.Thread.Sleep(1);
            }

            while (barrier > DateTime.Now);

            throw new ErrorInfo
            (
                Common.Localizer.GetString(ProtocolModuleErrorCode.NoMessage, this.Address)
            );
        }

        /// <summary>
        /// Tells a module to send a message and waits until the message has been received.
        /// </summary>
        public void Ping(Int32 duration)
        {
            DateTime barrier = DateTime.Now.AddMilliseconds(duration);
            ResponseMessage message;

            do
            {
                // GetState(...) always returns an answer but we don't need this
                // information => it's a simple and safe shortcut for finding a
                // node
                Socket.Send(new RequestMessage(Address, SmpCmdCode.UNKNOWN_COMMAND_00));
                // Sends the probe again every 200 ms until any message from this address arrives
                // or the overall duration runs out.
                DateTime limit = DateTime.Now.AddMilliseconds(200);

                while (barrier > DateTime.Now && limit > DateTime.Now)
                {
                    if (Socket.Receive(out message))
                    {
                        if (message.Address == Address)
                        {
                            return;
                        }
                        else System.Threading.Thread.Sleep(0);
                    }
                    else System.Threading.Thread.Sleep(1);
                }
            }

            while (barrier > DateTime.Now);

            throw new ErrorInfo
            (
                Common.Localizer.GetString(ProtocolModuleErrorCode.NoMessage, this.Address)
            );
        }
        #endregion Overloads

        #region Commands (ref)

        public void GetState(out SmpStateFlags state, out SmpErrorCode error)
        {
            // Sends five zero bytes and expects two back: state flags, then error code.
            var data = Execute(SmpCmdCode.GET_STATE, new byte[5], 2);

            state = (SmpStateFlags)data[0];
            error = (SmpErrorCode)data[1];
        }

        public void ChangeUser(byte[] password, out SmpUserType user)
        {
            // The reply must be exactly three bytes; the user type is read from the third.
            var data = Execute(SmpCmdCode.CHANGE_USER, password, 3);

            user = (SmpUserType)data[2];
        }

        #endregion Commands (ref)

        /// <summary>
        /// The password is ASCII-encoded, so characters outside ASCII become question marks before
        /// sending.
        /// </summary>
        public void ChangeUser(String password, out SmpUserType user)
        {
            ChangeUser(System.Text.Encoding.ASCII.GetBytes(password), out user);
        }

        public SmpUserType ChangeUser(byte[] password)
        {
            SmpUserType user;

            ChangeUser(password, out user);

            return user;
        }

        public SmpUserType ChangeUser(String password)
        {
            return ChangeUser(System.Text.Encoding.ASCII.GetBytes(password));
        }

        /// <summary>
        /// The request is the 16-bit test code followed by the parameters; the reply is the result
        /// plus two bytes, and its second-to-last byte must repeat the code. Example: response 4
        /// expects 6 bytes.
        /// </summary>
        public Byte[] HardwareTest(SmpTestCode code, Byte[] parameters, Byte response)
        {
            var data = Execute(SmpCmdCode.CMD_HWTEST, Bytes.Combine(BitConverter.GetBytes((UInt16)code), parameters), (Byte)(response + 2));

            if (data[data.Length - 2] == (int)code)
            {
                return Bytes.Extract(data, response);
            }
            else
            {
                throw new ErrorInfo
                (
                    Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, Address, code, (SmpTestCode)data[data.Length - 2])
                );
            }
        }

        public Byte[] HardwareTest(SmpTestCode code, Byte response)
        {
            return HardwareTest(code, new byte[0], response);
        }

        public void HardwareTest(SmpTestCode code)
        {
            // TEST_END goes through plain Execute with no length check, since its reply may be an
            // error notification.
            if(code == SmpTestCode.TEST_END)
            {
                Execute(SmpCmdCode.CMD_HWTEST, BitConverter.GetBytes((UInt16)code));
            }
            else
            {
                // Other tests without parameters expect a two-byte result.
                HardwareTest(code, 2);
            }
        }

        public abstract ProtocolModuleSummary RefreshSummary();

        #endregion Static
    }
}
