namespace Selvinex.Wrapping
{

/// <summary>
/// Top-level error class. Only Ok, OkAsync, ErrorEvent and ErrorCi are in use, and the rest are
/// marked unused.
/// </summary>
public enum DpbaseErrorClass: int
{
  Ok            = 0,  // Confirmation received
  OkAsync       = 1,  // Confirmation received for async service
  ErrorEvent    = 2,  // Not a Class DP or Class DPX error
  ErrorEventNet = 3,  // Not used
  ErrorReqPar   = 4,  // Not used
  ErrorCi       = 5,  // Communication interface specific error
  ErrorRes      = 6,  // Not used
  ErrorUsrAbort = 7,  // Not used
}

}
