/*
 * Sends SMP commands to one module address through a socket and turns missing, error or malformed
 * replies into ErrorInfo exceptions with localized texts. Send, Query and Ping form the base
 * layer. ExecuteCommand builds on QueryCommand to reject error notifications and, when given a
 * check byte, wrong data lengths; ExecuteTest, ChangeUser and GetState build on that. Parameter
 * reads and writes use the extended config commands and require the module to echo the requested
 * parameter code.
 */
using Selvinex.Common;
using System;
using System.Text;
using System.Threading;

namespace Selvinex.SMP
{
    // class - module connection
    // Implements the default single commands to get to a module.

    public class ModuleConnection
    {
        // localization

        private static readonly LocalizerText TEXT_NO_RESPONSE = (LocalizerText)("The module {0} does not respond on the command {1}!", "Das Modul {0} antwortet auf den Befehl {1} nicht!");
        private static readonly LocalizerText TEXT_ERROR_RESPONSE = (LocalizerText)("The module {0} responds on the command {1} with the error {2}!", "Das Modul {0} antwortet auf den Befehl {1} mit dem Fehler {2}!");
        private static readonly LocalizerText TEXT_WRONG_LENGTH = (LocalizerText)("The module {0} responds on the command {1} with the wrong data length {2}!", "Das Modul {0} antwortet auf den Befehl {1} mit der falschen Datenlänge {2}!");
        private static readonly LocalizerText TEXT_WRONG_CODE = (LocalizerText)("The module {0} responds on the command {1} with the wrong code {2}!", "Das Modul {0} antwortet auf den Befehl {1} mit dem falschen Code {2}!");
        private static readonly LocalizerText TEXT_WRONG_USER = (LocalizerText)("The module {0} could not activate the user '{1}'!", "Das Modul {0} konnte den Nutzer '{1}' nicht aktivieren!");
        private static readonly LocalizerText TEXT_WRONG_PASSWORD = (LocalizerText)("The module {0} reports an incorrect password input!", "Das Modul {0} meldet eine falsche Passworteingabe!");
        private static readonly LocalizerText TEXT_READ_WITH_ERROR = (LocalizerText)("The module {0} responds when reading {1} with the error {2}!", "Das Modul {0} antwortet beim Lesen von {1} mit dem Fehler {2}!");
        private static readonly LocalizerText TEXT_READ_NOT_PROTOCOL_COMPLIANT = (LocalizerText)("The module {0} does not respond SMP compliant when reading {1}!", "Das Modul {0} antwortet beim Lesen von {1} nicht SMP konform!");
        private static readonly LocalizerText TEXT_RESPONSE_WITH_ANOTHER = (LocalizerText)("The module {0} responds to the parameter {1} with {2}!", "Das Modul {0} reagiert auf den Parameter {1} mit {2}!");
        private static readonly LocalizerText TEXT_WRONG_DATA_TYPE = (LocalizerText)("The module {0} responds when reading {1} with the wrong data type {2}!", "Das Modul {0} antwortet beim Lesen von {1} mit dem falschen Datentyp {2}!");
        private static readonly LocalizerText TEXT_WRITE_WITH_ERROR = (LocalizerText)("The module {0} responds when writing {1} with the error {2}!", "Das Modul {0} antwortet beim Schreiben von {1} mit dem Fehler {2}!");
        private static readonly LocalizerText TEXT_WRITE_NOT_PROTOCOL_COMPLIANT = (LocalizerText)("The module {0} does not respond SMP compliant when writing {1}!", "Das Modul {0} antwortet beim Schreiben von {1} nicht SMP konform!");

        // properties

        public ProtocolSocket Socket { get; private set; }

        public Byte Address { get; private set; }

        // fields

        internal DebugLogger logger;

        // constructor

        public ModuleConnection(ProtocolSocket socket, Byte address)
        {
            logger = new DebugLogger(this);
            Socket = socket;
            Address = address;
        }

        // commands

        public void SendCommand(SmpCmdCode command, Byte[] data)
        {
            // No reply is awaited or checked.
            Socket.Send(new RequestMessage(Address, command, data));
        }

        public void SendCommand(SmpCmdCode command)
        { SendCommand(command, new Byte[0]); }

