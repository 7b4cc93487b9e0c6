using System;
using System.Text;
using System.Threading;

namespace Selvinex.IXTEREN
{
    /// <summary>Represents a gripper with EGI interface and JSON-RPC firmware.</summary>
    public class EgiGripper : EthernetModule
    {
        #region Constants (private)

        /// <summary>
        /// Delay in milliseconds before every status poll; a timed-out loop therefore still takes
        /// at least one poll and can overrun its duration by up to about one delay plus one status
        /// read.
        /// </summary>
        private const int BacklashTime = 100;

        #endregion

        #region Construction (public)

        public EgiGripper(IO.HmsHicpModuleInfo info) : base(new IO.GenericEthernet(), info)
        {
            
        }

        #endregion

        #region Methods (public)

        /// <summary>Writes a command to the gripper.</summary>
        /// <param name="command">The command code.</param>
        public void ExecuteCommand(IxterenCommandCode command)
        {
            try
            {
                // The command code is written as its byte value to the CommandCode parameter; the
                // gripper is expected to act on that write.
                WriteParameter(IxterenParameterCode.CommandCode, (byte)command);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecuteCommandFailed, command), this, inner);
            }
        }

        /// <summary>Changes the currently active user.</summary>
        /// <param name="user">The user to change to.</param>
        /// <param name="password">The password of the user.</param>
        public void ChangeUser(IxterenUserLevel user, string password)
        {
            try
            {
                // The password alone selects the user; success is decided by reading back
                // ActualUser, so a wrong password shows up as WrongUserLevel naming the level
                // actually active.
                WriteParameter(IxterenParameterCode.Login, password);
                AdiParameter code = ReadParameter(IxterenParameterCode.ActualUser);
                if ((int)code.GetValue() != (int)user)
                    throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.WrongUserLevel, (IxterenUserLevel)(int)code.GetValue()), this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ChangeUserFailed, user), this, inner);
            }
        }

        /// <summary>Reads the current position of the gripper, as well as any warning or error that might have occurred.</summary>
        /// <param name="flags">Information about the current status.</param>
        /// <param name="position">The current position [mm].</param>
        /// <param name="warning">Information about warnings.</param>
        /// <param name="error">Information about errors.</param>
        public void GetStatus(out IxterenStatusFlags flags, out double position, out IxterenErrorCode warning, out IxterenErrorCode error)
        {
            try
            {
                AdiParameter process = ReadParameter(IxterenParameterCode.PlcSynchronousDataFrameInput);
                // Process frame layout: bytes 0-3 status flags, 4-7 position, 12-13 warning, 14-15
                // error; bytes 8-11 are not read. The true argument to Extract presumably fixes
                // byte order for BitConverter.
                flags = (IxterenStatusFlags)BitConverter.ToUInt32(Common.Bytes.Extract(process.Data, 0, 4, true), 0);
                // Position arrives as a signed integer in micrometres; for example 12345 becomes
                // 12.345 mm.
                position = BitConverter.ToInt32(Common.Bytes.Extract(process.Data, 4, 4, true), 0) * 0.001; // [mm]
                warning = (IxterenErrorCode)BitConverter.ToInt16(Common.Bytes.Extract(process.Data, 12, 2, true), 0);
                error = (IxterenErrorCode)BitConverter.ToInt16(Common.Bytes.Extract(process.Data, 14, 2, true), 0);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(EgiGripperErrorCode.GetStatusFailed, this, inner);
            }
        }

        /// <summary>Reads any warning or error that might have occurred.</summary>
        /// <param name="flags">Information about the current status.</param>
        /// <param name="warning">Information about warnings.</param>
        /// <param name="error">Information about errors.</param>
        public void GetStatus(out IxterenStatusFlags flags, out IxterenErrorCode warning, out IxterenErrorCode error) => GetStatus(out flags, out double _, out warning, out error);

        /// <summary>Acknowledges an error.</summary>
        public void PerformAcknowledge()
        {
            try
            {
                // After acknowledging, ErrorCode is read back; a non-zero value means the error
                // persists and is reported as not acknowledgeable.
                ExecuteCommand(IxterenCommandCode.Acknowledge);
                AdiParameter pending = ReadParameter(IxterenParameterCode.ErrorCode);
                if ((int)pending.GetValue() != 0)
                    throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ErrorNotAcknowledgeable, (IxterenErrorCode)(int)pending.GetValue()), this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(EgiGripperErrorCode.PerformAcknowledgeFailed, this, inner);
            }
        }

        /// <summary>Performs a referencing.</summary>
        /// <param name="duration">The duration until a time-out occurs.</param>
        public void PerformReferencing(byte duration)
        {
            try
            {
                ExecuteCommand(IxterenCommandCode.Reference);

                // The timeout is counted from after the command is written; a duration of 0 still
                // allows exactly one poll because the loop is do-while.
                DateTime timeout = DateTime.Now.AddSeconds(duration);
                IxterenStatusFlags flags;
                IxterenErrorCode warning, error;
                do
                {
                    Thread.Sleep(BacklashTime);
                    GetStatus(out flags, out warning, out error);

                    // Error is checked before Warning and before success, so a status with both a
                    // completion flag and an error flag counts as a failure.
                    if (flags.HasFlag(IxterenStatusFlags.Error))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithError, error), this, null);

                    if (flags.HasFlag(IxterenStatusFlags.Warning))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithWarning, warning), this, null);

                    if (flags.HasFlag(IxterenStatusFlags.ModuleReferenced))
                        return;
                }
                while (timeout > DateTime.Now);
                throw new EgiGripperError(EgiGripperErrorCode.ExecutionWithTimeout, this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(EgiGripperErrorCode.PerformReferencingFailed, this, inner);
            }
        }
        
        /// <summary>Performs a positioning.</summary>
        /// <param name="position">The target position [mm].</param>
        /// <param name="velocity">The target velocity [mm/s].</param>
        /// <param name="relative">If true, the target position is interpreted as relative to the current position.</param>
        /// <param name="duration">The duration until a time-out occurs.</param>
        public void PerformPositioning(double position, double velocity, bool relative, byte duration)
        {
            try
            {
                WriteParameter(IxterenParameterCode.DesiredPosition, position);
                WriteParameter(IxterenParameterCode.DesiredVelocity, velocity);
                ExecuteCommand(relative ? IxterenCommandCode.MoveRelative : IxterenCommandCode.MoveAbsolute);
                
                DateTime timeout = DateTime.Now.AddSeconds(duration);
                IxterenStatusFlags flags;
                IxterenErrorCode warning, error;
                do
                {
                    Thread.Sleep(BacklashTime);
                    GetStatus(out flags, out warning, out error);
                    
                    if (flags.HasFlag(IxterenStatusFlags.Error))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithError, error), this, null);

                    if (flags.HasFlag(IxterenStatusFlags.Warning))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithWarning, warning), this, null);

                    if (flags.HasFlag(IxterenStatusFlags.PositionReached))
                        return;
                }
                while (timeout > DateTime.Now);
                throw new EgiGripperError(EgiGripperErrorCode.ExecutionWithTimeout, this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(Common.Localizer.GetString(relative ? EgiGripperErrorCode.PerformPositioningRelativeFailed : EgiGripperErrorCode.PerformPositioningAbsoluteFailed, position, velocity), this, inner);
            }
        }

        /// <summary>Performs a gripping.</summary>
        /// <param name="force">The target force to grip with [N].</param>
        /// <param name="duration">The duration until a time-out occurs.</param>
        /// <returns>True if an object has been gripped, or false if the fingers closed completely.</returns>
        public bool PerformGripping(double force, byte duration)
        {
            try
            {
                // The sign of force picks the grip direction (negative gives 1) and only its
                // magnitude is sent as DesiredForce.
                WriteParameter(IxterenParameterCode.GripDirection, force < 0 ? 1 : 0);
                WriteParameter(IxterenParameterCode.DesiredForce, Math.Abs(force));
                ExecuteCommand(IxterenCommandCode.GripWithForce);
                
                DateTime timeout = DateTime.Now.AddSeconds(duration);
                IxterenStatusFlags flags;
                IxterenErrorCode warning, error;
                do
                {
                    Thread.Sleep(BacklashTime);
                    GetStatus(out flags, out warning, out error);

                    if (flags.HasFlag(IxterenStatusFlags.Error))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithError, error), this, null);

                    if (flags.HasFlag(IxterenStatusFlags.Warning))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithWarning, warning), this, null);

                    // NoWorkpieceDetected is tested before WorkpieceGripped, so if both flags are
                    // set the result is false.
                    if (flags.HasFlag(IxterenStatusFlags.NoWorkpieceDetected))
                        return false;

                    if (flags.HasFlag(IxterenStatusFlags.WorkpieceGripped))
                        return true;
                }
                while (timeout > DateTime.Now);
                throw new EgiGripperError(EgiGripperErrorCode.ExecutionWithTimeout, this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.PerformGrippingFailed, force), this, inner);
            }
        }

        /// <summary>Performs a jogging operation.</summary>
        /// <param name="positive">True for the positive jogging command, false for the negative jogging command.</param>
        /// <param name="duration">The duration until a time-out occurs.</param>
        public void PerformJogging(bool positive, byte duration)
        {
            try
            {
                // Jogging has no completion flag; it ends without error only when the move stops
                // on one of the three errors below, otherwise it runs into the timeout.
                ExecuteCommand(positive ? IxterenCommandCode.JoggingPositive : IxterenCommandCode.JoggingNegative);

                DateTime timeout = DateTime.Now.AddSeconds(duration);
                IxterenStatusFlags flags;
                IxterenErrorCode warning, error;
                do
                {
                    Thread.Sleep(BacklashTime);
                    GetStatus(out flags, out warning, out error);

                    if (flags.HasFlag(IxterenStatusFlags.Error))
                    {
                        // A blocked move or reaching a soft limit is the expected end of a jog and
                        // returns normally instead of being raised.
                        if (error == IxterenErrorCode.ERROR_MOVE_BLOCKED || error == IxterenErrorCode.ERROR_SOFT_LOW || error == IxterenErrorCode.ERROR_SOFT_HIGH)
                            return;
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithError, error), this, null);
                    }

                    if (flags.HasFlag(IxterenStatusFlags.Warning))
                        throw new EgiGripperError(Common.Localizer.GetString(EgiGripperErrorCode.ExecutionWithWarning, warning), this, null);
                }
                while (timeout > DateTime.Now);
                throw new EgiGripperError(EgiGripperErrorCode.ExecutionWithTimeout, this, null);
            }
            catch (Exception inner)
            {
                throw new EgiGripperError(positive ? EgiGripperErrorCode.PerformJoggingPositiveFailed : EgiGripperErrorCode.PerformJoggingNegativeFailed, this, inner);
            }
        }

        #endregion
    }
}
