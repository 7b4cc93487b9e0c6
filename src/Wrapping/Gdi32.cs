using System;

namespace Selvinex.Wrapping
{

public static class Gdi32
{
  /// <summary>
  /// Win32 GDI library name, used by the DllImport below.
  /// </summary>
  public const string DLL_NAME = "gdi32.dll";

  /// <summary>
  /// Loads font data from memory for the current process. The returned handle is zero on failure,
  /// and fonts receives the number of fonts added.
  /// </summary>
  [System.Runtime.InteropServices.DllImport(DLL_NAME)]
  public static extern IntPtr AddFontMemResourceEx(IntPtr handle, uint size, IntPtr reserved, [System.Runtime.InteropServices.In] ref uint fonts);
}

}
