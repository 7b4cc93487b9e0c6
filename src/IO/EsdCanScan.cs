/*
 * Finds usable ESD nets by trying to open nets 0 to 9 and closing each one that opened. The scan
 * runs as a TaskThread, so the caller can bound how long it waits.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
	public class EsdCanScan : TaskThread
	{
		#region Öffentliche Felder

		/// <summary>
		/// Starts empty, so a reader sees no nets until ExecuteTask has assigned the scan result.
		/// </summary>
		public byte [] Result = new byte[0];

		#endregion

		#region Interne Methoden

		protected override void ExecuteTask ()
		{
			Result = GetAvailable();
		}

		#endregion

		#region Öffentliche Methoden

		public static byte [] GetAvailable ()
		{
			var available = new List<byte>();
			/* Hier werden alle Netzwerke nach einer erfolgreichen 
			 * Öffnung getestet, was möglicherweise länger dauert und 
			 * daher im Task ausgeführt wird. */
			for (byte net = 0; net < 10; net++)
				if (Ntcan.canOpen(net, 0, -1, -1, 0, 0, out IntPtr handle) == NtcanReturnCode.Success)
				{
					available.Add(net);
					Ntcan.canClose(handle);
				}
			return available.ToArray();
		}

		#endregion
	}
}
