using System;
using System.Text;

using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Module that reads and writes its configuration as one whole section, and reads state values
    /// as either integers or floats depending on that configuration.
    /// </summary>
    public class PtaModule : ProtocolModule
    {
        public PtaConfiguration Configuration;

        public PtaModule(byte address, ProtocolSocket socket, ProtocolModuleSummary summary, PtaConfiguration configuration) 
            : base(address, socket, summary)
        { 
            Configuration = configuration;
        }

        public override string ToString()
        {
            return Strings.WordSequence(Summary.TypeName, Configuration.Device.Controller.DeviceSerNo, Address, Socket.Port.Channel);
        }
        
        public override ProtocolModuleSummary RefreshSummary()
        {
            RequestMessage request = new RequestMessage(Address, SmpCmdCode.GET_CONFIG);

            ResponseMessage response;
            if(!Socket.Query(request, out response))
                throw new ErrorInfo(Localizer.GetString(ProtocolModuleErrorCode.NoResponse, Address, request.Command));

            if(response is ErrorNotification)
                throw new ErrorInfo(Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, Address, request.Command, (response as ErrorNotification).Error));

            if(!(response is ModuleInfo))
                throw new ErrorInfo(Localizer.GetString(ProtocolModuleErrorCode.NotProtocolCompliant, Address, request.Command));

            // The fresh summary is stored before being returned, so later calls that read the
            // firmware version use the module's current answer.
            return Summary = new ProtocolModuleSummary(response as ModuleInfo); 
        }

        public void GetState(out float position, out float velocity, out float current, out SmpStateFlags state, out SmpErrorCode error)
        {
            const byte length = 14;

            // Fourteen bytes are expected back: three 4-byte values, then one state byte and one
            // error byte.
            byte[] data = Execute(SmpCmdCode.GET_STATE, new byte[] { 0, 0, 0, 0, 7 }, length);

            // With IntegerUnits set, the same four bytes are read as Int32 and widened to float,
            // so a raw value of 1500 comes out as 1500.0.
            position = Configuration.IntegerUnits ? BitConverter.ToInt32(data, 0) : BitConverter.ToSingle(data, 0);
            velocity = Configuration.IntegerUnits ? BitConverter.ToInt32(data, 4) : BitConverter.ToSingle(data, 4);
            current = Configuration.IntegerUnits ? BitConverter.ToInt32(data, 8) : BitConverter.ToSingle(data, 8);
            state = (SmpStateFlags)data[12];
            error = (SmpErrorCode)data[13];
        }

        public void SetConfiguration(PtaConfiguration configuration)
        {
            // Checksums are adjusted for the module's firmware before serializing, so the summary
            // should be current before this call.
            configuration.AdjustChecksums(Summary.FirmwareVersion);

            byte[] response = Execute(SmpCmdCode.SET_CONFIG, Bytes.Combine(new byte[] { (byte)SmpParamList.SECT_CONFIG }, configuration.ToBytes()), 3);
            // The last response byte has to echo the section code. Configuration is replaced only
            // on that echo, so a rejected write leaves the previous configuration in place.
            if(response[response.Length - 1] == (byte)SmpParamList.SECT_CONFIG) Configuration = configuration;
            else throw new ErrorInfo(Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, Address, SmpParamList.SECT_CONFIG, (SmpParamList)response[response.Length - 1]));
        }

        public void RefreshConfiguration()
        {
            // One byte is read beyond the configuration data because the reply begins with the
            // echoed section code, and parsing starts at offset 1.
            Configuration = PtaConfiguration.Create(this.Execute(SmpCmdCode.GET_CONFIG, new byte[] { (byte)SmpParamList.SECT_CONFIG }, (byte)(PtaConfiguration.DATA_LENGTH + 1)), 1);
        }

        public void CalibrateSensors(out ushort current, out ushort measurement) 
        {
            // The reply holds two unsigned 16-bit values at offsets 0 and 2.
            byte[] response = HardwareTest(SmpTestCode.CALIB_CURRENT, sizeof(ushort) + sizeof(ushort));
            current = BitConverter.ToUInt16(response, 0);
            measurement = BitConverter.ToUInt16(response, 2);
        }

        public void GetRawCurrent(out short current, out short measurement)
        {
            byte[] response = HardwareTest(SmpTestCode.TEST_RAWCURRENT, sizeof(short) + sizeof(short));
            current = BitConverter.ToInt16(response, 0);
            measurement = BitConverter.ToInt16(response, 2);
        }

        public void SetParameter(SmpParamList code, SmpDataType type, byte[] value)
        {
            // The payload is a 2-byte parameter code, then a 1-byte type, then the value bytes.
            // Byte 2 of the 4-byte reply must match the code, and it is compared only to the low
            // byte of that code.
            byte[] response = Execute(SmpCmdCode.SET_CONFIG_EXT, Bytes.Combine(BitConverter.GetBytes((ushort)code), new byte[] { (byte)type }, value), 4);
            if(response[2] != (int)code) throw new ErrorInfo(Localizer.GetString(ProtocolModuleErrorCode.ErrorResponse, Address, code, (SmpParamList)response[2]));
        }

        public void SetParameter(SmpParamList code, float value)
        {
            SetParameter(code, SmpDataType.DT_FLOAT, BitConverter.GetBytes(value));
        }

        public void SetParameter(SmpParamList code, uint value)
        {
            SetParameter(code, SmpDataType.DT_UINT32, BitConverter.GetBytes(value));
        }
    }
}
