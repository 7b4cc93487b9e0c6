using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
    public class SoftingCanScan : TaskThread
    {
        public string[] Result = new string[0];

        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }

        public static string[] GetAvailable()
        {
            List<string> result = new List<string>();
            uint count = 0;

            // The first call asks only for the channel count; counts of 0 or 255 and above are
            // treated as no result.
            if (Canl2.CANL2_get_all_CAN_channels_dot_net(ref count, null) == 0 && count > 0 && count < 255)
            {
                uint c2 = 0;
                // Asks for the count again and goes on only if it is unchanged, so the buffers
                // match the list about to be filled.
                if (Canl2.CANL2_get_all_CAN_channels_dot_net(ref c2, null) == 0 && count == c2)
                {
                    Canl2ChannelInfo[] info = new Canl2ChannelInfo[c2];
                    IntPtr[] ptr = new IntPtr[c2];
                    for (uint i = 0; i < c2; i++)
                    {
                        info[i] = new Canl2ChannelInfo();
                        // One unmanaged block per channel, since the driver fills an array of
                        // pointers rather than managed structures.
                        ptr[i] = Marshal.AllocCoTaskMem(Marshal.SizeOf(info[i]));
                        Marshal.StructureToPtr(info[i], ptr[i], false);
                    }
                    if (Canl2.CANL2_get_all_CAN_channels_dot_net(ref count, ptr) == 0 && count == c2)
                    {
                        for (uint i = 0; i < count; i++)
                        {
                            Marshal.PtrToStructure(ptr[i], info[i]);
                            result.Add(info[i].Name);
                        }
                    }
                    // Blocks are freed whether or not the fill call succeeded.
                    for (uint i = 0; i < c2; i++)
                    { Marshal.FreeCoTaskMem(ptr[i]); }
                }
            }
            return result.ToArray();
        }
    }
}
