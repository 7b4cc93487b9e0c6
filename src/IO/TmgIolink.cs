/*
 * IO-Link port over a TMG USB IO-Link master, named by its serial port ("IOLink TMG COM5"). The
 * master finds and starts the connected device by itself; opening checks that a device talks
 * IO-Link. Process data is read and written on the master's single port, device events are read
 * when the status reports one, and ISDU reads and writes send a request and poll for its answer.
 */
using System;
using System.Threading;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class TmgIolink : IolinkPort
    {
        public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.TMG;

        /// <summary>
        /// The master has one IO-Link port.
        /// </summary>
        private const uint PORT = 0;

        /// <summary>
        /// SensorState bit 6: the device talks IO-Link.
        /// </summary>
        private const byte SENSOR_IOLINK = 0x40;

        /// <summary>
        /// Longest wait for the answer to an ISDU request, in milliseconds.
        /// </summary>
        private const int ISDU_TIMEOUT = 3000;

        private static readonly LocalizerText TEXT_OPEN_FAILED = ("No IO-Link master found at {0}!", "Kein IO-Link-Master an {0} gefunden!");
        private static readonly LocalizerText TEXT_NO_DEVICE = ("No IO-Link device is connected to the master at {0}!", "Am IO-Link-Master an {0} ist kein IO-Link-Gerät angeschlossen!");
        private static readonly LocalizerText TEXT_ISDU_TIMEOUT = ("The IO-Link device did not answer the request for index {0} in time!", "Das IO-Link-Gerät hat die Anfrage für den Index {0} nicht rechtzeitig beantwortet!");

        private uint handle;
        private readonly byte[] buffer = new byte[Tmgiolusbif20Parameter.MAX_DATA];
        /// <summary>
        /// Last process data reported to the caller, used to report only changes.
        /// </summary>
        private byte[] input;

        public TmgIolink(string channel) : base(INTERFACE_VENDOR, channel)
        {
        }

        /// <summary>
        /// Accepts exactly three words: the IO-Link interface type, the vendor name and the port
        /// name of the master.
        /// </summary>
        public static bool TryParse(string s, out TmgIolink result)
        {
            result = null;
            var words = Strings.GetWords(s);
            if (words.Length == 3 && words[0] == INTERFACE_TYPE.ToString() && words[1] == INTERFACE_VENDOR.ToString())
                result = new TmgIolink(words[2]);
            return result != null;
        }

        protected override void OpenPort()
        {
            handle = Tmgiolusbif20.IOL_Create(Channel);
            if (handle == 0)
                throw new ErrorInfo(TEXT_OPEN_FAILED.GetString(Channel));
            try
            {
                Tmgiolusbif20.Assert(Tmgiolusbif20.IOL_GetModeEx(handle, PORT, out Tmgiolusbif20ModeInfo info, false));
                if ((info.SensorState & SENSOR_IOLINK) == 0)
                    throw new ErrorInfo(TEXT_NO_DEVICE.GetString(Channel));
                input = null;
            }
            catch
            {
                Tmgiolusbif20.IOL_Destroy(handle);
                throw;
            }
        }

        protected override void ClosePort()
        {
            Tmgiolusbif20.Assert(Tmgiolusbif20.IOL_Destroy(handle));
        }

        protected override void SendData(byte[] data)
        {
            Tmgiolusbif20.Assert(Tmgiolusbif20.IOL_WriteOutputs(handle, PORT, data, (uint)data.Length));
        }

        protected override void ReceiveData(out byte[] data, out IolinkPortEventInfo info)
        {
            data = null;
            info = null;
            uint length = (uint)buffer.Length;
            Tmgiolusbif20.Assert(Tmgiolusbif20.IOL_ReadInputs(handle, PORT, buffer, ref length, out Tmgiolusbif20StatusInfo status));
            // Like Iq2Iolink, valid process data is reported only when it changed.
            if (status.HasFlag(Tmgiolusbif20StatusInfo.ProcessDataValid) && length > 0)
            {
                if (input == null || !Bytes.Identical(input, buffer, length))
                    data = input = Bytes.Extract(buffer, (int)length);
            }
            // At most one device event is read per poll.
            if (status.HasFlag(Tmgiolusbif20StatusInfo.EventAvailable) &&
                Tmgiolusbif20.IOL_ReadEvent(handle, out Tmgiolusbif20EventInfo e) == Tmgiolusbif20ReturnCode.Ok)
            {
                info = new IolinkPortEventInfo(e.EventCode,
                    (IolinkPortEventInstance)e.Instance, (IolinkPortEventSource)e.LocalGenerated,
                    (IolinkPortEventType)e.Type, (IolinkPortEventMode)e.Mode);
            }
        }

        protected override void WriteData(ushort index, byte subindex, byte[] data)
        {
            var parameter = new Tmgiolusbif20Parameter { Data = new byte[Tmgiolusbif20Parameter.MAX_DATA], Index = index, Subindex = subindex, Length = (uint)data.Length };
            Buffer.BlockCopy(data, 0, parameter.Data, 0, data.Length);
            Isdu(Tmgiolusbif20.IOL_WriteReq, Tmgiolusbif20.IOL_WriteRsp, ref parameter);
        }

        protected override byte[] ReadData(ushort index, byte subindex)
        {
            var parameter = new Tmgiolusbif20Parameter { Data = new byte[Tmgiolusbif20Parameter.MAX_DATA], Index = index, Subindex = subindex };
            Isdu(Tmgiolusbif20.IOL_ReadReq, Tmgiolusbif20.IOL_ReadRsp, ref parameter);
            return Bytes.Extract(parameter.Data, (int)Math.Min(parameter.Length, (uint)parameter.Data.Length));
        }

        private delegate Tmgiolusbif20ReturnCode IsduCall(uint handle, uint port, ref Tmgiolusbif20Parameter parameter);

        /// <summary>
        /// Sends the request, then polls the response while the library answers FunctionDelayed or
        /// ServicePending.
        /// </summary>
        private void Isdu(IsduCall request, IsduCall response, ref Tmgiolusbif20Parameter parameter)
        {
            var code = request(handle, PORT, ref parameter);
            var limit = DateTime.Now.AddMilliseconds(ISDU_TIMEOUT);
            while (code == Tmgiolusbif20ReturnCode.FunctionDelayed || code == Tmgiolusbif20ReturnCode.ServicePending)
            {
                if (DateTime.Now > limit)
                    throw new ErrorInfo(TEXT_ISDU_TIMEOUT.GetString(parameter.Index));
                Thread.Sleep(1);
                code = response(handle, PORT, ref parameter);
            }
            Tmgiolusbif20.Assert(code, parameter.IsduError);
        }
    }
}
