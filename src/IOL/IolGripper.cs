/*
 * Commands a gripper through the socket base class. Every command method builds an IolSocketOutput
 * and sends it with SetOutput, then polls GetInput and checks Input and Error until it sees a
 * success pattern, an error state or a deadline. Commands are pulsed by sending the output, then
 * setting Release true and then false. Parameter access looks up the shared Parameters list by
 * code, changes Data or Value on that shared object and sends it with the base ReadParameter or
 * WriteParameter. Every public method wraps any exception, including its own, into an ErrorInfo
 * that names the command and keeps the original as the inner cause.
 */
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;
using System;
using System.Threading;

namespace Selvinex.IOL
{
    /// <summary>
    /// Command methods block the calling thread with Thread.Sleep while they poll. This lasts from
    /// about a second for a prompt acknowledge to over twelve seconds for a slow referencing run,
    /// so a call from a UI thread freezes it for that long.
    /// </summary>
    public class IolGripper : IolSocket
    {
        internal DebugLogger logger;

        /// <summary>
        /// The gripper is named by the port's channel, and ToString returns the same text.
        /// </summary>
        public string Name { get { return Port.Channel; } }

        public IolGripper(IolinkPort port) : base(port)
        {
            logger = new DebugLogger(this);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Each message pair holds the English text first and the German text second. In these
        /// parameter messages, {0} is filled with the IolIsduCode passed in.
        /// </summary>
        private static readonly LocalizerText TEXT_PARAMETER_NOT_SUPPORTED = ("The parameter '{0}' is not supported!", "Der Parameter '{0}' wird nicht unterstützt!");
        private static readonly LocalizerText TEXT_PARAMETER_DATA_NOT_VALID = ("The data from the parameter '{0}' are not valid!", "Die Daten vom Parameter '{0}' sind nicht gültig!");
        private static readonly LocalizerText TEXT_READ_PARAMETER_FAILED = ("Failed to read the parameter '{0}'!", "Den Parameter '{0}' zu lesen ist fehlgeschlagen!");
        private static readonly LocalizerText TEXT_WRITE_PARAMETER_FAILED = ("Failed to write the parameter '{0}'!", "Den Parameter '{0}' zu schreiben ist fehlgeschlagen!");
        /// <summary>
        ///     Read an acyclic parameter.
        /// </summary>
        /// <param name="code">The code of the acyclic parameter, which should be read.</param>
        /// <returns>The information about the desired acyclic parameter.</returns>
        /// <exception cref="ErrorInfo" />
        public IolParameter ReadParameter(IolIsduCode code)
        {
            // The not-supported and not-valid errors thrown inside this try are caught by the
            // catch below as well. The caller therefore always gets the read-failed message, with
            // the specific reason as the inner exception.
            try
            {
                // Get the desired parameter.
                IolParameter parameter = Parameters.Find(i => i.Code == code);
                // Find returns the first entry whose Code matches, so a code listed twice always
                // resolves to its first instance. Null means the code is not in Parameters.
                if (parameter == null) throw new ErrorInfo(Localizer.GetString(TEXT_PARAMETER_NOT_SUPPORTED, code));

                // Read the current value of the parameter from the device.
                ReadParameter(parameter);
                // Validity is judged from the Data that the read left in the shared parameter
                // object.
                if (!parameter.IsValid) throw new ErrorInfo(Localizer.GetString(TEXT_PARAMETER_DATA_NOT_VALID, code));

                // The returned object is the one held in Parameters, not a copy, so a caller that
                // changes it changes the shared list.
                return parameter;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_READ_PARAMETER_FAILED, code), ex);
            }
        }

