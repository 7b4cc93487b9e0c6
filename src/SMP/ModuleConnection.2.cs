using System;
using System.Text;

using Selvinex.Common;

namespace Selvinex.SMP
{
    /// <summary>Represents the connection to a single SMP module inside a network.</summary>
    public class ModuleConnection
    {
        internal DebugLogger logger;

        /// <summary>The socket connected to the SMP network this module resides in.</summary>
        public ProtocolSocket Socket { get; private set; }
        /// <summary>The SMP address of this module in the network.</summary>
        public Byte Address { get; private set; }

        public ModuleConnection(ProtocolSocket socket, Byte address)
        {
            logger = new DebugLogger(this);
            Socket = socket;
            Address = address;
        }

        // Executing and response evaluation.

        /// <summary>Sends a command to the module, not waiting for a response.</summary>
        public void SendCommand(SmpCmdCode command, Byte[] data)
        {
            Socket.Send(new RequestMessage(Address, command, data));
        }

        public void SendCommand(SmpCmdCode command)
        {
            SendCommand(command, new Byte[] { });
        }

        /// <summary>Queries a command to the module, waiting for a response.</summary>
        public ResponseMessage QueryCommand(SmpCmdCode command, Byte[] data)
        {
            ResponseMessage response;

            if (!Socket.Query(new RequestMessage(Address, command, data), out response))
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.NoResponse, Address, command));

