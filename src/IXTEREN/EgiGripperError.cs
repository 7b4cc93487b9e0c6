using System;

namespace Selvinex.IXTEREN
{
    /// <summary>Represents an error which caused a failure of a <see cref="EgiGripper"/>.</summary>
    public class EgiGripperError : EthernetModuleError
    {
        #region Construction (internal)

        /// <summary>
        /// Taking an EgiGripper makes Module always refer to a gripper for this error type.
        /// </summary>
        internal EgiGripperError(string message, EgiGripper module, Exception inner) : base(message, module, inner)
        {

        }

        internal EgiGripperError(EgiGripperErrorCode code, EgiGripper module, Exception inner) : this(Common.Localizer.GetString(code), module, inner)
        {

        }

        #endregion
    }
}
