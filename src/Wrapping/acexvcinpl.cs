using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Layout of the adapter info block as the native CAN interface fills it; strings are cut to 128
  /// and 126 characters.
  /// </summary>
  public struct VcinplDeviceInfo
  {
    public long ObjectIdentifier;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] DeviceClass;
    public uint DriverVersion;
    public uint HardwareVersion;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] HardwareIdentifier;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    public string Description;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 126)]
    public string Manufacturer;
    public ushort DriverRelease;
  }

  public enum VcinplControllerChip : byte
  {
    Unknown = 0,
    Intel82527 = 1,
    Intel82C200 = 2,
    Intel82C90 = 3,
    Intel82C92 = 4,
    PhilipsSja1000 = 5,
    Infineon82C900 = 6,
    MotorolaToucan = 7,
    FreescaleStar12 = 8,
    FreescaleColdfire = 9,
    AlteraFpga = 10
  }

  public enum VcinplBusType : byte
  {
    None = 0x00,
    Can = 0x01,
    Lin = 0x02,
    FlexRay = 0x03
  }

  public struct VcinplBusController
  {
    public VcinplControllerChip Chip;
    public VcinplBusType Bus;
  }

  /// <summary>
  /// Count says how many of the 32 Controllers slots are valid; entries beyond it carry no meaning.
  /// </summary>
  public struct VcinplDeviceHardware
  {
    public ushort Count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public VcinplBusController[] Controllers;
  }

  public struct VcinplControllerStatus
  {
    public byte OperatingMode;
    /// <summary>
    /// Btr0 and Btr1 hold the raw bit timing register bytes of the CAN controller.
    /// </summary>
    public byte Btr0;
    public byte Btr1;
    public byte BusLoad;
    public uint StatusValue;
  }

  public struct VcinplChannelStatus
  {
    public VcinplControllerStatus Controller;
    public uint Active;
    public uint RxOverrun;
    public byte RxLoad;
    public byte TxLoad;
  }

  public enum VcinplMessageType : byte
  {
    DataFrame = 0x00,
    InfoFrame = 0x01,
    ErrorFrame = 0x02,
    StatusFrame = 0x03,
    WakeUpFrame = 0x04,
    TimerOverrun = 0x05,
    TimerReset = 0x06
  }

  /// <summary>
  /// Pack = 1 keeps the 8-byte Frame at offset 12 with no padding, giving a 20-byte message;
  /// default packing would move it to 16.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct VcinplCanMessage
  {
    public UInt32 Time;
    public UInt32 Identifier;
    public VcinplMessageType Type;
    public byte Reserved;
    public byte Flags;
    public byte Filter;
    /// <summary>
    /// Up to eight data bytes packed into a single 64-bit value.
    /// </summary>
    public UInt64 Frame;
  }

  /// <summary>
  /// Unsigned because every error code has the top bit set, e.g. 0xE0010001, which does not fit in
  /// a signed int enum.
  /// </summary>
  public enum VcinplReturnCode : uint
  {
    Ok = 0x00000000,
    UnexpectedFailure = 0xE0010001,
    NotImplemented = 0xE0010002,
    OutOfMemory = 0xE0010003,
    InvalidParameter = 0xE0010004,
    InterfaceNotSupported = 0xE0010005,
    InvalidPointer = 0xE0010006,
    InvalidHandle = 0xE0010007,
    OperationAborted = 0xE0010008,
    UnspecifiedError = 0xE0010009,
    AccessDenied = 0xE001000A,
    OperationTimeout = 0xE001000B,
    ResourceBusy = 0xE001000C,
    DataPending = 0xE001000D,
    DataNotAvailable = 0xE001000E,
    NoMoreEntries = 0xE001000F,
    NotInitialized = 0xE0010010,
    AlreadyInitialized = 0xE0010011,
    ReceiveQueueEmpty = 0xE0010012,
    TransmitQueueFull = 0xE0010013,
    BufferOverflow = 0xE0010014,
    InvalidState = 0xE0010015,
    ObjectAlreadyExists = 0xE0010016,
    InvalidIndex = 0xE0010017,
    EndOfFile = 0xE0010018,
    PortDisconnected = 0xE0010019,
    WrongFlashFirmwareVersion = 0xE0010020
  }
}