        public ResponseMessage QueryCommand(SmpCmdCode command, Byte[] data)
        {
            ResponseMessage response;
            // A false result from Query means no reply arrived, and it is raised as an exception
            // instead of being returned.
            if (Socket.Query(new RequestMessage(Address, command, data), out response) == false)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, command));
            }

            return response;
        }

        public ResponseMessage QueryCommand(SmpCmdCode command)
        { return QueryCommand(command, new Byte[0]); }

        public ResponseMessage PingCommand(Int32 duration, SmpCmdCode command, Byte[] data)
        {
            // The deadline is checked only after each query, so at least one query is always sent,
            // even for a zero or negative duration, and the last one may finish after the
            // deadline.
            DateTime end = DateTime.Now.AddMilliseconds(duration);

            do
            {
                ResponseMessage response;
                if (Socket.Query(new RequestMessage(Address, command, data), out response) == true)
                {
                    return response;
                }
            }
            while (end > DateTime.Now);

            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, command));
        }

        public ResponseMessage PingCommand(Int32 duration, SmpCmdCode command)
        { return PingCommand(duration, command, new Byte[0]); }

        public Byte[] ExecuteCommand(SmpCmdCode command, Byte[] data)
        {
            ResponseMessage response = QueryCommand(command, data);
            // Error replies to CMD_FAST_STOP are not thrown; their data is returned like that of
            // any other reply.
            if (response is ErrorNotification && command != SmpCmdCode.CMD_FAST_STOP)
            {
                // A hardware test request whose two data bytes read as 0xFFFF is also exempt from
                // the error check.
                if (!(command == SmpCmdCode.CMD_HWTEST && data.Length == 2 && BitConverter.ToUInt16(data, 0) == 0xFFFF))
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, command, (response as ErrorNotification).Error));
                }
            }

            // For exempt error replies, this returns the error notification's data.
            return response.Data;
        }

        public Byte[] ExecuteCommand(SmpCmdCode command)
        { return ExecuteCommand(command, new Byte[0]); }

        public Byte[] ExecuteCommand(SmpCmdCode command, Byte[] data, Byte check)
        {
            Byte[] response = ExecuteCommand(command, data);

            // check is the exact expected data length; any other length is an error even when no
            // error notification came back.
            if (response.Length != check)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_LENGTH, Address, command, response.Length));
            }

            return response;
        }

        public Byte[] ExecuteCommand(SmpCmdCode command, Byte check)
        { return ExecuteCommand(command, new Byte[0], check); }

        public Byte[] ExecuteTest(SmpTestCode code, Byte[] data, Byte check)
        {
            SmpCmdCode command = SmpCmdCode.CMD_HWTEST;

            // The test code is sent first as a 16-bit value in BitConverter's byte order. The
            // reply must carry check payload bytes plus 2 more.
            Byte[] response = ExecuteCommand(command, Bytes.Combine(BitConverter.GetBytes((UInt16)code), data), (Byte)(check + 2));

            // The echoed test code is expected in the second-to-last byte. For example, with check
            // 2 the reply has 4 bytes and index 2 is compared.
            if (response[response.Length - 2] != (Int32)code)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_CODE, Address, command, (SmpTestCode)response[response.Length - 2]));
            }

            return Bytes.Extract(response, check);
        }

        public Byte[] ExecuteTest(SmpTestCode code, Byte check)
        { return ExecuteTest(code, new Byte[0], check); }

        public void ExecuteTest(SmpTestCode code)
        {
            // TEST_END is sent as a plain command without the echo and length checks, so any reply
            // that is not an error ends the test.
            if (code == SmpTestCode.TEST_END)
            {
                ExecuteCommand(SmpCmdCode.CMD_HWTEST, BitConverter.GetBytes((UInt16)code));
            }
            else
            {
                // Other codes expect a 2-byte payload before the echo, which makes 4 data bytes in
                // total.
                ExecuteTest(code, 2);
            }
        }

        public void ChangeUser(SmpUserType user, Byte[] password)
        {
            // The reply must be exactly 3 bytes long, and its third byte must equal the requested
            // user type; otherwise the user change is reported as failed.
            if (ExecuteCommand(SmpCmdCode.CHANGE_USER, password, 3)[2] != (Int32)user)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_USER, Address, Localizer.GetString(user)));
            }
        }

        /// <summary>
        /// The password string is encoded as ASCII, so any character outside that range is replaced
        /// during encoding.
        /// </summary>
        public void ChangeUser(SmpUserType user, String password)
        { ChangeUser(user, Encoding.ASCII.GetBytes(password)); }

        public Byte[] SetFlashMode(Byte[] password)
        {
            SmpCmdCode command = SmpCmdCode.CMD_FLASH_MODE;
            ResponseMessage response = QueryCommand(command, password);

            if (response is ErrorNotification)
            {
                // INFO_WRONG_PARAMETER in reply to the flash mode command is reported as a wrong
                // password; other errors use the generic error text.
                if ((response as ErrorNotification).Error == SmpErrorCode.INFO_WRONG_PARAMETER)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_PASSWORD, Address));
                }
                else
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, command, (response as ErrorNotification).Error));
                }
            }

            return response.Data;
        }

        public Byte[] SetFlashMode(String password)
        { return SetFlashMode(Encoding.ASCII.GetBytes(password)); }

        public void GetState(out SmpStateFlags state, out SmpErrorCode error)
        {
            // Five zero bytes are sent as request data. The 2-byte reply holds the state flags
            // first and the error code second.
            Byte[] response = ExecuteCommand(SmpCmdCode.GET_STATE, new Byte[5], 2);
            state = (SmpStateFlags)response[0];
            error = (SmpErrorCode)response[1];
        }

        // parameters

        public ParameterData GetParameterData(SmpAdiParamCode code)
        {
            // A fixed 20 ms pause comes before every parameter read, so each read costs at least
            // that much.
            Thread.Sleep(20);
            ResponseMessage response = QueryCommand(SmpCmdCode.GET_CONFIG_EXT, BitConverter.GetBytes((UInt16)code));

            if (response is ErrorNotification)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_READ_WITH_ERROR, Address, code, (response as ErrorNotification).Error));
            }
            // The reply must have been deserialized as ParameterData; any other response type
            // counts as not protocol compliant.
            if (response is ParameterData == false)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_READ_NOT_PROTOCOL_COMPLIANT, Address, code));
            }
            // Checking the echoed code prevents a reply meant for another parameter from being
            // taken as this one.
            if ((response as ParameterData).Code != code)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_RESPONSE_WITH_ANOTHER, Address, code, (response as ParameterData).Code));
            }

            return (ParameterData)response;
        }

        public void ReadParameter(ModuleParameter parameter)
        {
            ParameterData data = GetParameterData(parameter.Descriptor.Code);

            // The module's data type must match the type the parameter expects in its current
            // context before the raw value is stored.
            if (data.Type != parameter.ContextualDataType)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_DATA_TYPE, Address, parameter.Descriptor.Code, data.Type));
            }

            parameter.Data = data.Value;
        }

        public void WriteParameter(ModuleParameter parameter)
        {
            // The request starts with the 16-bit parameter code, followed by one data type byte.
            Byte[] data = Bytes.Combine(BitConverter.GetBytes((UInt16)parameter.Descriptor.Code), new Byte[1] { (Byte)parameter.ContextualDataType });

            // if the value size of the data type is constant, no length is sent, otherwise an extra length byte has to be added
            Int32 size;
            if (ParameterData.HasConstantValueSize(parameter.ContextualDataType, out size))
            {
                data = Bytes.Combine(data, parameter.Data);
            }
            else
            {
                // The length is sent as a single byte ahead of the value, so only lengths up to
                // 255 can be expressed.
                data = Bytes.Combine(data, new Byte[] { (Byte)parameter.Data.Length }, parameter.Data);
            }

            // the module seems to need it
            Thread.Sleep(100);
            ResponseMessage response = QueryCommand(SmpCmdCode.SET_CONFIG_EXT, data);
            if (response is ErrorNotification)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_WITH_ERROR, Address, parameter.Descriptor.Code, (response as ErrorNotification).Error));
            }
            // A valid acknowledgement has exactly 4 data bytes, and bytes 2 and 3 are read as the
            // echoed parameter code, which must match the code that was written.
            if (response.Data.Length != 4)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_NOT_PROTOCOL_COMPLIANT, Address, parameter.Descriptor.Code));
            }
            SmpAdiParamCode name = (SmpAdiParamCode)BitConverter.ToUInt16(response.Data, 2);
            if (name != parameter.Descriptor.Code)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_RESPONSE_WITH_ANOTHER, Address, parameter.Descriptor.Code, name));
            }
        }
    }
}
