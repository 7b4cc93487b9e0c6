namespace Selvinex.Wrapping
{

/// <summary>
/// The layout must match the native error record, with two int-sized enums followed by three bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public struct DpbaseErrorInfo
{
  /// <summary>
  /// The width is int because DpbaseErrorClass is declared as int.
  /// </summary>
  public DpbaseErrorClass Class;
  public DpbaseErrorCommon Code;
  public byte Decode;
  public byte Code1;
  public byte Code2;
}

}
