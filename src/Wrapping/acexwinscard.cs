using System;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Bit flags, so a preferred protocol can be T0 | T1; Unset means no protocol chosen.
  /// </summary>
  [Flags]
  public enum WinscardProtocol : uint
  {
    Unset = 0,
    T0 = 0x1,
    T1 = 0x2,
    Raw = 0x4,
    T15 = 0x8
  }

  public enum WinscardShareMode : uint
  {
    Exclusive = 1,
    Shared = 2,
    Direct = 3
  }

  /// <summary>
  /// Ordered levels of reader state, not flags; a higher value means the card has progressed
  /// further.
  /// </summary>
  public enum WinscardState : uint
  {
    Unknown = 0x00,
    Absent = 0x01,
    Present = 0x02,
    Swallowed = 0x03,
    Powered = 0x04,
    Negotiable = 0x05,
    Specific = 0x06
  }

  public enum WinscardDispositionAction : uint
  {
    Leave = 0,
    Reset = 1,
    Unpower = 2,
    Eject = 3
  }

  /// <summary>
  /// Attribute ids encode a class in the upper word and an item in the lower word, e.g. 0x00090303
  /// is class 9, item 0x0303.
  /// </summary>
  public enum WinscardAttribute : uint
  {
    SyncProtocolTypes = 0x00030126,
    CurrentClk = 0x00080202,
    CurrentEbcEncoding = 0x0008020B,
    UserToCardAuthDevice = 0x00050140,
    CurrentF = 0x00080203,
    CurrentD = 0x00080204,
    CurrentN = 0x00080205,
    CurrentW = 0x00080206,
    /// <summary>
    /// Same value as DeviceFriendlyNameA; the unsuffixed and ANSI names share one id, as do
    /// DeviceSystemName and DeviceSystemNameA.
    /// </summary>
    DeviceFriendlyName = 0x7FFF0003,
    VendorIfdSerialNo = 0x00010103,
    EscReset = 0x0007A000,
    Characteristics = 0x00060150,
    CurrentIfsc = 0x00080207,
    CurrentIfsd = 0x00080208,
    MaxClk = 0x00030122,
    MaxDataRate = 0x00030124,
    CurrentProtocolType = 0x00080201,
    AtrString = 0x00090303,
    EscAuthRequest = 0x0007A005,
    DeviceSystemNameA = 0x7FFF0004,
    DeviceSystemNameW = 0x7FFF0006,
    DefaultClk = 0x00030121,
    MaxIfsd = 0x00030125,
    VendorName = 0x00010100,
    AsyncProtocoltypes = 0x00030120,
    DeviceUnit = 0x7FFF0001,
    DeviceFriendlyNameA = 0x7FFF0003,
    DeviceFriendlyNameW = 0x7FFF0005,
    SupressT1IfsRequest = 0x7FFF0007,
    CurrentBwt = 0x00080209,
    CurrentCwt = 0x0008020A,
    IccPresence = 0x00090300,
    EscCancel = 0x0007A003,
    DeviceInUse = 0x7FFF0002,
    UserAuthInputDevice = 0x00050142,
    CurentIoState = 0x00090302,
    DeviceSystemName = 0x7FFF0004,
    VendorIfdType = 0x00010101,
    DefaultDataRate = 0x00030123,
    IccTypePerAtr = 0x00090304,
    VendorIfdVersion = 0x00010102,
    ChannelId = 0x00020110,
    PowerMgmtSupport = 0x00040131,
    ExtendedBwt = 0x0008020C,
    IccInterfaceStatus = 0x00090301,
    MaxInput = 0x0007A007
  }

  /// <summary>
  /// Scope of the resource manager context; User is zero.
  /// </summary>
  public enum WinscardContextScope : uint
  {
    User = 0,
    Terminal = 1,
    System = 2,
    Global = 3
  }

  /// <summary>
  /// Unsigned because the smart card errors set the top bit, e.g. 0x80100001; ErrorBrokenPipe is a
  /// plain Win32 code and lacks that prefix.
  /// </summary>
  public enum WinscardReturnCode : uint
  {
    Ok = 0x00000000,
    ErrorBrokenPipe = 109,
    SCardFInternalError = 0x80100001,
    SCardECancelled = 0x80100002,
    SCardEInvalidHandle = 0x80100003,
    SCardEInvalidParameter = 0x80100004,
    SCardEInvalidTarget = 0x80100005,
    SCardENoMemory = 0x80100006,
    SCardFWaitedTooLong = 0x80100007,
    SCardEInsufficientBuffer = 0x80100008,
    SCardEUnknownReader = 0x80100009,
    SCardETimeout = 0x8010000A,
    SCardESharingViolation = 0x8010000B,
    SCardENoSmartCard = 0x8010000C,
    SCardEUnknownCard = 0x8010000D,
    SCardECantDispose = 0x8010000E,
    SCardEProtoMismatch = 0x8010000F,
    SCardENotReady = 0x80100010,
    SCardEInvalidValue = 0x80100011,
    SCardESystemCancelled = 0x80100012,
    SCardFCommError = 0x80100013,
    SCardFUnknownError = 0x80100014,
    SCardEInvalidAtr = 0x80100015,
    SCardENotTransacted = 0x80100016,
    SCardEReaderUnavailable = 0x80100017,
    SCardPShutdown = 0x80100018,
    SCardEPciTooSmall = 0x80100019,
    SCardEReaderUnsupported = 0x8010001A,
    SCardEDuplicateReader = 0x8010001B,
    SCardECardUnsupported = 0x8010001C,
    SCardENoService = 0x8010001D,
    SCardEServiceStopped = 0x8010001E,
    SCardEUnexpected = 0x8010001F,
    SCardEIccInstallation = 0x80100020,
    SCardEIccCreateOrder = 0x80100021,
    SCardEUnsupportedFeature = 0x80100022,
    SCardEDirNotFound = 0x80100023,
    SCardEFileNotFound = 0x80100024,
    SCardENoDir = 0x80100025,
    SCardENoFile = 0x80100026,
    SCardENoAccess = 0x80100027,
    SCardEWriteTooMany = 0x80100028,
    SCardEBadSeek = 0x80100029,
    SCardEInvalidChv = 0x8010002A,
    SCardEUnknownResMng = 0x8010002B,
    SCardENoSuchCertificate = 0x8010002C,
    SCardECertificateUnavailable = 0x8010002D,
    SCardENoReadersAvailable = 0x8010002E,
    SCardECommDataLost = 0x8010002F,
    SCardENoKeyContainer = 0x80100030,
    SCardEServerTooBusy = 0x80100031,
    SCardEPinCacheExpired = 0x80100032,
    SCardENoPinCache = 0x80100033,
    SCardEReadOnlyCard = 0x80100034,
    /// <summary>
    /// Codes from 0x80100065 up are warnings about the card state rather than failures of the call
    /// itself.
    /// </summary>
    SCardWUnsupportedCard = 0x80100065,
    SCardWUnresponsiveCard = 0x80100066,
    SCardWUnpoweredCard = 0x80100067,
    SCardWResetCard = 0x80100068,
    SCardWRemovedCard = 0x80100069,
    SCardWSecurityViolation = 0x8010006A,
    SCardWWrongChv = 0x8010006B,
    SCardWChvBlocked = 0x8010006C,
    SCardWEof = 0x8010006D,
    SCardWCancelledByUser = 0x8010006E,
    SCardWCardNotAuthenticated = 0x8010006F,
    SCardWCacheItemNotFound = 0x80100070,
    SCardWCacheItemStale = 0x80100071,
    SCardWCacheItemTooBig = 0x80100072
  }
}
