/*
 * Set-up API calls for listing device interfaces. SetupDiGetClassDevs opens an info set, and
 * SetupDiEnumDeviceInterfaces walks it by index until it returns false.
 * SetupDiGetDeviceInterfaceDetail is called first with a zero size to learn the required size,
 * then again with a buffer that large. SetupDiDestroyDeviceInfoList frees the set.
 */
using System;
using System.Runtime.InteropServices;
namespace Selvinex.Wrapping
{
    public static class Setupapi
    {
        public const string DLL_NAME = "setupapi.dll";
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetupDiGetClassDescription(ref Guid guid, byte[] data, int size, out int required);
        [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = true)] public static extern IntPtr SetupDiGetClassDevs(ref Guid guid, IntPtr enumerator, IntPtr parent, int flags);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr element, ref Guid guid, int index, ref SetupapiDeviceInterfaceData data);
        [DllImport(DLL_NAME, CharSet = CharSet.Auto, SetLastError = true)] public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SetupapiDeviceInterfaceData data, IntPtr detail, int size, ref int required, IntPtr info);
        [DllImport(DLL_NAME, SetLastError = true)] public static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);
    }
}
