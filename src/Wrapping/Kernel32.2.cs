using System;

namespace Selvinex.Wrapping
{

/// <summary>
/// Win32 kernel declarations. SetLastError is set on each import so that Marshal.GetLastWin32Error
/// reads the failure cause right after a call.
/// </summary>
public static class Kernel32
{
  public const string DLL_NAME = "kernel32.dll";
  
  /// <summary>
  /// Returns INVALID_HANDLE_VALUE (-1), not zero, on failure, so check for that rather than
  /// IntPtr.Zero.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern IntPtr CreateFile(string name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);
  
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern IntPtr CreateEvent(IntPtr security, bool manual, bool state, string name);
  
  /// <summary>
  /// The timeout is in milliseconds, and 0xFFFFFFFF waits forever.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern uint WaitForSingleObject(IntPtr handle, uint timeout);
  
  /// <summary>
  /// The overlapped struct must be the same instance that was passed to ReadFile or WriteFile.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool GetOverlappedResult(IntPtr handle, [System.Runtime.InteropServices.In] ref System.Threading.NativeOverlapped overlapped, out uint bytes, bool wait);
  
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool GetCommState(IntPtr handle, ref Kernel32Dcb dcb);
  
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool SetCommState(IntPtr handle, [System.Runtime.InteropServices.In] ref Kernel32Dcb dcb);

  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool SetCommTimeouts(IntPtr handle, [System.Runtime.InteropServices.In] ref Kernel32CommTimeouts timeouts);

  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool SetCommMask(IntPtr handle, uint flags);

  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool ClearCommError(IntPtr handle, out uint errors, out Kernel32CommStat stat);

  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool FlushFileBuffers(IntPtr handle);
  
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool PurgeComm(IntPtr handle, uint flags);
  
  /// <summary>
  /// In overlapped mode, a false return with ERROR_IO_PENDING is not a failure. The buffer must
  /// stay alive and unmoved until the operation completes.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool ReadFile(IntPtr handle, [System.Runtime.InteropServices.Out] byte[] buffer, uint length, out uint bytes, [System.Runtime.InteropServices.In] ref System.Threading.NativeOverlapped overlapped);
  
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool WriteFile(IntPtr handle, byte[] buffer, uint length, out uint bytes, [System.Runtime.InteropServices.In] ref System.Threading.NativeOverlapped overlapped);

  /// <summary>
  /// Each handle from CreateFile or CreateEvent must be closed exactly once.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool CloseHandle(IntPtr handle);

  /// <summary>
  /// A zero return means the library was not found. Each successful load needs a matching
  /// FreeLibrary.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern IntPtr LoadLibrary(string file);

  [System.Runtime.InteropServices.DllImport(DLL_NAME, SetLastError = true)]
  public static extern bool FreeLibrary(IntPtr handle);
}

}
