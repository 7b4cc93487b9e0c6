using System;
using System.Linq;
using System.Text;
using Selvinex.Common;
using Selvinex.Wrapping;

namespace Selvinex.IO
{
  /// <summary>
  /// CAN port on one physical Vector channel chosen by channel index.
  /// </summary>
  public class VectorCan : CanPort
  {
    public const CommunicationPortInterfaceVendor INTERFACE_VENDOR = CommunicationPortInterfaceVendor.Vector;

    private const string CHANNEL_PREFIX = "Channel";

    private IntPtr handle;

    public byte Index { get; private set; }

    private UInt64 Access
    {
      get
      {
        // One bit per channel, e.g. index 3 gives 0x8. The shift count is taken modulo 64, so the
        // index must stay below 64.
        return (UInt64)(1L) << Index;
      }
    }

    public VectorCan(byte index, CanPortBaudRate rate) : base(CommunicationPortInterfaceVendor.Vector, CHANNEL_PREFIX + index, rate)
    {
      Index = index;
    }

    public static bool TryParse(string s, out VectorCan result)
    {
      result = null;

      Byte index;
      CanPortBaudRate rate;

      // Needs exactly four words: "CAN", "Vector", "Channel<n>" with n a byte, and "@" followed by
      // a CanPortBaudRate value.
      var words = Strings.GetWords(s);

      if (
        words.Length == 4 &&
        words[0] == CommunicationPortInterfaceType.CAN.ToString() &&
        words[1] == CommunicationPortInterfaceVendor.Vector.ToString() &&
        words[2].StartsWith(CHANNEL_PREFIX) &&
        Byte.TryParse(words[2].Substring(CHANNEL_PREFIX.Length), out index) &&
        words[3].StartsWith(BAUD_PREFIX) &&
        Enum.TryParse(words[3].Substring(BAUD_PREFIX.Length), out rate))
      {
        result = new VectorCan(index, rate);
      }

      return result != null;
    }

    protected override void OpenCan()
    {
      Vxlapi.Assert(Vxlapi.xlOpenDriver());

      VxlapiDriverConfiguration configuration = new VxlapiDriverConfiguration();

      Vxlapi.Assert(Vxlapi.xlGetDriverConfig(ref configuration));

      // Only a non-virtual CAN channel whose mask equals Access is opened; the first match wins.
      foreach (var channelInfo in configuration.Channels)
      {
        if (channelInfo.ChannelMask == Access && channelInfo.BusOptions.Bus == VxlapiBusType.Can && channelInfo.ChannelType != VxlapiHardwareType.Virtual)
        {
          // Init access is requested only when the channel's bitrate differs from Rate, the only
          // case in which the bitrate is set below.
          var testCapability = channelInfo.BusOptions.Bitrate == (UInt32)Rate ? 0UL : Access;

          Vxlapi.Assert(Vxlapi.xlOpenPort(out handle, Encoding.ASCII.GetBytes(GetType().Name), Access, ref testCapability, 32768u, 3u, VxlapiBusType.Can));

          if (channelInfo.BusOptions.Bitrate != (UInt32)Rate)
          {
            Vxlapi.Assert(Vxlapi.xlCanSetChannelBitrate(handle, Access, (UInt32)Rate));
          }

          Vxlapi.Assert(Vxlapi.xlCanSetChannelMode(handle, Access, 0, 0));
          Vxlapi.Assert(Vxlapi.xlCanSetReceiveMode(handle, 1, 0));
          Vxlapi.Assert(Vxlapi.xlCanSetChannelAcceptance(handle, Access, 4095u, 4095u, 1u));

          break;
        }
      }

      Vxlapi.Assert(Vxlapi.xlActivateChannel(handle, Access, VxlapiBusType.Can, 0));
    }

    protected override void ClosePort()
    {
      // Teardown reverses OpenCan: deactivate, close the port, then close the driver.
      Vxlapi.Assert(Vxlapi.xlDeactivateChannel(handle, Access));
      Vxlapi.Assert(Vxlapi.xlClosePort(handle));

      Vxlapi.Assert(Vxlapi.xlCloseDriver());
    }

    protected override void FlushPort()
    {
      Vxlapi.Assert(Vxlapi.xlFlushReceiveQueue(handle));
      Vxlapi.Assert(Vxlapi.xlCanFlushTransmitQueue(handle, Access));
    }

    protected override void SendFrame(CanFrame frame)
    {
      var message = new VxlapiBusMessage();
      UInt32 count = 1;

      message.Type = VxlapiMessageType.TransmitMessage;
      message.Data.Can.Identifier = frame.Identifier;
      message.Data.Can.Length = frame.Dlc;

      if (frame is RemoteFrame)
      {
        message.Data.Can.Flags = VxlapiCanFlags.RemoteFrame;
      }
      else
      {
        message.Data.Can.Frame = frame.Value;
      }

      // One message per call; count tells the driver how many are in the array.
      Vxlapi.Assert(Vxlapi.xlCanTransmit(handle, Access, ref count, new VxlapiBusMessage[] { message }));
    }

    /// <summary>
    /// Drains queued events one at a time until the first received frame without flags. Chip-state
    /// events passed on the way update state, and all other events are dropped. Leaves frame null
    /// when none is found.
    /// </summary>
    protected override void ReceiveFrame(out CanFrame frame, ref CanPortBusState state)
    {
      frame = null;

      UInt32 count;

      Vxlapi.Assert(Vxlapi.xlGetReceiveQueueLevel(handle, out count));

      if (count > 0)
      {
        var messages = new VxlapiBusMessage[1];

        // The loop is bounded by the queue level at entry, so later events wait for the next call.
        for (UInt32 n = 0; n < count; n++)
        {
          UInt32 size = (UInt32)messages.Length;

          Vxlapi.Assert(Vxlapi.xlReceive(handle, ref size, messages));

          if (size > 0)
          {
            if (messages[0].Type == VxlapiMessageType.ReceiveMessage && messages[0].Data.Can.Flags == VxlapiCanFlags.None)
            {
              // The length is clamped to 8 for the first length argument and to 15 for the second.
              frame = new CanFrame(messages[0].Data.Can.Identifier, (int)Math.Min(messages[0].Data.Can.Length, (UInt16)8), (int)Math.Min(messages[0].Data.Can.Length, (UInt16)15), messages[0].Data.Can.Frame);

              return;
            }
            else if (messages[0].Type == VxlapiMessageType.ChipState)
              switch (messages[0].Data.Chip.State)
              {
                case VxlapiBusState.Active:
                  state = CanPortBusState.Active;
                  break;

                case VxlapiBusState.Warning:
                  state = CanPortBusState.Warning;
                  break;

                case VxlapiBusState.Passive:
                  state = CanPortBusState.Passive;
                  break;

                case VxlapiBusState.Off:
                  state = CanPortBusState.Off;
                  break;
              }
          }
        }
      }
    }

    protected override void AcceptRange(UInt32 first, UInt32 last)
    {
      Vxlapi.Assert(Vxlapi.xlCanAddAcceptanceRange(handle, Access, first, last));
    }

    /// <summary>
    /// Runs the scan on a separate thread with a 3000 ms limit and returns the channel indices it
    /// found.
    /// </summary>
    public static byte[] Find()
    {
      var thread = new VectorCanScan();

      thread.Launch();
      thread.Terminate(3000);

      return thread.Result;
    }
  }
}
