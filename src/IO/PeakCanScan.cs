/*
 * Lists CAN devices by querying the device condition for every value of PcanbasicCanDevice. It
 * keeps each device whose query succeeds with a nonzero value. ExecuteTask does this on a
 * TaskThread and stores the list in Result.
 */
using Selvinex.Common;
using Selvinex.Wrapping;
using System;
using System.Collections.Generic;

namespace Selvinex.IO
{
    public class PeakCanScan : TaskThread
    {
        public PcanbasicCanDevice[] Result = new PcanbasicCanDevice[] { };


        protected override void ExecuteTask()
        {
            Result = GetAvailable();
        }


        public static PcanbasicCanDevice[] GetAvailable()
        {
            List<PcanbasicCanDevice> devices = new List<PcanbasicCanDevice>();
            foreach (PcanbasicCanDevice device in Enum.GetValues(typeof(PcanbasicCanDevice)))
            {
                if (Pcanbasic.CAN_GetValue(device, PcanbasicParameterType.DeviceCondition, out uint value, 4) == PcanbasicReturnCode.Ok && value != 0)
                    devices.Add(device);
            }
            return devices.ToArray();
        }
    }
}