        /// <summary>
        ///     Write an acyclic parameter by code.
        /// </summary>
        /// <param name="code">The code of the acyclic parameter, which should be written.</param>
        /// <param name="data">The new data for the acyclic parameter, which should be written.</param>
        /// <exception cref="ErrorInfo" />
        public void WriteParameter(IolIsduCode code, byte[] data)
        {
            // The byte array is assigned to the shared parameter as it is, not copied, and before
            // the device write. If the write throws, Parameters still holds the new Data, and
            // later changes to the caller's array alter it.
            try
            {
                // Get the desired parameter.
                IolParameter parameter = Parameters.Find(i => i.Code == code);
                if (parameter == null) throw new ErrorInfo(Localizer.GetString(TEXT_PARAMETER_NOT_SUPPORTED, code));

                // Set the new value of the parameter.
                parameter.Data = data;

                // Write the new value of the parameter to the device.
                WriteParameter(parameter);
            }
            catch (Exception ex)
            {
                // Any failure, including an unknown code, surfaces as the write-failed message
                // with the cause as the inner exception.
                throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_PARAMETER_FAILED, code), ex);
            }
        }

        /// <summary>
        ///     Write an acyclic parameter by code.
        /// </summary>
        /// <param name="code">The code of the acyclic parameter, which should be written.</param>
        /// <param name="value">The value for the acyclic parameter, which should be written.</param>
        /// <exception cref="ErrorInfo" />
        public void WriteParameter(IolIsduCode code, string value)
        {
            // The Value setter is abstract, so how the text turns into Data depends on the
            // parameter's concrete type. Any exception from that setter is wrapped by the catch
            // below, like a device error.
            try
            {
                // Get the desired parameter.
                IolParameter parameter = Parameters.Find(i => i.Code == code);
                if (parameter == null) throw new ErrorInfo(Localizer.GetString(TEXT_PARAMETER_NOT_SUPPORTED, code));

                // Set the new value of the parameter.
                parameter.Value = value;

                // Write the new value of the parameter to the device.
                WriteParameter(parameter);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_WRITE_PARAMETER_FAILED, code), ex);
            }
        }

        private static readonly LocalizerText TEXT_FAST_STOP_FAILED = ("Failed to execute the fast stop!", "Den Schnellstopp auszuführen ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command fast stop.
        /// </summary>
        /// <exception cref="ErrorInfo" />
        public void PerformFastStop()
        {
            // Fast stop is sent as a single output with no Release pulse and no polling. The
            // method returns as soon as SetOutput does, without confirming that the motion
            // stopped.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = IolCyclicCommand.FastStop
                };
                SetOutput(output);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_FAST_STOP_FAILED), ex);
            }
        }

        /// <summary>
        /// The move commands also use this text when the state falls to Error
        /// with a nonzero Error, and {0} then receives that Error.
        /// </summary>
        private static readonly LocalizerText TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED = ("Failed to acknowledge the error {0}!", "Der Fehler {0} ist nicht quittierbar!");
        private static readonly LocalizerText TEXT_STILL_ERROR = ("There is still an error!", "Eine Störung ist noch vorhanden!");
        private static readonly LocalizerText TEXT_ACKNOLEDGE_ERROR_STATE_FAILED = ("Failed to acknowledge the error state!", "Den Fehlerzustand zu quittieren ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command acknowledge.
        /// </summary>
        /// <exception cref="ErrorInfo" />
        public void PerformAcknowledge()
        {
            // Acknowledging runs in two rounds. Each round pulses Release and polls for up to one
            // second for the Operational state. If the first round misses, the method waits for
            // the module, pulses again and polls once more, and it throws only when both rounds
            // miss.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = IolCyclicCommand.Acknowlege
                };
                // Sending the command first, then with Release true, then with Release false gives
                // the device one Release pulse while the command is already present.
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                // Each round lasts one second. With the 100 ms sleep before the loop and 100 ms at
                // the top of each pass, a round makes about nine checks, fewer if GetInput takes
                // time.
                TimeSpan timeout = TimeSpan.FromSeconds(1);

                // The deadline is taken before the first sleep, so the sleeps count against the
                // one second.
                DateTime endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                // The do-while makes at least one check even if the deadline has already passed.
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    // Is the module in the operational state?
                    if (Input.State == IolCyclicState.Operational)
                    {
                        return;
                    }
                }
                while (endTime > DateTime.Now);

                // Give the module some time to get in boot state.
                if (Error == SmpErrorCode.ERROR_LIFE_SIGN || Error == SmpErrorCode.ERROR_BOOT_NOT_SUCCESSFUL)
                {
                    // The extra seven seconds apply only to these two error codes. The pause
                    // before the second pulse is therefore eight seconds for them and one second
                    // otherwise.
                    Thread.Sleep(7000);
                }

                // Give the module some time.
                Thread.Sleep(1000);

                // Initialize and block the periodic exchange for performing single commands.
                output.Release = false;
                // The second round sends the same false, true, false sequence as the first.
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                // The deadline restarts at a full second for the second round.
                endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    // Is the module in the operational state?
                    if (Input.State == IolCyclicState.Operational)
                    {
                        return;
                    }
                }
                while (endTime > DateTime.Now);

                // The state stays on error.
                if (Error != SmpErrorCode.NO_ERROR)
                {
                    // Error is read after both rounds, so it reflects the last input polled, and
                    // {0} receives its value.
                    throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED, Error));
                }
                else
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_STILL_ERROR));
                }
            }
            catch (Exception ex)
            {
                // This also catches the two throws above, so callers see the acknowledge-failed
                // message with the error-code or still-error text as the inner exception.
                throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOLEDGE_ERROR_STATE_FAILED), ex);
            }
        }

        private static readonly LocalizerText TEXT_USAGE_OUT_OF_SPECIFICATION = ("The usage is out of the specification!", "Die Nutzung ist außerhalb der Spezifikation!");
        private static readonly LocalizerText TEXT_MAINTENANCE_REQUIRED = ("Maintenance is required!", "Eine Wartung ist erforderlich!");
        private static readonly LocalizerText TEXT_MAINTENANCE_COUNTER_ZERO = ("The maintenance counter is at 0", "Der Wartungszähler steht auf 0");
        private static readonly LocalizerText TEXT_EXECUTION_TIMEOUT = ("The execution was canceled due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!");
        private static readonly LocalizerText TEXT_STATE_NOT_ACTIVE = ("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv");
        private static readonly LocalizerText TEXT_REFERENCE_FAILED = ("Failed to reference the module!", "Das Modul zu referenzieren ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command reference.
        /// </summary>
        /// <exception cref="ErrorInfo" />
        public void PerformReferencing()
        {
            // Referencing waits up to ten seconds. It counts as done only when CommandSuccess and
            // IsReferenced are both true in the same poll, and each error state ends the wait at
            // once with its own error.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = IolCyclicCommand.Reference
                };
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                // Ten seconds here against five for the moves means about ninety-nine polls at 100
                // ms each.
                TimeSpan timeout = TimeSpan.FromSeconds(10);

                DateTime endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    // This is checked before the other states. A dropped connection is reported
                    // with the error code when Error is nonzero, and with the generic still-error
                    // text otherwise.
                    if (Input.State == IolCyclicState.Error)
                    {
                        // The connection broke down, for example because the module needs maintenance service.

                        if (Error != SmpErrorCode.NO_ERROR)
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED, Error));
                        }
                        else
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_STILL_ERROR));
                        }
                    }

                    // An out-of-specification state aborts the run at once rather than waiting for
                    // the deadline.
                    if (Input.State == IolCyclicState.OutOfSpecification)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_USAGE_OUT_OF_SPECIFICATION));
                    }
                    if (Input.State == IolCyclicState.MaintenanceRequired)
                    {
                        // The main message and the counter-zero text are both passed to ErrorInfo.
                        throw new ErrorInfo(Localizer.GetString(TEXT_MAINTENANCE_REQUIRED), Localizer.GetString(TEXT_MAINTENANCE_COUNTER_ZERO));
                    }

                    // On success the method still sleeps two seconds before returning, so a
                    // successful run lasts at least about 2.2 seconds.
                    if ((Input.CommandSuccess == true) && (Input.IsReferenced == true))
                    {
                        // Wait for the module to finish its work.
                        Thread.Sleep(2000);

                        return;
                    }
                }
                while (endTime > DateTime.Now);

                // After a timeout, each expected flag that was false in the last poll adds a
                // notice, and a true flag adds nothing. For example, CommandSuccess true with
                // IsReferenced false gives one notice naming the referenced state.
                ErrorInfo ex = new ErrorInfo(Localizer.GetString(TEXT_EXECUTION_TIMEOUT));
                if (Input.CommandSuccess == false)
                {
                    ex.AddNotice(Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputCommandSuccess)));
                }
                if (Input.IsReferenced == false)
                {
                    ex.AddNotice(Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputReferenced)));
                }
                throw ex;
            }
            catch (Exception ex)
            {
                // Every error above, including the timeout, reaches the caller wrapped in the
                // reference-failed message.
                throw new ErrorInfo(Localizer.GetString(TEXT_REFERENCE_FAILED), ex);
            }
        }

        private static readonly LocalizerText TEXT_STROKE_MOVE_FAILED = ("Failed to execute the stroke move!", "Die Hubfahrt auszuführen ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command stroke move.
        /// </summary>
        /// <exception cref="ErrorInfo" />
        public void PerformStrokeMove()
        {
            // A stroke move counts as finished only when CommandSuccess, MoveBlocked and EndStop
            // are all true in one poll within five seconds. A move that stops without EndStop
            // therefore ends in a timeout.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = IolCyclicCommand.Stroke
                };
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                TimeSpan timeout = TimeSpan.FromSeconds(5);

                DateTime endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    // The error-state checks run in the same order as in referencing, so a dropped
                    // connection takes precedence over the other states.
                    if (Input.State == IolCyclicState.Error)
                    {
                        // The connection broke down, for example because the module needs maintenance service.

                        if (Error != SmpErrorCode.NO_ERROR)
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED, Error));
                        }
                        else
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_STILL_ERROR));
                        }
                    }

                    if (Input.State == IolCyclicState.OutOfSpecification)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_USAGE_OUT_OF_SPECIFICATION));
                    }
                    if (Input.State == IolCyclicState.MaintenanceRequired)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_MAINTENANCE_REQUIRED), Localizer.GetString(TEXT_MAINTENANCE_COUNTER_ZERO));
                    }

                    // All three flags must come from the same GetInput, so flags that are never
                    // true together in one poll do not count.
                    if ((Input.CommandSuccess == true) && (Input.MoveBlocked == true) && (Input.EndStop == true))
                    {
                        return;
                    }
                }
                while (endTime > DateTime.Now);

                // There can be up to three notices, one for each flag that was false in the last
                // poll.
                ErrorInfo ex = new ErrorInfo(Localizer.GetString(TEXT_EXECUTION_TIMEOUT));
                if (Input.CommandSuccess == false)
                {
                    ex.AddNotice(Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputCommandSuccess)));
                }
                if (Input.MoveBlocked == false)
                {
                    ex.AddNotice(Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputMoveBlocked)));
                }
                if (Input.EndStop == false)
                {
                    ex.AddNotice(Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputEndStop)));
                }
                throw ex;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_STROKE_MOVE_FAILED), ex);
            }
        }

        private static readonly LocalizerText TEXT_RELATIVE_POSITIONING_FAILED = ("Failed to execute the relative positioning move by {0} mm!", "Die relative Positionsfahrt um {0} mm ist fehlgeschlagen!");
        private static readonly LocalizerText TEXT_ABSOLUTE_POSITIONING_FAILED = ("Failed to execute the absolute positioning move to {0} mm!", "Die absolute Positionsfahrt auf {0} mm ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command positioning.
        /// </summary>
        /// <param name="position">The position value</param>
        /// <param name="relative">Is the position value relative?</param>
        /// <exception cref="ErrorInfo" />
        public void PerformPositioning(double position, bool relative)
        {
            // Positioning waits only for CommandSuccess. The position is sent as a float, so a
            // double such as 12.3456789 is rounded to single precision, while the failure message
            // prints the original double.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = relative ? IolCyclicCommand.RelativePosition : IolCyclicCommand.AbsolutePosition,
                    Position = (float)position
                };
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                // Five seconds of polling at 100 ms a pass gives about forty-nine checks.
                TimeSpan timeout = TimeSpan.FromSeconds(5);

                DateTime endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    if (Input.State == IolCyclicState.Error)
                    {
                        // The connection broke down, for example because the module needs maintenance service.

                        if (Error != SmpErrorCode.NO_ERROR)
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED, Error));
                        }
                        else
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_STILL_ERROR));
                        }
                    }

                    if (Input.State == IolCyclicState.OutOfSpecification)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_USAGE_OUT_OF_SPECIFICATION));
                    }
                    if (Input.State == IolCyclicState.MaintenanceRequired)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_MAINTENANCE_REQUIRED), Localizer.GetString(TEXT_MAINTENANCE_COUNTER_ZERO));
                    }

                    // CommandSuccess alone ends the wait, and reaching the target is not checked
                    // separately here.
                    if (Input.CommandSuccess == true)
                    {
                        return;
                    }
                }
                while (endTime > DateTime.Now);

                // The timeout error always names CommandSuccess, since it is the only flag this
                // command waits for.
                throw new ErrorInfo(
                    Localizer.GetString(TEXT_EXECUTION_TIMEOUT),
                    Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputCommandSuccess)));
            }
            catch (Exception ex)
            {
                // The message states whether the move was relative or absolute and includes the
                // requested value in millimetres.
                throw new ErrorInfo(
                        relative ? Localizer.GetString(TEXT_RELATIVE_POSITIONING_FAILED, position) : Localizer.GetString(TEXT_ABSOLUTE_POSITIONING_FAILED, position),
                        ex);
            }
        }

        private static readonly LocalizerText TEXT_BLOCKING_FAILED = ("Failed to block on a workpiece or on the end stop!", "Auf ein Werkstück oder auf den Endanschlag zu blockieren ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command grip.
        /// </summary>
        /// <param name="mode">The grip mode of the cyclic command</param>
        /// <param name="force">The grip force of the cyclic command</param>
        /// <param name="waiting">The time in milliseconds to wait for the command success while the move is blocked</param>
        /// <returns>Whether the command succeeded.</returns>
        /// <exception cref="ErrorInfo" />
        public bool PerformBlocking(IolGripMode mode, IolGripForce force, ushort waiting = 0)
        {
            // Gripping runs in two levels. The outer loop polls for up to five seconds for
            // MoveBlocked, and once the move is blocked, the inner loop waits up to the given
            // milliseconds for CommandSuccess and returns its value.
            try
            {
                // Initialize and block the periodic exchange for performing single commands.
                IolSocketOutput output = new IolSocketOutput
                {
                    Command = IolCyclicCommand.Grip,
                    GripMode = mode,
                    GripForce = force
                };
                SetOutput(output);
                output.Release = true;
                SetOutput(output);
                output.Release = false;
                SetOutput(output);

                TimeSpan timeout = TimeSpan.FromSeconds(5);

                DateTime endTime = DateTime.Now + timeout;
                Thread.Sleep(100);
                do
                {
                    Thread.Sleep(100);

                    // Get the recent input of the execution.
                    GetInput(out _);

                    if (Input.State == IolCyclicState.Error)
                    {
                        // The connection broke down, for example because the module needs maintenance service.

                        if (Error != SmpErrorCode.NO_ERROR)
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_ACKNOWLEDGE_ERROR_CODE_FAILED, Error));
                        }
                        else
                        {
                            throw new ErrorInfo(Localizer.GetString(TEXT_STILL_ERROR));
                        }
                    }

                    if (Input.State == IolCyclicState.OutOfSpecification)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_USAGE_OUT_OF_SPECIFICATION));
                    }
                    if (Input.State == IolCyclicState.MaintenanceRequired)
                    {
                        throw new ErrorInfo(Localizer.GetString(TEXT_MAINTENANCE_REQUIRED), Localizer.GetString(TEXT_MAINTENANCE_COUNTER_ZERO));
                    }

                    if (Input.MoveBlocked == true)
                    {
                        // Check if the state MoveBlocked remains a certain long time.
                        DateTime waitEndTime = DateTime.Now + TimeSpan.FromMilliseconds(waiting);
                        do
                        {
                            // Take waiting = 1000 as an example. If CommandSuccess arrives 300 ms
                            // after blocking, true is returned on about the fourth check. If it
                            // never arrives while still blocked, false is returned after about one
                            // second.
                            if ((Input.CommandSuccess == true) || (waitEndTime <= DateTime.Now))
                            {
                                return Input.CommandSuccess;
                            }

                            Thread.Sleep(100);

                            // Get the recent input of the execution.
                            GetInput(out _);
                        }
                        while (Input.MoveBlocked == true);
                    }
                }
                while (endTime > DateTime.Now);

                // This is reached when polling ends without a return, and the notice names
                // MoveBlocked.
                throw new ErrorInfo(
                    Localizer.GetString(TEXT_EXECUTION_TIMEOUT),
                    Localizer.GetString(TEXT_STATE_NOT_ACTIVE, Localizer.GetString(IolSocketState.InputMoveBlocked)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_BLOCKING_FAILED), ex);
            }
        }

        private static readonly LocalizerText TEXT_NO_WORKPIECE_DETECTED = ("No workpiece is detected when gripping!", "Beim Greifen ist kein Werkstück detektiert!");
        private static readonly LocalizerText TEXT_ARE_GRIPPER_FINGERS_ATTACHED = ("Are the gripper fingers with the force sensor attached to the module?", "Sind die Greiferfinger mit dem Kraftsensor am Modul befestigt?");
        private static readonly LocalizerText TEXT_GRIPPING_WORKPIECE_FAILED = ("Failed to grip a workpiece!", "Ein Werkstück zu greifen ist fehlgeschlagen!");
        /// <summary>
        ///     Performs the cyclic command grip.
        /// </summary>
        /// <param name="mode">The grip mode</param>
        /// <param name="force">The grip force</param>
        /// <exception cref="ErrorInfo" />
        public void PerformGripping(IolGripMode mode, IolGripForce force)
        {
            // Gripping grants one second after blocking for CommandSuccess. A false result becomes
            // the no-workpiece error with a hint text. Timeouts and error states from
            // PerformBlocking arrive already wrapped and are wrapped again here.
            try
            {
                bool success = PerformBlocking(mode, force, 1000);

                if (success == false)
                {
                    throw new ErrorInfo(Localizer.GetString(TEXT_NO_WORKPIECE_DETECTED), Localizer.GetString(TEXT_ARE_GRIPPER_FINGERS_ATTACHED));
                }
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(TEXT_GRIPPING_WORKPIECE_FAILED), ex);
            }
        }
    }
}
