using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  public enum WinusbPipeType : int
  {
    Control = 0,
    Isochronous = 1,
    Bulk = 2,
    Interrupt = 3
  }

  /// <summary>
  /// The buffer length for WinUsb_SetPipePolicy depends on the policy: PipeTransferTimeout takes a
  /// four-byte value in milliseconds, the others a single byte.
  /// </summary>
  public enum WinusbPolicyType : int
  {
    ShortPacketTerminate = 1,
    AutoClearStall = 2,
    PipeTransferTimeout = 3,
    IgnoreShortPackets = 4,
    AllowPartialReads = 5,
    AutoFlush = 6,
    RawIo = 7
  }

  /// <summary>
  /// Mirrors the standard 18-byte USB device descriptor; the default layout pads the two-byte
  /// fields to even offsets, so the byte order coincides.
  /// </summary>
  public struct WinusbDeviceDescriptor
  {
    public byte Length;
    public byte DescriptorType;
    public ushort UsbVersion;
    public byte DeviceClass;
    public byte DeviceSubClass;
    public byte DeviceProtocol;
    public byte MaxPacketSizeControl;
    public ushort VendorIdentifier;
    public ushort ProductIdentifier;
    public ushort DeviceVersion;
    public byte ManufacturerStringIndex;
    public byte ProductStringIndex;
    public byte SerialStringIndex;
    public byte ConfigurationNumber;
  }

  public struct WinusbInterfaceDescriptor
  {
    public byte Length;
    public byte DescriptorType;
    public byte InterfaceNumber;
    public byte AlternateSetting;
    public byte EndPoints;
    public byte InterfaceClass;
    public byte InterfaceSubClass;
    public byte InterfaceProtocol;
    public byte StringIndex;
  }

  /// <summary>
  /// Id carries the endpoint address; bit 7 set means an IN pipe, e.g. 0x81 reads from endpoint 1.
  /// </summary>
  public struct WinusbPipeInformation
  {
    public WinusbPipeType Type;
    public byte Id;
    public ushort MaxPacketSize;
    public byte Interval;
  }

  public static class Winusb
  {
    public const string DLL_NAME = "winusb.dll";

    /// <summary>
    /// file must be a handle opened with overlapped I/O on the device interface path; the returned
    /// handle has to be freed with WinUsb_Free before that file handle is closed.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_Initialize(
      IntPtr file,
      out IntPtr handle
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_Free(
      IntPtr handle
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_QueryInterfaceSettings(
      IntPtr handle,
      byte index,
      out WinusbInterfaceDescriptor descriptor
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_QueryPipe(
      IntPtr handle,
      byte index,
      byte pipe,
      out WinusbPipeInformation info
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_SetPipePolicy(
      IntPtr handle,
      byte pipe,
      WinusbPolicyType policy,
      int length,
      byte[] buffer
      );

    /// <summary>
    /// Passing IntPtr.Zero for overlapped makes the transfer synchronous, and bytes then reports
    /// how many were actually written.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_WritePipe(
      IntPtr handle,
      byte pipe,
      byte[] buffer,
      int length,
      out int bytes,
      IntPtr overlapped
      );

    /// <summary>
    /// length must not exceed the buffer size; bytes may be smaller than length on a short packet.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_ReadPipe(
      IntPtr handle,
      byte pipe,
      byte[] buffer,
      int length,
      out int bytes,
      IntPtr overlapped
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_ResetPipe(
      IntPtr handle,
      byte pipe
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_FlushPipe(
      IntPtr handle,
      byte pipe
      );

    /// <summary>
    /// The setup packet goes by value as eight bytes; for an IN request the buffer receives the
    /// data, for OUT it supplies it.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_ControlTransfer(
      IntPtr handle,
      WinusbSetupPacket packet,
      byte[] buffer,
      int length,
      out int bytes,
      IntPtr overlapped
      );

    /// <summary>
    /// language is zero for non-string descriptors; string descriptors need a language id.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool WinUsb_GetDescriptor(
      IntPtr handle,
      byte type,
      byte index,
      ushort language,
      byte[] buffer,
      int length,
      out int bytes
      );
  }
}
