using System;
using System.Text;
using System.Threading;

using Selvinex.Common;
using Selvinex.SMP;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Class for handling of a module of the 'RoboT'-series, complying with the legacy variant of SMP.
    /// </summary>
    public class RobustModule : ProtocolModule
    {
        RobustConfiguration configuration = new RobustConfiguration();

        public RobustModule(byte address, ProtocolSocket socket, ProtocolModuleSummary summary) : base(address, socket, summary) { }

        public override string ToString()
        {
            return Strings.WordSequence(Summary.TypeName, Address, Socket.Port.Channel);
        }

        /// <summary>
        /// Fields stay at their previous values when a parameter comes back invalid. Any failed
        /// query throws before the summary is stored.
        /// </summary>
        public override ProtocolModuleSummary RefreshSummary()
        {
            ProtocolModuleSummary summary = Summary;

            ConfigurationParameter parameter;

            GetParameter(SmpAdiParamCode.ModuleType, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.TypeName = parameter.Text;

            GetParameter(SmpAdiParamCode.OrderNumber, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.OrderNumber = (uint)(parameter as INumericValue).Number;

            GetParameter(SmpAdiParamCode.ProtocolVersion, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.ProtocolVersion = (ushort)(parameter as INumericValue).Number;

            GetParameter(SmpAdiParamCode.HwVersionMain, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.HardwareVersion = (ushort)(parameter as INumericValue).Number;

            GetParameter(SmpAdiParamCode.SwVersionMain, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.FirmwareVersion = (ushort)(parameter as INumericValue).Number;

            GetParameter(SmpAdiParamCode.DateSWMain, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok)
            {
                summary.FirmwareTimestamp = parameter.Text;

                // The time is only appended when a date was read, so the timestamp never consists
                // of a time alone.
                GetParameter(SmpAdiParamCode.TimeSWMain, out parameter);
                if (parameter.Validity == ConfigurationParameterDataValidity.Ok)
                    summary.FirmwareTimestamp = Strings.WordSequence(summary.FirmwareTimestamp, parameter.Text);
            }

            GetParameter(SmpAdiParamCode.SwType, out parameter);
            if (parameter.Validity == ConfigurationParameterDataValidity.Ok) summary.FirmwareIdentifier = parameter.Text;

            // Summary is assigned only after every query has succeeded, so a partial refresh is
            // never stored.
            return Summary = summary;
        }

        /// <summary>
        /// Asks the module for a particular configuration parameter.
        /// </summary>
        /// <param name="code">Code of configuration parameter to be determined.</param>
        /// <param name="parameter">Retrieved configuration parameter if throughout successful.</param>
        /// <exception cref="ErrorInfo">Thrown if the configuration parameter could not be determined.</exception>
        public void GetParameter(SmpAdiParamCode code, out ConfigurationParameter parameter)
        {
            // A short pause before each query spaces out requests sent back to back.
            Thread.Sleep(10);
            ResponseMessage response;

            if (!Socket.Query(new RequestMessage(Address, SmpCmdCode.GET_CONFIG_EXT, BitConverter.GetBytes((ushort)code)), out response))
                throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, code));

            if (response is ErrorNotification)
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, code, (response as ErrorNotification).Error));

            if (!(response is ParameterData))
                throw new ErrorInfo(Localizer.GetString(TEXT_NOT_PROTOCOL_COMPLIANT, Address, code));

            // A reply for another parameter code is treated as an error, with the received code
            // shown in the message.
            if ((response as ParameterData).Code != code)
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, code, (response as ParameterData).Code));

            // A fresh copy of the template is filled in, so the shared configuration table is
            // never changed.
            parameter = configuration.CloneParameter(code);

            // Types must match, with one exception: an enum reply is accepted for a parameter
            // declared as an unsigned 16-bit value.
            if ((response as ParameterData).Type != parameter.Type)
                if ((response as ParameterData).Type != SmpDataType.DT_ENUM || parameter.Type != SmpDataType.DT_UINT16)
                    throw new ErrorInfo(Localizer.GetString(TEXT_NOT_PROTOCOL_COMPLIANT, Address, code));

            parameter.Data = (response as ParameterData).Value;
        }

        /// <summary>
        /// Asks the module for a numeric configuration parameter.
        /// </summary>
        /// <param name="code">Code of configuration parameter to be determined.</param>
        /// <param name="value">Value of retrieved configuration parameter if throughout successful.</param>
        /// <exception cref="ErrorInfo">Thrown if the configuration parameter could not be determined.</exception>
        public void GetParameter(SmpAdiParamCode code, out decimal value)
        {
            ConfigurationParameter parameter;
            GetParameter(code, out parameter);

            // Only numeric parameters can be returned as a decimal; text parameters throw here.
            if (!(parameter is INumericValue)) throw new NotSupportedException();
            value = (parameter as INumericValue).Number;
        }

        /// <summary>
        /// Asks the module to store a particular configuration parameter.
        /// </summary>
        /// <param name="parameter">Configuration parameter to be transmitted.</param>
        /// <exception cref="ErrorInfo">Thrown if the configuration parameter could not be stored.</exception>
        public void SetParameter(ConfigurationParameter parameter)
        {
            // Payload layout is a two-byte code, then a one-byte type, then the value.
            byte[] data = Bytes.Combine(BitConverter.GetBytes((ushort)parameter.Code), new byte[] { (byte)parameter.Type });

            int length;

            // Fixed-size types send the value bytes directly. Variable ones get a one-byte length
            // first, so values over 255 bytes cannot be sent.
            if (ParameterData.HasConstantValueSize(parameter.Type, out length))
                data = Bytes.Combine(data, parameter.Data);
            else
                data = Bytes.Combine(data, new byte[] { (byte)parameter.Data.Length }, parameter.Data);

            Thread.Sleep(10);
            ResponseMessage response;

            if (!Socket.Query(new RequestMessage(Address, SmpCmdCode.SET_CONFIG_EXT, data), out response))
                throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, parameter.Code));

            if (response is ErrorNotification)
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, parameter.Code, (response as ErrorNotification).Error));

            // The acknowledgement must be four bytes, and the echoed parameter code sits in bytes
            // 2 and 3.
            if (response.Data.Length != 4)
                throw new ErrorInfo(Localizer.GetString(TEXT_WRONG_LENGTH, Address, parameter.Code, response.Data.Length));

            SmpAdiParamCode code = (SmpAdiParamCode)BitConverter.ToUInt16(response.Data, 2);

            if (code != parameter.Code)
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, parameter.Code, code));
        }

        /// <summary>
        /// Asks the module to store a particular numeric configuration parameter.
        /// </summary>
        /// <param name="code">Code of configuration parameter to be transmitted.</param>
        /// <param name="value">Value of configuration parameter to be transmitted.</param>
        /// <exception cref="ErrorInfo">Thrown if the configuration parameter could not be stored.</exception>
        public void SetParameter(SmpAdiParamCode code, decimal value)
        {
            ConfigurationParameter parameter = configuration.CloneParameter(code);

            if (!(parameter is INumericValue)) throw new NotSupportedException();
            (parameter as INumericValue).Number = value;

            SetParameter(parameter);
        }

        /// <summary>
        /// Asks the module to store a particular enumeratoric configuration parameter.
        /// </summary>
        /// <param name="code">Code of configuration parameter to be transmitted.</param>
        /// <param name="value">Value of configuration parameter to be transmitted.</param>
        /// <exception cref="ErrorInfo">Thrown if the configuration parameter could not be stored.</exception>
        public void SetParameter(SmpAdiParamCode code, Enum value)
        {
            // The enum is sent as its underlying numeric value.
            SetParameter(code, Convert.ToDecimal(value));
        }

        /// <summary>
        /// Asks the module to initiate calibration of sensors for I-measurement and wait for confirmation.
        /// </summary>
        /// <param name="a">Offset of sensor for phase A.</param>
        /// <param name="b">Offset of sensor for phase B.</param>
        /// <param name="c">Offset of sensor for phase C.</param>
        /// <exception cref="ErrorInfo">Thrown if the command was not acknowledged.</exception>
        public void CalibrateSensors(out UInt16 a, out UInt16 b, out UInt16 c)
        {
            SmpCmdCode code = SmpCmdCode.CMD_CALIB_CUR;
            // The meaning of the argument 2 is not defined here and is passed through as given.
            Execute(code, (byte)2);

            // Calibration is allowed up to ten seconds; replies to other commands are skipped
            // meanwhile.
            DateTime expiration = DateTime.Now.AddSeconds(10.0);
            ResponseMessage response;

            while (expiration > DateTime.Now)
            {
                // Keeps polling without pausing until the calibration reply or an error arrives.
                if (!Socket.Receive(out response)) continue;
                if (response is ErrorNotification) throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, code, (response as ErrorNotification).Error));

                if (response.Command == SmpCmdCode.CMD_CALIB_CUR)
                {
                    // Three 16-bit offsets, for phases A, B and C, must fill exactly six bytes.
                    if (response.Data.Length != 6) throw new ErrorInfo(Localizer.GetString(TEXT_NOT_PROTOCOL_COMPLIANT, Address, code));
                    a = BitConverter.ToUInt16(response.Data, 0);
                    b = BitConverter.ToUInt16(response.Data, 2);
                    c = BitConverter.ToUInt16(response.Data, 4);
                    return;
                }
            }

            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, code));
        }

        /// <summary>
        /// Queries the module for uncalibrated results of current-measurement.
        /// <param name="a">Uncalibrated current of phase A.</param>
        /// <param name="b">Uncalibrated current of phase B.</param>
        /// <param name="c">Uncalibrated current of phase C.</param>
        /// </summary>
        public void GetRawCurrent(out Int16 a, out Int16 b, out Int16 c)
        {
            // Six bytes are requested for three signed 16-bit raw currents in phase order A, B, C.
            byte[] data = HardwareTest(SmpTestCode.TEST_RAWCURRENT_PTA62, 6);

            a = BitConverter.ToInt16(data, 0);
            b = BitConverter.ToInt16(data, 2);
            c = BitConverter.ToInt16(data, 4);
        }
    }
}