            return response;
        }

        public ResponseMessage QueryCommand(SmpCmdCode command)
        {
            return QueryCommand(command, new Byte[] { });
        }

        public ResponseMessage PingCommand(Int32 duration, SmpCmdCode command, Byte[] data)
        {
            ResponseMessage response;
            // Queries are repeated until one succeeds or the duration in milliseconds has passed;
            // at least one query is always sent, even for a duration of zero or less.
            DateTime endTime = DateTime.Now.AddMilliseconds(duration);
            do
                if (Socket.Query(new RequestMessage(Address, command, data), out response))
                    return response;
            while (endTime > DateTime.Now);

            throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.NoResponse, Address, command));
        }

        public ResponseMessage PingCommand(Int32 duration, SmpCmdCode command)
        { return PingCommand(duration, command, new byte[] { }); }

        /// <summary>Checks if the module responds error-free to the command.</summary>
        /// <returns>The response payload, if the module responded without an error notification and no protocol error occured.</returns>
        /// <remarks>In case a <see cref="ErrorNotification"/> is received (considered a protocol error),
        /// an exception of type <see cref="ErrorInfo"/> is thrown.</remarks>
        public Byte[] ExecuteCommand(SmpCmdCode command, Byte[] data)
        {
            ResponseMessage response = QueryCommand(command, data);

            // An error notification is tolerated for CMD_FAST_STOP and for a hardware test whose
            // payload is exactly the two bytes 0xFFFF; any other command answered with an error
            // notification throws. The tolerated notification is returned as its payload like a
            // normal response.
            if (response is ErrorNotification && command != SmpCmdCode.CMD_FAST_STOP && (command != SmpCmdCode.CMD_HWTEST || (data.Length != 2 || BitConverter.ToUInt16(data, 0) != 0xFFFF)))
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ErrorResponse, Address, command, (response as ErrorNotification).Error));

            return response.Data;
        }

        public Byte[] ExecuteCommand(SmpCmdCode command)
        {
            return ExecuteCommand(command, new Byte[] { });
        }

        /// <summary>[...](<paramref name="check"/> checks the length of the response payload.)</summary>
        public Byte[] ExecuteCommand(SmpCmdCode command, Byte[] data, Byte check)
        {
            Byte[] content = ExecuteCommand(command, data);
            // The payload length is checked only after the error check, so an error notification
            // fails with the error, not with a wrong length.
            if (content.Length != check)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WrongLength, Address, command, content.Length));

            return content;
        }

        public Byte[] ExecuteCommand(SmpCmdCode command, Byte check)
        {
            return ExecuteCommand(command, new Byte[] { }, check);
        }

        /// <exception cref="ErrorInfo">The module returned with another test code.</exception>
        public Byte[] ExecuteTest(SmpTestCode code, Byte[] data, Byte check)
        {
            SmpCmdCode testCommand = SmpCmdCode.CMD_HWTEST;
            // The test code is prepended as two bytes, and the reply must be two bytes longer than
            // check, so check plus 2 must fit in a byte. For check 2 the expected payload length
            // is 4.
            byte[] content = ExecuteCommand(testCommand, Bytes.Combine(BitConverter.GetBytes((UInt16)code), data), (byte)(check + 2));

            // The test code is read from the second-to-last reply byte; only its low byte is
            // compared with the requested code.
            if (content[content.Length - 2] != (Int32)code)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WrongCode, Address, testCommand, (SmpTestCode)content[content.Length - 2]));

            // Returns the first check bytes of the reply, leaving out the two trailing bytes that
            // echo the code.
            return Bytes.Extract(content, check);
        }

        public Byte[] ExecuteTest(SmpTestCode code, Byte check)
        {
            return ExecuteTest(code, new Byte[] { }, check);
        }

        public void ExecuteTest(SmpTestCode code)
        {
            // TEST_END is sent without the reply length and code checks that every other test
            // gets.
            if (code == SmpTestCode.TEST_END)
                ExecuteCommand(SmpCmdCode.CMD_HWTEST, BitConverter.GetBytes((UInt16)code));
            else
                ExecuteTest(code, 2);
        }

        // Some commands.

        /// <summary>A module has to be connected as root mode or module mode (user level).</summary>
        public void ChangeUser(SmpUserType user, Byte[] password)
        {
            // The reply must be exactly three bytes, and its third byte must equal the requested
            // user level; otherwise the change counts as failed even without an error
            // notification.
            if (ExecuteCommand(SmpCmdCode.CHANGE_USER, password, 3)[2] != (Int32)user)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WrongUser, Address, Localizer.GetString(user)));
        }

        public void ChangeUser(SmpUserType user, String password)
        {
            ChangeUser(user, Encoding.ASCII.GetBytes(password));
        }

        public Byte[] SetFlashMode(Byte[] password)
        {
            SmpCmdCode cmdCode = SmpCmdCode.CMD_FLASH_MODE;
            ResponseMessage response = QueryCommand(cmdCode, password);

            // An error notification with INFO_WRONG_PARAMETER is reported as a wrong password; any
            // other error keeps its own code.
            if (response is ErrorNotification)
                if ((response as ErrorNotification).Error == SmpErrorCode.INFO_WRONG_PARAMETER)
                    throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WrongPassword, Address));
                else
                    throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ErrorResponse, Address, cmdCode, (response as ErrorNotification).Error));

            return response.Data;
        }

        public Byte[] SetFlashMode(String password)
        {
            return SetFlashMode(Encoding.ASCII.GetBytes(password));
        }

        public void GetState(out SmpStateFlags state, out SmpErrorCode error)
        {
            // Five zero bytes are sent as the request payload, and the reply must be exactly two
            // bytes: state flags, then error code.
            Byte[] result = ExecuteCommand(SmpCmdCode.GET_STATE, new Byte[5], 2);
            state = (SmpStateFlags)result[0];
            error = (SmpErrorCode)result[1];
        }

        public ParameterData GetParameterData(SmpAdiParamCode code)
        {
            // A short pause is made before every read, so reading many parameters costs at least
            // 20 ms each.
            System.Threading.Thread.Sleep(20);
            ResponseMessage response = QueryCommand(SmpCmdCode.GET_CONFIG_EXT, BitConverter.GetBytes((UInt16)code));

            if (response is ErrorNotification)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ReadWithError, Address, code, (response as ErrorNotification).Error));
            if (!(response is ParameterData))
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ReadNotProtocolCompliant, Address, code));
            // The reply must name the same parameter code that was asked for; a reply for another
            // code is rejected instead of returned.
            if ((response as ParameterData).Code != code)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ResponseWithAnother, Address, code, (response as ParameterData).Code));

            return response as ParameterData;
        }

        public void ReadParameter(ModuleParameter parameter)
        {
            ParameterData parameterData = GetParameterData(parameter.Descriptor.Code);

            // The type sent by the module must match the parameter's contextual type before the
            // raw value is taken over unchecked.
            if (parameterData.Type != parameter.ContextualDataType)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WrongDataType, Address, parameter.Descriptor.Code, parameterData.Type));

            parameter.Data = parameterData.Value;
        }

        public void WriteParameter(ModuleParameter parameter)
        {
            Byte[] commandData = Bytes.Combine(BitConverter.GetBytes((UInt16)parameter.Descriptor.Code), new Byte[] { (Byte)parameter.ContextualDataType });
            Int32 length;
            // Fixed-size types send the value bytes directly; other types get a one-byte length
            // prefix first, so their data cannot exceed 255 bytes without the length wrapping.
            if (ParameterData.HasConstantValueSize(parameter.ContextualDataType, out length))
                commandData = Bytes.Combine(commandData, parameter.Data);
            else
                commandData = Bytes.Combine(commandData, new Byte[] { (Byte)parameter.Data.Length }, parameter.Data);

            // Apparently, if you don't wait a little, the buscoupler answers with
            //<QR><LEN><13><03><01><3E><00><02> (FRAMING ERROR), which also changes the SMP connection mode in USB mode.
            System.Threading.Thread.Sleep(100);
            ResponseMessage response = QueryCommand(SmpCmdCode.SET_CONFIG_EXT, commandData);

            if (response is ErrorNotification)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WriteWithError, Address, parameter.Descriptor.Code, (response as ErrorNotification).Error));
            // A successful write reply is four bytes, with the confirmed parameter code in bytes 2
            // and 3.
            if (response.Data.Length != 4)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.WriteNotProtocolCompliant, Address, parameter.Descriptor.Code));

            SmpAdiParamCode returnCode = (SmpAdiParamCode)BitConverter.ToUInt16(response.Data, 2);
            if (returnCode != parameter.Descriptor.Code)
                throw new ErrorInfo(Localizer.GetString(ModuleConnectionErrorCode.ResponseWithAnother, Address, parameter.Descriptor.Code, returnCode));
        }
    }
}
