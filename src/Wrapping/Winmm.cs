using System.Runtime.InteropServices;

namespace Selvinex.Wrapping
{
  /// <summary>
  /// Each timeBeginPeriod call must be paired with a timeEndPeriod using the same value, or the
  /// raised timer resolution stays in force.
  /// </summary>
  public static class Winmm
  {
    public const string DLL_NAME = "winmm.dll";

    [DllImport(DLL_NAME, SetLastError = false)]
    public static extern uint timeBeginPeriod(uint ms);

    [DllImport(DLL_NAME, SetLastError = false)]
    public static extern uint timeEndPeriod(uint ms);
  }
}
