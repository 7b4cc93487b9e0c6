/*
 * Finds the COM port numbers of Ixxat SimplyCan adapters by asking WMI for Plug and Play devices
 * whose caption holds "(COM" and whose device ID holds VID_08D8. Each caption is then matched to
 * the serial port names present. On a 32-bit operating system the query is skipped and the list is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;

using Selvinex.Common;

namespace Selvinex.IO
{
    public class IxxatSimplyCanScan : TaskThread
    {
        public byte[] Result = new byte[0];

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        public static byte[] GetAvailable()
        {
            List<byte> result = new List<byte>();
            
            if (Environment.Is64BitOperatingSystem)
            {
                using (var searcher = new ManagementObjectSearcher(string.Format("SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%({0}%)' AND DeviceID LIKE '%VID_08D8%'", IxxatSimplyCan.COM_PREFIX)))
                {
                    var collection = searcher.Get();

                    foreach (ManagementObject item in collection)
                    {
                        // A caption containing "(COM4)" matches port COM4 and adds 4.
                        Array.ForEach(Array.FindAll(System.IO.Ports.SerialPort.GetPortNames(), i => item["Caption"].ToString().Contains("(" + i + ")")), i => result.Add(byte.Parse(i.Substring(IxxatSimplyCan.COM_PREFIX.Length))));
                    }
                }
            }

            return result.ToArray();
        }
    }
}
