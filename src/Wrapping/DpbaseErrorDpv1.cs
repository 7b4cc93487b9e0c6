namespace Selvinex.Wrapping
{

/// <summary>
/// DPV1 error decode values in the 0xA0 to 0xC3 range, as found in byte fields of DpbaseErrorInfo.
/// Casting from a byte works because all values fit in one byte.
/// </summary>
public enum DpbaseErrorDpv1: int
{
  ReadError = 0xA0, // read error
  WriteError = 0xA1, // write error
  ModuleFailure = 0xA2, // module failure
  VersionConflict = 0xA8, // version conflict
  FeatureNotSupported = 0xA9, // feature not supported
  InvalidAccess = 0xB0, // invalid access
  WriteLengthError = 0xB1, // error in write length
  InvalidSlot = 0xB2, // invalid slot
  TypeConflict = 0xB3, // type conflit
  InvalidArea = 0xB4, // invalid area
  StateConflict = 0xB5, // state conflict
  AccessDenied = 0xB6, // access denied
  InvalidRange = 0xB7, // invalid range
  InvalidParameter = 0xB8, // invalid parameter
  InvalidType = 0xB9, // invalid type
  ReadConstraintConflict = 0xC0, // read constraint conflict
  WriteConstraintConflict = 0xC1, // write constraint conflict
  ResourceBusy = 0xC2, // resource busy
  ResourceUnavailable = 0xC3, // resource unavailable
}

}
