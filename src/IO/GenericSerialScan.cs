/*
 * Lists the COM port numbers known to the system, sorted ascending, either as a task thread's
 * Result or by a direct call.
 */
using System.Collections.Generic;
using Selvinex.Common;

namespace Selvinex.IO
{
	/// <summary>
	/// IO - Port for a COM port scan thread
	/// </summary>

	public class GenericSerialScan : TaskThread
	{
		public byte[] Result = new byte[0];

		protected override void ExecuteTask()
		{
			Result = GetAvailable();
		}

		public static byte[] GetAvailable()
		{
			List<byte> result = new List<byte>();

			// Only names whose suffix after "COM" parses as a byte are kept.
			foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
				if (byte.TryParse(s.Substring(GenericSerial.COM_PREFIX.Length), out byte i))
					result.Add(i);

			result.Sort();
			return result.ToArray();
		}
	}
}
