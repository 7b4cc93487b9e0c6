using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  public static class Shell32
  {
    public const string DLL_NAME = "shell32.dll";

    /// <summary>
    /// Returns a count of icons, not a success flag; any handle written to large or small must
    /// later be released with User32.DestroyIcon.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = false)]
    public static extern int ExtractIconEx(
      string file,
      int index,
      out IntPtr large,
      out IntPtr small,
      int count
      );

    /// <summary>
    /// length must be Marshal.SizeOf(Shell32FileInfo); when Icon is requested, the returned
    /// IconHandle belongs to the caller and needs DestroyIcon.
    /// </summary>
    [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = false)]
    public static extern IntPtr SHGetFileInfo(
      string path,
      Shell32FileAttributes attributes,
      out Shell32FileInfo info,
      uint length,
      Shell32FileInfoFlags flags
      );
  }

  /// <summary>
  /// Auto charset has to match the SHGetFileInfo import, so both string buffers marshal with the
  /// same character width.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public struct Shell32FileInfo
  {
    public IntPtr IconHandle;
    public int IconIndex;
    public uint Attributes;
    /// <summary>
    /// 260 characters is the classic Windows path limit, so a longer display name comes back
    /// truncated.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string DisplayName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
    public string TypeName;
  }

  [Flags]
  public enum Shell32FileAttributes : uint
  {
    None = 0x00000000,
    ReadOnly = 0x00000001,
    Hidden = 0x00000002,
    System = 0x00000004,
    Directory = 0x00000010,
    Archive = 0x00000020,
    Device = 0x00000040,
    Normal = 0x00000080,
    Temporary = 0x00000100,
    SparseFile = 0x00000200,
    ReparsePoint = 0x00000400,
    Compressed = 0x00000800,
    Offline = 0x00001000,
    NotContentIndexed = 0x00002000,
    Encrypted = 0x00004000,
    IntegrityStream = 0x00008000,
    Virtual = 0x00010000,
    NoScrubData = 0x00020000
  }

  [Flags]
  public enum Shell32FileInfoFlags : uint
  {
    /// <summary>
    /// Zero, so it cannot be tested with HasFlag; large is simply what you get when SmallIcon is
    /// absent.
    /// </summary>
    LargeIcon = 0x00000000,
    SmallIcon = 0x00000001,
    OpenIcon = 0x00000002,
    ShellIconSize = 0x00000004,
    PIDL = 0x00000008,
    UseFileAttributes = 0x00000010,
    AddOverlays = 0x00000020,
    OverlayIndex = 0x00000040,
    Icon = 0x00000100,
    DisplayName = 0x00000200,
    TypeName = 0x00000400,
    Attributes = 0x00000800,
    IconLocation = 0x00001000,
    ExeType = 0x00002000,
    SysIconIndex = 0x00004000,
    LinkOverlay = 0x00008000,
    Selected = 0x00010000,
    SpecifiedAttributes = 0x00020000
  }
}
