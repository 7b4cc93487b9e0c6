/*
 * Handles a module that Initialize recognised as PTA. It caches the summary and the configuration
 * block and uses the configuration's IntegerUnits setting to decode state readings. Configuration
 * writes and refreshes, calibration and raw current reads, and parameter writes all go through the
 * base class's Execute and HardwareTest, which check reply lengths.
 */
using System;
using System.Text;
using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    public class PtaModule : ProtocolModule
    {
        public PtaConfiguration Configuration;

        public PtaModule(byte address, ProtocolSocket socket, ProtocolModuleSummary summary, PtaConfiguration configuration):
            base(address, socket, summary)
        {
            Configuration = configuration;
        }

        public override string ToString()
        {
            // Joins the type name, the controller serial number from the cached configuration, the
            // address and the port channel.
            return Strings.WordSequence(Summary.TypeName, Configuration.Device.Controller.DeviceSerNo, Address, Socket.Port.Channel);
        }

        public override ProtocolModuleSummary RefreshSummary()
        {
            var request = new RequestMessage(Address, SmpCmdCode.GET_CONFIG);
            // The summary is replaced only when the reply is ModuleInfo. Error and non-compliant
            // replies throw and leave it unchanged.
            if(Socket.Query(request, out var response))
            {
                if(response is ErrorNotification)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, request.Command, (response as ErrorNotification).Error));
                }
                if(response is ModuleInfo)
                {
                    var summary = new ProtocolModuleSummary(response as ModuleInfo);
                    Summary = summary;
                    return summary;
                }
                throw new ErrorInfo(Localizer.GetString(TEXT_NOT_PROTOCOL_COMPLIANT, Address, request.Command));
            }
            throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE, Address, request.Command));
        }

        // *** System commands ***
        public void GetState(out float position, out float velocity, out float current, out SmpStateFlags state, out SmpErrorCode error)
        {
            // The request is fixed and the reply must be 14 bytes: position, velocity and current
            // as three 4-byte values, then the state byte and the error byte.
            var response = Execute(SmpCmdCode.GET_STATE, new byte[] { 0, 0, 0, 0, 7 }, 3 * 4 + 2);
            // IntegerUnits chooses between reading the bytes as Single or as Int32. Integer
            // readings are converted to float, so magnitudes above 2^24 may lose precision.
            position = (!(Configuration.IntegerUnits)) ? BitConverter.ToSingle(response, 0) : BitConverter.ToInt32(response, 0);
            velocity = (!(Configuration.IntegerUnits)) ? BitConverter.ToSingle(response, 4) : BitConverter.ToInt32(response, 4);
            current = (!(Configuration.IntegerUnits)) ? BitConverter.ToSingle(response, 8) : BitConverter.ToInt32(response, 8);
            state = (SmpStateFlags)response[12];
            error = (SmpErrorCode)response[13];
        }

        // *** PTA commands ***
        public void SetConfiguration(PtaConfiguration configuration)
        {
            // Checksums are adjusted for the module's firmware version before the bytes are built,
            // so they must be current in Summary.
            configuration.AdjustChecksums(Summary.FirmwareVersion);
            var bytes = Execute(SmpCmdCode.SET_CONFIG, Bytes.Combine(new byte[] { (byte)SmpParamList.SECT_CONFIG }, configuration.ToBytes()), 3);
            // The local Configuration is replaced only when the last byte of the three-byte reply
            // echoes SECT_CONFIG. On a mismatch the cached configuration stays as it was.
            if(bytes[bytes.Length - 1] == (byte)SmpParamList.SECT_CONFIG)
            {
                Configuration = configuration;
            }
            else
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, SmpParamList.SECT_CONFIG, (SmpParamList)bytes[bytes.Length - 1]));
            }
        }
        public void RefreshConfiguration()
        {
            // Uses the same request and reply layout as the PTA branch of Initialize: a section
            // byte out, then the block plus one leading byte back, parsed from offset 1.
            Configuration = PtaConfiguration.Create(Execute(SmpCmdCode.GET_CONFIG, new byte[] { (byte)SmpParamList.SECT_CONFIG }, (byte)(PtaConfiguration.DATA_LENGTH + 1)), 1);
        }

        public void CalibrateSensors(out UInt16 currentMin, out UInt16 currentMax)
        {
            // Both values come from a four-byte test payload as two UInt16 values in host byte
            // order.
            var hw = HardwareTest(SmpTestCode.CALIB_CURRENT, 4);
            currentMin = BitConverter.ToUInt16(hw, 0);
            currentMax = BitConverter.ToUInt16(hw, 2);
        }

        public void GetRawCurrent(out short offset, out short value)
        {
            var hw = HardwareTest(SmpTestCode.TEST_RAWCURRENT, 4);
            offset = BitConverter.ToInt16(hw, 0);
            value = BitConverter.ToInt16(hw, 2);
        }

        public void SetParameter(SmpParamList code, SmpDataType type, byte[] value)
        {
            // The request is the parameter code as two bytes, one type byte, then the value bytes.
            // The reply must be four bytes with byte 2 equal to the code, or the call throws.
            var bytes = Execute(SmpCmdCode.SET_CONFIG_EXT, Bytes.Combine(BitConverter.GetBytes((UInt16)code), new byte[] { (byte)type }, value), 4);
            if(bytes[2] != (int)code)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_ERROR_RESPONSE, Address, code, (SmpParamList)bytes[2]));
            }
        }
        public void SetParameter(SmpParamList code, Single value)
        {
            // Both typed overloads send four value bytes in host byte order, tagged with the
            // matching data type.
            SetParameter(code, SmpDataType.DT_FLOAT, BitConverter.GetBytes(value));
        }
        public void SetParameter(SmpParamList code, UInt32 value)
        {
            SetParameter(code, SmpDataType.DT_UINT32, BitConverter.GetBytes(value));
        }
    }
}
