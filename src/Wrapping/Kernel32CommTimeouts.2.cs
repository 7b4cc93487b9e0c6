namespace Selvinex.Wrapping
{

/// <summary>
/// Field order must match the Win32 COMMTIMEOUTS struct. All values are milliseconds, with the
/// multipliers applied per byte.
/// </summary>
public struct Kernel32CommTimeouts
{
  public uint ReadIntervalTimeout;
  public uint ReadTotalTimeoutMultiplier;
  public uint ReadTotalTimeoutConstant;
  public uint WriteTotalTimeoutMultiplier;
  public uint WriteTotalTimeoutConstant;
}

}
