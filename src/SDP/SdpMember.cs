using System;
using System.Text;
using Selvinex.Common;
using System.Threading;
using Selvinex.SMP;

namespace Selvinex.SDP
{
    /// <summary>
    /// Provides a data model of a SDP member, as well as its Smp interface.
    /// </summary>
    public class SdpMember
    {
        /// <summary>
        /// A logger bound to this member as its source.
        /// </summary>
        internal DebugLogger logger;

        public SdpSocket Socket { get; private set; }

        public IO.CyclicPortSlave Slave { get; private set; }

        /// <summary>
        /// Returns the most recent output data, which has been transmitted on the bus.
        /// </summary>
        public CyclicOutput Output { get; private set; }

        /// <summary>
        /// Returns the user access rights, which have been granted for the subject device.
        /// </summary>
        public SmpUserType User { get; private set; }

        internal SdpMember(SdpSocket socket, IO.CyclicPortSlave slave)
        {
            logger = new DebugLogger(this);
            Socket = socket;
            Slave = slave;
            // Starts with empty output so the toggle logic in WriteOutput has a defined prior
            // state.
            Output = new CyclicOutput();
        }

        public override string ToString()
        {
            return Slave.Name;
        }

        /// <summary>
        /// Reads current input data from the holding slave.
        /// </summary>
        public bool ReadInput(out CyclicInput input)
        {
            try
            {
                if (Socket.GetCyclic(this, out input))
                {
                    // Mirrors the device's signal bits into the remembered output, so the next
                    // WriteOutput toggles relative to what the device reported.
                    if (input.Status.HasFlag(CyclicInputStatus.SignalA))
                        Output.Control |= CyclicOutputControl.SetSignalA;
                    else Output.Control &= ~CyclicOutputControl.SetSignalA;

                    if (input.Status.HasFlag(CyclicInputStatus.SignalB))
                        Output.Control |= CyclicOutputControl.SetSignalB;
                    else Output.Control &= ~CyclicOutputControl.SetSignalB;

                    return true;
                }
                else return false;
            }
            catch (Exception x)
            {
                throw new SdpMemberError(SdpMemberErrorCode.ReadInputFailed, this, x);
            }
        }

        /// <summary>
        /// Writes output data to the holding slave.
        /// </summary>
        public void WriteOutput(CyclicOutput output)
        {
            // Signals A and B are always written as opposites and swap on every write: after an
            // output with A set, the next one carries B set, and the reverse.
            if (Output.Control.HasFlag(CyclicOutputControl.SetSignalA))
            { 
                output.Control &= ~CyclicOutputControl.SetSignalA;
                output.Control |= CyclicOutputControl.SetSignalB;
            }
            else
            {
                output.Control |= CyclicOutputControl.SetSignalA;
                output.Control &= ~CyclicOutputControl.SetSignalB;
            }

            try
            {
                Socket.SetCyclic(this, output);
                // Output is only updated after a successful send, so a failed write leaves the
                // toggle state as it was.
                Output = output;
            }
            catch (Exception x)
            {
                throw new SdpMemberError(SdpMemberErrorCode.WriteOutputFailed, this, x);
            }
        }

        /// <summary>
        /// Writes output data to the holding slave.
        /// </summary>
        public void WriteOutput(CyclicOutputControl control)
        {
            WriteOutput(new CyclicOutput(control));
        }

        /// <summary>
        /// Reads acyclic input from the holding slave.
        /// </summary>
        public void ReadParameter(ModuleParameter parameter)
        {
            try
            {
                var input = Socket.GetAcyclic(this, parameter.Descriptor.Code);
                // A type mismatch is thrown inside the try, so it surfaces wrapped as
                // ReadParameterFailed.
                if (input.Type != parameter.ContextualDataType)
                    throw new ErrorInfo(string.Format(Localizer.GetString(SdpMemberErrorCode.UnexpectedDataType, parameter.Descriptor.Name, input.Type)));

                // Writes the receive acyclic input into the associated parameter.
                if (input.IsNumeric)
                    parameter.NumericValue = input.Value;
                else parameter.Data = input.Data;
            }
            catch (Exception x)
            {
                throw new SdpMemberError(SdpMemberErrorCode.ReadParameterFailed, this, parameter.Descriptor.Name, x);
            }
        }



