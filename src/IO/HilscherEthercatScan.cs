/*
 * Lists the card numbers whose channel 0 firmware name contains "EtherCAT Master". It opens the
 * driver, reads the board count and checks each card in turn.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port for a Hilscher Channel scan thread
	/// </summary>

	public class HilscherEthercatScan : TaskThread
	{
		public byte[] Result = new byte[0];

		protected override void ExecuteTask()
		{
			Result = GetAvailable();
		}

		public static byte[] GetAvailable()
		{
			List<byte> result = new List<byte>();
			// Nothing here throws: a driver that does not open gives an empty array, and a card
			// whose channel query fails is skipped. Once the driver is open, it is always closed.
			if (Cifx32dll.xDriverOpen(out IntPtr handle) == Cifx32dllReturnCode.Ok)
			{
				if (Cifx32dll.xDriverGetInformation(handle, Marshal.SizeOf(typeof(Cifx32dllDriverInfo)), out Cifx32dllDriverInfo info) == Cifx32dllReturnCode.Ok)
					for (byte card = 0; card < info.BoardCount; ++card)
						if (Cifx32dll.xDriverEnumChannels(handle, card, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out Cifx32dllChannelInfo cinfo) == Cifx32dllReturnCode.Ok)
							if (cinfo.FirmwareName.Contains("EtherCAT Master"))
								result.Add(card);
				Cifx32dll.xDriverClose(handle);
			}
			return result.ToArray();
		}
	}
}
