/*
 * Scans every board the cifX driver reports and returns the indices whose channel 0 runs PROFINET
 * firmware with a major version of at least 3. Driver or query failures leave the list shorter or
 * empty rather than throwing. The driver handle is closed only when it was opened.
 */
using System;
using System.Collections.Generic;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class HilscherProfinetScan : TaskThread
    {
        /// <summary>
        /// Replaced when the task runs, and stays empty otherwise.
        /// </summary>
        public byte[] Result = new byte[0];

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        public static byte[] GetAvailable()
        {
            List<byte> result = new List<byte>();

            if (Cifx32dll.xDriverOpen(out IntPtr dhandle) == Cifx32dllReturnCode.Ok)
            {
                if (Cifx32dll.xDriverGetInformation(dhandle, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Cifx32dllDriverInfo)), out Cifx32dllDriverInfo info) == Cifx32dllReturnCode.Ok)
                {
                    for (int i = 0; i < info.BoardCount; i++)
                    {
                        // A board counts only if its channel 0 can be read, the firmware name
                        // contains "PROFINET", and the major version is 3 or higher.
                        if (Cifx32dll.xDriverEnumChannels(dhandle, i, 0, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out Cifx32dllChannelInfo channel) == Cifx32dllReturnCode.Ok &&
                        channel.FirmwareName.Contains("PROFINET") && channel.FirmwareMajorVersion >= 3)
                        {
                            result.Add((byte)i);
                        }
                    }
                }

                Cifx32dll.xDriverClose(dhandle);
            }

            return result.ToArray();
        }
    }
}
