using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Thin P/Invoke surface over SetupAPI; every call that returns bool sets the last Win32 error,
  /// so read Marshal.GetLastWin32Error right after a false result.
  /// </summary>
  public static class Setupapi
  {
    public const string DLL_NAME = "setupapi.dll";

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool SetupDiGetClassDescription(
      ref Guid guid,
      byte[] data,
      int size,
      out int required
      );

    [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr SetupDiGetClassDevs(
      ref Guid guid,
      IntPtr enumerator,
      IntPtr parent,
      int flags
      );

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool SetupDiEnumDeviceInterfaces(
      IntPtr set,
      IntPtr element,
      ref Guid guid,
      int index,
      ref SetupapiDeviceInterfaceData data
      );

    /// <summary>
    /// Usually called twice: first with a null detail and zero size to learn the required byte
    /// count, then again with a buffer of that size.
    /// </summary>
    [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(
      IntPtr set,
      ref SetupapiDeviceInterfaceData data,
      IntPtr detail,
      int size,
      ref int required,
      IntPtr info
      );

    /// <summary>
    /// Every set returned by SetupDiGetClassDevs must be released here, including after a failed
    /// enumeration.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool SetupDiDestroyDeviceInfoList(
      IntPtr set
      );
  }

  /// <summary>
  /// Size must be set to Marshal.SizeOf of this struct before SetupDiEnumDeviceInterfaces is
  /// called, or the call fails.
  /// </summary>
  public struct SetupapiDeviceInterfaceData
  {
    public int Size;
    public Guid ClassGuid;
    public int Flags;
    public IntPtr Reserved;
  }
}
