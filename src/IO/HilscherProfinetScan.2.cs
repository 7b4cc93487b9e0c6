using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class HilscherProfinetScan : TaskThread
    {
        #region Members
        
        /// <summary>
        /// Stays empty unless the scan completes.
        /// </summary>
        public byte[] Result = new byte[0];

        #endregion Members

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        /// <summary>
        /// Returns the numbers of boards whose first channel runs PROFINET firmware of major
        /// version 3 or later; driver failures give an empty or partial list instead of throwing.
        /// </summary>
        public static byte[] GetAvailable()
        {
            List<byte> result = new List<byte>();

            IntPtr dhandle;
            if (Cifx32dll.xDriverOpen(out dhandle) == 0)
            {
                Cifx32dllDriverInfo info;
                if (Cifx32dll.xDriverGetInformation(dhandle, Marshal.SizeOf(typeof(Cifx32dllDriverInfo)), out info) == 0)
                {
                    for (int i = 0; i < info.BoardCount; i++)
                    {
                        Cifx32dllChannelInfo channel;
                        // Boards that cannot be enumerated are skipped.
                        if (Cifx32dll.xDriverEnumChannels(dhandle, i, 0, Marshal.SizeOf(typeof(Cifx32dllChannelInfo)), out channel) == 0 && channel.FirmwareName.Contains("PROFINET") && channel.FirmwareMajorVersion >= 3)
                            result.Add((byte)i);
                    }
                }
                Cifx32dll.xDriverClose(dhandle);
            }

            return result.ToArray();
        }
    }
}
