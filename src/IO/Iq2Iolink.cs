using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using Selvinex.Common;
using Selvinex.Wrapping;


namespace Selvinex.IO {
	/// <summary>
	/// IO-Link master reached through iqcomm; the channel text ends in the port number after its
	/// first three characters.
	/// </summary>
	public class Iq2Iolink : IolinkPort {
		public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.IQ2;

		private byte port;
		private byte[] input, error = new byte[255], buffer = new byte[255];

		#region Constructors
		public Iq2Iolink(string channel) : base(CommunicationPortInterfaceVendor.IQ2, channel) { }
		#endregion

		public static bool TryParse(string s, out Iq2Iolink result) {
			result = null;

			string[] words = Strings.GetWords(s);
			if (words.Length == 3 && words[0] == CommunicationPortInterfaceType.IOLink.ToString() && words[1] == CommunicationPortInterfaceVendor.IQ2.ToString()) {
				result = new Iq2Iolink(words[2]);
			}

			return result != null;
		}

		#region BasicPort
		protected override void OpenPort() {
			// Takes everything after the first three characters of the channel; anything that is
			// not a byte throws.
			this.port = byte.Parse(Channel.Substring(3));

			// Each call goes through Assert with the shared error buffer so that a failure raises
			// an error.
			Iqcomm.Assert(Iqcomm.mst_Connect(port, port, error), error);

			IqcommMasterOperatingState state;
			Iqcomm.Assert(Iqcomm.mst_SetOperatingMode(port, IqcommMasterOperatingMode.Operate, IqcommMasterOperatingState.Operate, out state, error), error);
			Iqcomm.Assert(Iqcomm.mst_SetPDValidity(port, true, error), error);
		}

		protected override void ClosePort() {
			Iqcomm.Assert(Iqcomm.mst_Disconnect(port, error), error);
		}
		#endregion

		#region IolinkPort
		protected override void SendData(byte[] data) {
			Iqcomm.Assert(Iqcomm.mst_SetPDValue(port, data, (ushort)data.Length, error), error);
		}

		protected override void ReceiveData(out byte[] data, out IolinkPortEventInfo info) {
			data = null;
			info = null;

			#region PD
			short read; IqcommMasterStatus status;
			Iqcomm.Assert(read = Iqcomm.mst_GetStatus(port, out status, buffer, (ushort)buffer.Length, error), error);
			if (!status.ProcessDataInputInvalid && read > 0) {
				// New data is returned only when the process data changed; otherwise data stays
				// null.
				if (input == null || !Bytes.Identical(input, buffer, read)) data = (input = Bytes.Extract(buffer, read));
			}
			#endregion

			#region Events
			IqcommEventQualifier qualifier; ushort code;
			// At most one event is read per call, and a failed read is ignored.
			if (status.EventAvailable && Iqcomm.mst_ReadEvent(port, out qualifier, out code, error) == 0) {
				info = new IolinkPortEventInfo(code, (IolinkPortEventInstance)qualifier.Instance, (IolinkPortEventSource)qualifier.Source, (IolinkPortEventType)qualifier.Type, (IolinkPortEventMode)qualifier.Mode);
			}
			#endregion
		}
		#endregion

		protected override void WriteData(ushort index, byte subindex, byte[] data) {
			ushort code;
			Iqcomm.Assert(Iqcomm.mst_WriteOD(port, index, subindex, data, (ushort)data.Length, out code, error), error, code);
		}

		protected override byte[] ReadData(ushort index, byte subindex) {
			ushort code;
			// Replies are limited by the 255-byte shared buffer.
			short read = Iqcomm.mst_ReadOD(port, index, subindex, buffer, (ushort)buffer.Length, out code, error);
			Iqcomm.Assert(read, error, code);
			return Bytes.Extract(buffer, read);
		}

		#region Find
		/// <summary>
		/// The scan gets at most three seconds; if it has not finished, Result stays empty.
		/// </summary>
		public static string[] Find() {
			Iq2IolinkScan thread = new Iq2IolinkScan();
			thread.Launch();
			thread.Terminate(3000);

			return thread.Result;
		}
		#endregion
	}


	public class Iq2IolinkScan : TaskThread {
		public string[] Result = new string[0];


		protected override void ExecuteTask() {
			Result = GetAvailable();
		}

		public static string[] GetAvailable() {
			List<string> result = new List<string>();

			uint numberOfDevices;
			// WMI is queried only when an FTDI device is present and iqcomm.dll can be found.
			if (Ftd2xx.FT_CreateDeviceInfoList(out numberOfDevices) == 0 && numberOfDevices > 0 && Utils.DllExists("iqcomm.dll")) {
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Manufacturer LIKE 'FTDI' AND Caption LIKE 'USB Serial Port (COM%)' AND DeviceID LIKE '%PID_6015%'")) {
					foreach (ManagementObject item in searcher.Get()) {
						string[] ports = System.IO.Ports.SerialPort.GetPortNames();
						// A port name counts only in parentheses in the WMI caption, so "(COM1)" does not match "(COM10)".
						string[] names = Array.FindAll<string>(ports, i => item["Caption"].ToString().Contains("(" + i + ")"));
						Array.ForEach<string>(names, i => result.Add(i));
					}
				}
			}

			return result.ToArray();
		}
	}
}