        /// <summary>
        /// Writes output data with acyclic structure to the holding slave.
        /// </summary>
        public void WriteParameter(ModuleParameter parameter)
        {
            // Pauses 50 ms before every acyclic write, so a run of writes is paced.
            System.Threading.Thread.Sleep(50);
            try
            {
                if (parameter.IsNumeric)
                    Socket.SetAcyclic(this, parameter.Descriptor.Code, new AcyclicOutput(parameter.Descriptor.Type, (float)parameter.NumericValue));
                else Socket.SetAcyclic(this, parameter.Descriptor.Code, new AcyclicOutput(parameter.Descriptor.Type, parameter.Data));
            }
            catch (Exception x)
            {
                throw new SdpMemberError(SdpMemberErrorCode.WriteParameterFailed, this, parameter.Descriptor.Name, x);
            }
        }

        /// <summary>
        /// Changes current user access to user access rights.
        /// </summary>
        /// <param name="password">Password with 16 bytes or less.</param>
        public void ChangeUser(byte[] password)
        {
            // Errors from sending the password are ignored; the access level actually granted is
            // read back below either way.
            try { Socket.SetAcyclic(this, SmpAdiParamCode.User, new AcyclicOutput(SmpDataType.DT_STRING, password)); }
            catch
            {
            }
            // Read failures are not caught here and propagate unwrapped.
            User = (SmpUserType)(int)Socket.GetAcyclic(this, SmpAdiParamCode.User).Value;
        }

        /// <summary>
        /// Changes current user access to user access rights.
        /// </summary>
        /// <param name="password">Password with 16 bytes or less.</param>
        public void ChangeUser(string password)
        {
            // ASCII encoding turns non-ASCII characters into '?'.
            ChangeUser(System.Text.Encoding.ASCII.GetBytes(password));
        }

        /// <summary>
        /// Changes explicitly current user access to a desired user access rights.
        /// </summary>
        /// <param name="user">Requested type of user accleration.</param>
        /// <param name="password">Password with 16 bytes or less.</param>
        public void ChangeUser(SmpUserType user, byte[] password)
        {
            try
            {
                try { Socket.SetAcyclic(this, SmpAdiParamCode.User, new AcyclicOutput(SmpDataType.DT_STRING, password)); }
                catch (Exception x)
                {
                    // A rejected password is tolerated only when dropping to the default level;
                    // for any other level it fails the change.
                    if (user != SmpUserType.USER_DEFAULT)
                        throw x;
                }

                var reported = (SmpUserType)(int)Socket.GetAcyclic(this, SmpAdiParamCode.User).Value;
                // User is updated with the level read back even when it differs from the requested
                // one, so it reflects the device after a failed change too.
                User = reported;
                if (reported != user)
                    throw new ErrorInfo(Localizer.GetString(SdpMemberErrorCode.UnexpectedUserType, Localizer.GetString(User)));
            }
            catch (Exception x)
            {
                throw new SdpMemberError(SdpMemberErrorCode.ChangeUserFailed, this, Localizer.GetString(user), x);
            }
        }

        /// <summary>
        /// Changes explicitly current user access to a desired user access rights.
        /// </summary>
        /// <param name="user">Requested type of user accleration.</param>
        /// <param name="password">Password with 16 bytes or less.</param>
        public void ChangeUser(SmpUserType user, string password)
        {
            ChangeUser(user, System.Text.Encoding.ASCII.GetBytes(password));
        }

        /// <summary>
        /// Expands the current user access rights to full range access.
        /// </summary>
        public void SetFullAccess()
        {
            ChangeUser(SmpUserType.USER_WIZARD, "WIZARD_PASSWORD");
        }

        /// <summary>
        /// Reduces the current user access rights to elementary range of access.
        /// </summary>
        public void SetBaseAccess()
        {
            // Switches to the default access level with a single space as the password.
            ChangeUser(SmpUserType.USER_DEFAULT, " ");
        }

        /// <summary>
        /// Determines on whether the the parameters of this slave are available for modification and viewing.
        /// </summary>
        public bool IsUserAccessibleParameter(ModuleParameter parameter)
        {
            // A parameter is shown only when it is common, is not the user parameter itself, and
            // its read level is within the granted access. Entries blacklisted for Anybus are
            // hidden on Profinet ports, and those blacklisted for Profibus on Profibus ports.
            return parameter.Descriptor.Common &&
                parameter.Descriptor.Code != SmpAdiParamCode.User &&
                parameter.Descriptor.Read <= User &&
                (!parameter.Descriptor.Blacklist.HasFlag(SmpParamBlacklist.Anybus) || !(Socket.Port.Type == IO.CommunicationPortInterfaceType.Profinet)) &&
                (!parameter.Descriptor.Blacklist.HasFlag(SmpParamBlacklist.Profibus) || !(Socket.Port.Type == IO.CommunicationPortInterfaceType.Profibus));
        }
    }
}
