using System;

namespace Selvinex.SDP
{
    /// <summary>
    /// Represents an error that occurred during the process of communication with a SDP member.
    /// </summary>
    public class SdpMemberError : Common.ErrorInfo
    {
        /// <summary>
        /// Returns a reference to the SDP member, which the related error originated from.
        /// </summary>
        public SdpMember Member { get; private set; }

        /// <summary>
        /// Initializes the instance, using a error code and the SDP member which the error originated from.
        /// </summary>
        internal SdpMemberError(Enum code, SdpMember member, Exception inner) : base(Common.Localizer.GetString(code, member), inner)
        {
            // The member is also passed to the localizer so the message can name it.
            Member = member;
        }

        /// <summary>
        /// Initializes the instance, using a error code, the SDP member which the error originated from and the instance of the related caller.
        /// </summary>
        internal SdpMemberError(Enum code, SdpMember member, string subject, Exception inner) : base(Common.Localizer.GetString(code, member, subject), inner)
        {
            // The subject, such as a parameter name or user level, is inserted into the localized
            // message after the member.
            Member = member;
        }
    }
}
