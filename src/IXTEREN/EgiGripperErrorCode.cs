using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    #region EnumGripperErr

    /// <summary>
    /// The members have implicit values starting at 0 in declaration order. Inserting a member in
    /// the middle shifts every later value.
    /// </summary>
    internal enum EgiGripperErrorCode
    {
        ExecuteCommandFailed,
        WrongUserLevel,
        ChangeUserFailed,
        GetStatusFailed,
        ErrorNotAcknowledgeable,
        PerformAcknowledgeFailed,
        ExecutionWithError,
        ExecutionWithWarning,
        ExecutionWithTimeout,
        PerformReferencingFailed,
        PerformRelativePositioningFailed,
        PerformAbsolutePositioningFailed,
        PerformGrippingFailed,
        PerformPositiveJoggingFailed,
        PerformNegativeJoggingFailed
    }
    #endregion
}
