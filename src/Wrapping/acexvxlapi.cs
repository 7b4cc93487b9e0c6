using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Up to 64 channel entries are always marshalled; only the first ChannelCount are valid.
  /// </summary>
  public struct VxlapiDriverConfiguration
  {
    public uint DllVersion;
    public uint ChannelCount;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public uint[] Reserved;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public VxlapiChannelInfo[] Channels;
  }

  public struct VxlapiBusParametrization
  {
    public VxlapiBusType Bus;
    public uint Bitrate;
    public byte Sjw;
    public byte Tseg1;
    public byte Tseg2;
    public byte Sam;
    public VxlapiOutputMode Mode;
    /// <summary>
    /// Reserved pads the parameter block to its fixed native size; the array needs exactly 23 bytes
    /// when passed in.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 23)]
    public byte[] Reserved;
  }

  public enum VxlapiOutputMode : byte
  {
    Silent = 0,
    Normal = 1,
    TransmitOff = 2,
    Sja1000Silent = 3
  }

  public enum VxlapiHardwareType : byte
  {
    Unknown = 0,
    Virtual = 1,
    CanCardX = 2,
    CanAc2Pci = 6,
    CanCardY = 12,
    CanCardXl = 15,
    CanCaseXl = 21,
    CanBoardXl = 25,
    CanBoardXlPxi = 27,
    Vn2600 = 29,
    Vn3300 = 37,
    Vn3600 = 39,
    Vn7600 = 41,
    CanCardXle = 43,
    Vn8900 = 45,
    Vn8950 = 47
  }

  /// <summary>
  /// Pack = 1 removes padding, so ChannelMask directly follows the single ChannelIndex byte;
  /// changing packing or field order breaks every later offset.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct VxlapiChannelInfo
  {
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string ChannelName;
    public VxlapiHardwareType ChannelType;
    public byte HardwareIndex;
    public byte HardwareChannel;
    public ushort TransceiverType;
    public uint TransceiverState;
    public byte ChannelIndex;
    public ulong ChannelMask;
    public uint ChannelCapabilities;
    public uint BusCapabilities;
    public byte BusActive;
    public uint BusType;
    public VxlapiBusParametrization BusOptions;
    public uint DriverVersion;
    public uint ApiVersion;
    /// <summary>
    /// Private but still part of the layout; removing it shifts SerialNumber and all fields after
    /// it.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    uint[] Reserved1;
    public uint SerialNumber;
    public uint ProductNumber;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string TransceiverName;
    public uint CabFlags;
    public uint DominantTimeout;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    uint[] Reserved2;
  }

  /// <summary>
  /// Power-of-two values, so a bus capability mask can hold several types at once.
  /// </summary>
  public enum VxlapiBusType : uint
  {
    Unknown = 0,
    Can = 1,
    Lin = 2,
    FlexRay = 4,
    Most = 16,
    DaIO = 64,
    HwSync = 128,
    J1708 = 256
  }

  /// <summary>
  /// Zero is success and Pending is positive, so any nonzero result is not a plain failure.
  /// </summary>
  public enum VxlapiReturnCode : int
  {
    Ok = 0,
    Pending = 1,
    QueueIsEmpty = 10,
    QueueIsFull = 11,
    TransmitNotPossible = 12,
    NoLicense = 14,
    WrongParameter = 101,
    TwiceRegister = 110,
    InvalidChannelIndex = 111,
    InvalidAccess = 112,
    PortIsOffline = 113,
    ChannelIsOnline = 116,
    NotImplemented = 117,
    InvalidPort = 118,
    HardwareNotReady = 120,
    CommandTimeout = 121,
    HardwareNotPresent = 129,
    NotifyAlreadyActive = 131,
    NoResources = 152,
    WrongChipType = 153,
    WrongCommand = 154,
    InvalidHandle = 155,
    CannotOpenDriver = 201,
    WrongBusType = 202,
    DllNotFound = 203,
    ConnectionBroken = 210,
    ConnectionClosed = 211,
    InvalidStreamName = 212,
    ConnectionFailed = 213,
    StreamNotFound = 214,
    StreamNotConnected = 215,
    QueueOverrun = 216,
    UnspecifiedError = 255
  }

  /// <summary>
  /// Single-bit values, so a reported state may need masking instead of equality checks.
  /// </summary>
  public enum VxlapiBusState : byte
  {
    Off = 0x01,
    Passive = 0x02,
    Warning = 0x04,
    Active = 0x08
  }

  public enum VxlapiMessageType : byte
  {
    NoCommand = 0,
    ReceiveMessage = 1,
    ChipState = 4,
    Transceiver = 6,
    Timer = 8,
    TransmitMessage = 10,
    SyncPulse = 11,
    ApplicationNotification = 15,
    LinMessage = 20,
    LinErrorMessage = 21,
    LinSyncError = 22,
    LinNoAnswer = 23,
    LinWakeUp = 24,
    LinSleep = 25,
    LinCrcInfo = 26,
    ReceiveDaioData = 32
  }

  public struct VxlapiBusMessage
  {
    public VxlapiMessageType Type;
    public byte Channel;
    public ushort Transmission;
    public ushort Port;
    public ushort Reserved;
    public ulong Timestamp;
    public VxlapiMessageData Data;
  }

  /// <summary>
  /// Can and Chip overlap at offset zero; read only the member that matches the message Type.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct VxlapiMessageData
  {
    [FieldOffset(0)]
    public VxlapiCanMessage Can;
    [FieldOffset(0)]
    public VxlapiChipState Chip;
  }

  [Flags]
  public enum VxlapiCanFlags : ushort
  {
    None = 0x0000,
    ErrorFrame = 0x0001,
    Overrun = 0x0002,
    LineError = 0x0004,
    WakeUp = 0x0008,
    RemoteFrame = 0x0010,
    Reserved = 0x0020,
    TransmitCompleted = 0x0040,
    TransmitRequest = 0x0080
  }

  public struct VxlapiCanMessage
  {
    public UInt32 Identifier;
    public VxlapiCanFlags Flags;
    /// <summary>
    /// Count of data bytes used in Frame, at most eight for a classic CAN frame.
    /// </summary>
    public ushort Length;
    public ulong Reserved1;
    public ulong Frame;
    public ulong Reserved2;
  }

  public struct VxlapiChipState
  {
    public VxlapiBusState State;
    public byte TrasmitErrors;
    public byte ReceiveErrors;
  }
}
