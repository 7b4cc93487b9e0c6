/*
 * Declares the kernel32 entry points behind overlapped serial-port I/O and dynamic library
 * loading. A handle from CreateFile is set up with GetCommState, SetCommState, SetCommTimeouts and
 * SetCommMask. It is then read and written through ReadFile and WriteFile, each given a
 * NativeOverlapped whose event comes from CreateEvent. Completion is awaited with
 * WaitForSingleObject and collected with GetOverlappedResult. ClearCommError, PurgeComm and
 * FlushFileBuffers reset or drain the queues, and CloseHandle releases the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
namespace Selvinex.Wrapping
{
    public static class Kernel32
    {
        public const string DLL_NAME = "kernel32.dll";
        /// <summary>
        /// No CharSet is given, so string parameters here, in CreateEvent and in LoadLibrary
        /// marshal as ANSI and the A export is bound. On failure CreateFile returns the handle
        /// value -1, not zero, and the cause is then read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport(DLL_NAME, SetLastError = true)] public static extern IntPtr CreateFile(string name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern IntPtr CreateEvent(IntPtr security, bool manual, bool state, string name);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern uint WaitForSingleObject(IntPtr handle, uint timeout);
        /// <summary>
        /// With wait set to true the call blocks until the overlapped operation finishes; with
        /// false it returns at once and fails if the operation is still running.
        /// </summary>
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool GetOverlappedResult(IntPtr handle, [In] ref NativeOverlapped overlapped, out uint bytes, bool wait);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool GetCommState(IntPtr handle, ref Kernel32Dcb dcb);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetCommState(IntPtr handle, [In] ref Kernel32Dcb dcb);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetCommTimeouts(IntPtr handle, [In] ref Kernel32CommTimeouts timeouts);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetCommMask(IntPtr handle, uint flags);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool ClearCommError(IntPtr handle, out uint errors, out Kernel32CommStat stat);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool FlushFileBuffers(IntPtr handle);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool PurgeComm(IntPtr handle, uint flags);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool ReadFile(IntPtr handle, [Out] byte[] buffer, uint length, out uint bytes, [In] ref NativeOverlapped overlapped);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool WriteFile(IntPtr handle, byte[] buffer, uint length, out uint bytes, [In] ref NativeOverlapped overlapped);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool CloseHandle(IntPtr handle);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern IntPtr LoadLibrary(string file);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool FreeLibrary(IntPtr handle);
    }
}
