using System;
using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  public static class User32
  {
    public const string DLL_NAME = "user32.dll";

    /// <summary>
    /// Both message parameters are int, so this signature fits only messages whose arguments fit in
    /// 32 bits.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = false)]
    public static extern int SendMessage(IntPtr handle, int message, int parameter1, int parameter2);

    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool DestroyIcon(IntPtr handle);

    /// <summary>
    /// filter points to unmanaged memory that the caller allocates and frees; a zero return means
    /// failure, read the error via GetLastWin32Error.
    /// </summary>
    [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr filter, int flags);

    /// <summary>
    /// Every handle from RegisterDeviceNotification must be released here before the recipient
    /// window goes away.
    /// </summary>
    [DllImport(DLL_NAME, SetLastError = true)]
    public static extern bool UnregisterDeviceNotification(IntPtr handle);
  }
}
