using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Field order and sizes form the byte layout the native USB master library expects; the fixed
  /// arrays need exactly SizeConst elements before being passed in.
  /// </summary>
  public struct Tmgiolusbif20ModeInfo
  {
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] ComPort;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] DeviceId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] VendorId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] FunctionId;
    public byte ActualMode;
    public byte SensorState;
    public byte MasterCycle;
    public byte CurrentBaudrate;
  }

  /// <summary>
  /// Byte-for-byte layout of a port configuration block; reordering fields or changing an array
  /// size shifts every later field.
  /// </summary>
  public struct Tmgiolusbif20PortConfiguration
  {
    public byte PortModeDetails;
    public byte TargetMode;
    public byte ConfiguredRevision;
    public byte DataStorageConfiguration;
    public byte Synchronisation;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] FunctionId;
    public byte InspectionLevel;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] VendorId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] DeviceId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] SerialNumber;
    /// <summary>
    /// Input and output lengths are single bytes, so process data per direction is capped at 255
    /// bytes.
    /// </summary>
    public byte InputLength;
    public byte OutputLength;
  }

  public struct Tmgiolusbif20EventInfo
  {
    public ushort Number;
    public ushort Port;
    public ushort EventCode;
    public byte Instance;
    public byte Mode;
    public byte Type;
    public byte ProcessDataValid;
    public byte LocalGenerated;
  }

  /// <summary>
  /// Fixed-width strings: longer values are cut to 8, 16 or 100 characters when marshalled.
  /// </summary>
  public struct Tmgiolusbif20UsbDevice
  {
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
    public string Name;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string ProductCode;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
    public string ViewName;
  }

  /// <summary>
  /// Always 255 slots whatever the number of connected devices; unused entries hold empty strings.
  /// </summary>
  public struct Tmgiolusbif20DeviceList
  {
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
    public Tmgiolusbif20UsbDevice[] Devices;
  }

  /// <summary>
  /// Bit flags that can combine, e.g. 0x0D means Connected, EventAvailable and ProcessDataValid
  /// together.
  /// </summary>
  [Flags]
  public enum Tmgiolusbif20StatusInfo
  {
    None = 0x00,
    Connected = 0x01,
    Preoperate = 0x02,
    EventAvailable = 0x04,
    ProcessDataValid = 0x08,
    WrongSensor = 0x10,
    SensorStateUnknown = 0x80
  }

  /// <summary>
  /// Negative values are library failures, zero is success and positive values report a state of
  /// the command, so checking for less than zero alone misses cases such as ServicePending.
  /// </summary>
  public enum Tmgiolusbif20ReturnCode : int
  {
    FirmwareNotCompatible = -16,
    FunctionCalledFromCallback = -15,
    FunctionDelayed = -14,
    FunctionNotImplemented = -13,
    FunctionStateConflict = -12,
    WrongCommand = -11,
    WrongParameter = -10,
    WrongDevice = -9,
    NoEvent = -8,
    UnknownHandle = -7,
    UartTimeout = -6,
    ConnectionLost = -5,
    OutOfMemory = -4,
    DeviceTimeout = -3,
    DeviceNotAvailable = -2,
    InternalError = -1,
    Ok = 0,
    CommandStateConflict = 1,
    CommandNotSupported = 2,
    ServicePending = 3,
    WrongParameterStack = 4
  }

  /// <summary>
  /// Error codes that a device may return for an ISDU request; all sit above 0x8000.
  /// </summary>
  public enum Tmgiolusbif20IsduError : int
  {
    APP_DEV = 0x8000,
    IDX_NOTAVAIL = 0x8011,
    SUBIDX_NOTAVAIL = 0x8012,
    SERV_NOTAVAIL = 0x8020,
    SERV_NOTAVAIL_LOCCTRL = 0x8021,
    SERV_NOTAVAIL_DEVCTRL = 0x8022,
    IDX_NOT_WRITEABLE = 0x8023,
    PAR_VALOUTOFRNG = 0x8030,
    PAR_VALGTLIM = 0x8031,
    PAR_VALLTLIM = 0x8032,
    VAL_LENOVRRUN = 0x8033,
    VAL_LENUNDRUN = 0x8034,
    FUNC_NOTAVAIL = 0x8035,
    FUNC_UNAVAILTEMP = 0x8036,
    PAR_SETINVALID = 0x8040,
    PAR_SETINCONSIST = 0x8041,
    APP_DEVNOTRDY = 0x8082
  }
}
