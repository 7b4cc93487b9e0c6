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
        public const uint GENERIC_READ = 0x80000000;
        public const uint GENERIC_WRITE = 0x40000000;
        public const uint OPEN_EXISTING = 3;
        public const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        public const int INVALID_HANDLE_VALUE = -1;
        public const int ERROR_IO_PENDING = 997;
        public const uint EV_RXCHAR = 0x0001;
        public const uint PURGE_TXABORT = 0x0001;
        public const uint PURGE_RXABORT = 0x0002;
        public const uint PURGE_TXCLEAR = 0x0004;
        public const uint PURGE_RXCLEAR = 0x0008;
        public const uint PURGE_ALL = PURGE_TXABORT | PURGE_RXABORT | PURGE_TXCLEAR | PURGE_RXCLEAR;
        /// <summary>
        /// fBinary, bit 0 of Kernel32Dcb.Flags.
        /// </summary>
        public const uint FLAG_BINARY = 0x0001;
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
