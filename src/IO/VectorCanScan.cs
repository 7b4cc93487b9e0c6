using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
  /// <summary>
  /// Thread task that lists the indices of non-virtual CAN channels. Result is an empty array until
  /// the task has finished.
  /// </summary>
  public class VectorCanScan : TaskThread
  {
    public Byte[] Result = new Byte[0];

    protected override void ExecuteTask()
    {
      Result = GetAvailable();
    }

    public static Byte[] GetAvailable()
    {
      var list = new List<Byte>();

      // Driver errors yield an empty or partial list instead of throwing. The driver is closed
      // whenever it was opened.
      if (Vxlapi.xlOpenDriver() == VxlapiReturnCode.Ok)
      {
        var configuration = new VxlapiDriverConfiguration();

        if (Vxlapi.xlGetDriverConfig(ref configuration) == VxlapiReturnCode.Ok)
        {
          foreach (var entry in configuration.Channels)
          {
            var channelInfo = entry;

            if (channelInfo.BusOptions.Bus == VxlapiBusType.Can && channelInfo.ChannelType != VxlapiHardwareType.Virtual)
            {
              list.Add(channelInfo.ChannelIndex);
            }
          }
        }

        Vxlapi.xlCloseDriver();
      }

      return list.ToArray();
    }
  }
}
