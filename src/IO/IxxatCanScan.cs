/*
 * Lists the object identifiers of attached Ixxat VCI devices, either directly through GetAvailable
 * or on a TaskThread whose ExecuteTask stores the list in Result. A failed open or reset yields an
 * empty array, and enumeration ends at the first non-zero status.
 */
using System;
using System.Collections.Generic;

using Selvinex.Common;

using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class IxxatCanScan : TaskThread
    {
        public long[] Result = new long[0];

        protected override void ExecuteTask()
        {
            this.Result = GetAvailable();
        }

        public static long[] GetAvailable()
        {
            var result = new List<long>();

            if (Vcinpl.vciEnumDeviceOpen(out IntPtr handle) == VcinplReturnCode.Ok)
            {
                if (Vcinpl.vciEnumDeviceReset(handle) == VcinplReturnCode.Ok)
                while (Vcinpl.vciEnumDeviceNext(handle, out VcinplDeviceInfo item) == VcinplReturnCode.Ok)
                {
                    result.Add(item.ObjectIdentifier);
                }

                Vcinpl.vciEnumDeviceClose(handle);
            }

            return result.ToArray();
        }
    }
}
