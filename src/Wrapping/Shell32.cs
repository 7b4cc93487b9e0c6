/*
 * Shell calls for icons and file information; the icon handles they return belong to the caller.
 */
using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    public static class Shell32
    {
        public const string DLL_NAME = "shell32.dll";
        [DllImport(DLL_NAME)] public static extern int ExtractIconEx(string file, int index, out IntPtr large, out IntPtr small, int count);
        /// <summary>
        /// length should be Marshal.SizeOf(Shell32FileInfo); the struct and this call both use
        /// CharSet.Auto, so their string widths agree.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Auto)] public static extern IntPtr SHGetFileInfo(string path, Shell32FileAttributes attributes, out Shell32FileInfo info, uint length, Shell32FileInfoFlags flags);
    }
}
