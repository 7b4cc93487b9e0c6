/*
 * Drives a gripper module through an abstract transport: subclasses supply the connection, raw
 * parameter transfer and the 16-byte status and control frames, and this class adds metadata
 * lookup, validation, localized error enrichment and motion sequences on top. Every AdiParameter
 * is built from descriptors loaded from XML metadata chosen by the module's firmware version.
 * Reads and writes remember the last reported user level and control authority, so later failures
 * can carry notices about missing rights. WriteControl remembers every field it sends, which lets
 * the motion methods change only some fields. Each motion writes a base control word, then the
 * same word plus a trigger bit, and polls status every 200 ms until a success flag, an error or a
 * deadline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;
using static Selvinex.Common.Localizer;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// Subclasses implement the abstract *Custom members for one transport. Every public operation
    /// wraps its failures in ErrorInfo with a localized message and keeps the cause as the inner
    /// exception, so one failed call can produce a chain of several nested messages.
    /// </summary>
    public abstract class IxterenSocket
    {
        /// <summary>
        /// Status frames hold the flags in bytes 0-3, the signed position in bytes 4-7, and warning
        /// plus error in bytes 12-15. DecodeStatus reads nothing from bytes 8-11.
        /// </summary>
        public const byte STATUS_LENGTH = 16;
        /// <summary>
        /// Control frames are four 4-byte fields in this order: flags, position, velocity, force.
        /// DecodeControl rejects any other length.
        /// </summary>
        public const byte CONTROL_LENGTH = 16;

        internal DebugLogger logger;
        public CommunicationPort Port { get; private set; }
        /// <summary>
        /// The endianness is fetched from the subclass on first use and cached. If the subclass
        /// itself returns Undefined, the next access asks it again. Any call that creates a
        /// parameter or codes a frame goes through here, so the first such call may cause device
        /// I/O.
        /// </summary>
        public bool HasIntelLittleEndian => (endianness == IxterenSocketEndianness.Undefined ? endianness = RetrieveEndianness() : endianness) == IxterenSocketEndianness.IntelLittleEndian;
        /// <summary>
        /// Chosen by the port's runtime type: a CanPort needs SERVICE, a GenericEthernet needs
        /// ETHERNET, and every other port needs FIELDBUS. WriteParameter compares this with the
        /// last reported authority when building failure notices, and SetAuthority() requests it.
        /// </summary>
        public IxterenControlAuthority WriteAuthority => Port switch
        {
            CanPort => IxterenControlAuthority.SERVICE,
            GenericEthernet => IxterenControlAuthority.ETHERNET,
            _ => IxterenControlAuthority.FIELDBUS,
        };

        /// <summary>
        /// True only when metadata is loaded and none of it describes compat_mode. With no metadata
        /// it is false. It switches the force scaling and the force unit used by the blocking and
        /// gripping methods.
        /// </summary>
        public bool IsLegacy
        {
            get
            {
                // Exists scans the whole list, so each read of IsLegacy costs a linear search.
                return descriptors.Count > 0 ? !descriptors.Exists(i => i.Code == IxterenParameterCode.compat_mode) : false;
            }
        }

        /// <summary>
        /// Replaced as a whole by LoadMetadata and by ReadMetadata. While it is empty,
        /// CreateParameter throws for every code and CreateParameters returns an empty array.
        /// </summary>
        private List<AdiParameterDescriptor> descriptors = new List<AdiParameterDescriptor>();
        /// <summary>
        /// WriteControl fills omitted arguments from these four fields. Position, velocity and
        /// force start at zero. A first call that passes null flags sends IxterenControlFlags.All.
        /// </summary>
        private IxterenControlFlags lastSentControlFlags = IxterenControlFlags.All;
        private int lastSentControlPosition, lastSentControlVelocity, lastSentControlForce;
        /// <summary>
        /// Set from successful reads of actual_user. It stays null until one such read, and while
        /// it is null no user-level notices are added to failures.
        /// </summary>
        private IxterenUserLevel? lastReceivedUser;
        /// <summary>
        /// Set from successful reads of ctrl_authority and after successful writes of it. While it
        /// is null, write failures get no authority notices.
        /// </summary>
        private IxterenControlAuthority? lastReceivedAuthority;
        /// <summary>
        /// Cache behind HasIntelLittleEndian. It is refetched whenever it equals Undefined.
        /// </summary>
        private IxterenSocketEndianness endianness;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when no
        /// listener is attached.
        /// </summary>
        public event Action<ParameterReadEvent> OnParameterRead = a => { };
        public event Action<UserWarningEvent> OnUserWarning = a => { };
        public event Action<AuthorityWarningEvent> OnAuthorityWarning = a => { };
        public event Action<ParameterWrittenEvent> OnParameterWritten = a => { };
        public event Action<StatusReadEvent> OnStatusRead = a => { };
        public event Action<ControlWrittenEvent> OnControlWritten = a => { };

        /// <summary>
        /// Passed into every AdiParameter this class creates, together with the endianness.
        /// </summary>
        public abstract bool HasLengthAtFirstByte { get; }
        protected abstract IxterenSocketEndianness RetrieveEndianness();
        protected abstract void EnsureConnectionCustom();
        /// <summary>
        /// Receives the descriptors just loaded from XML. Its return value replaces them entirely.
        /// </summary>
        protected abstract List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching);
        protected abstract void ReadParameterCustom(AdiParameter parameter);
        protected abstract void WriteParameterCustom(AdiParameter parameter);
        protected abstract byte[] ReadStatusCustom();
        protected abstract void WriteControlCustom(byte[] data);

        /// <summary>
        /// The logger is created with this socket before the port is stored.
        /// </summary>
        protected IxterenSocket(CommunicationPort port)
        {
            logger = new(this);

            Port = port;
        }

        /// <summary>
        /// Retries EnsureConnectionCustom once per second until it succeeds or the deadline passes.
        /// A timeout of 0 means exactly one attempt. For example, with 2500 ms and an instant
        /// failure each time, attempts run at about 0, 1, 2 and 3 s; after the fourth the deadline
        /// has passed, so it throws with the last exception as the cause.
        /// </summary>
        public void EnsureConnection(double timeout = 0)
        {
            var limit = DateTime.Now.AddMilliseconds(timeout);

            while (true)
            {
                try
                {
                    EnsureConnectionCustom();
                    break;
                }
                catch (Exception ex)
                {
                    // The deadline is checked only after a failure, so an attempt that starts
                    // before the limit always finishes, even if it ends after it.
                    if (limit <= DateTime.Now)
                        throw new ErrorInfo(GetString(("The communication with the module is failed!", "Die Kommunikation mit dem Modul ist fehlgeschlagen!")), ex);
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Replaces the current descriptors with every entry parsed for the product and reports
        /// whether any were found. The caller keeps ownership of the stream.
        /// </summary>
        public bool LoadMetadata(IxterenGripperType product, Stream stream)
        {
            return (descriptors = new(AdiParameterDescriptor.CreateFromXml(stream, product))).Count > 0;
        }

        public bool LoadMetadata(IxterenGripperType product, string file)
        {
            // The file stream is disposed when this method returns, after parsing has consumed it.
            using var stream = File.OpenRead(file);

            return LoadMetadata(product, stream);
        }

        /// <summary>
        /// Bootstraps the metadata before any of it is known. The firmware version and module type
        /// are read with hand-built descriptors, a matching bundled metadata resource is loaded,
        /// and the subclass then adjusts the result. Any failure, including a missing or ambiguous
        /// resource, is rethrown as one "metadata" error.
        /// </summary>
        public void ReadMetadata()
        {
            try
            {
                // The hand-built descriptor is a 22-character text readable by OPERATOR, so it
                // works without loaded metadata. Text that Version cannot parse gives version 0.0.
                var current = Version.TryParse(ReadParameter(new AdiParameter(new AdiParameterDescriptor(IxterenParameterCode.sw_version_txt, JsonSocketDataType.CHAR, 22) { Read = IxterenUserLevel.OPERATOR }, HasIntelLittleEndian, HasLengthAtFirstByte)).GetText(), out var firmware) ? firmware : new();
                // Firmware with major version 1 is taken to be product value 1 without asking the
                // module. Any other major reads module_type and casts its numeric value.
                var product = (IxterenGripperType)(current.Major == 1 ? 1 : (int)ReadParameter(new AdiParameter(new AdiParameterDescriptor(IxterenParameterCode.module_type, JsonSocketDataType.ENUM) { Read = IxterenUserLevel.OPERATOR }, HasIntelLittleEndian, HasLengthAtFirstByte)).GetValue());
                var versions = Ixteren.GetParameterMetadataVersions();
                // Version overloads == for value equality, so this finds an exact match such as
                // 2.3.4 equal to 2.3.4.
                var version = Array.Find(versions, i => i == current);

                // Single throws unless exactly one resource matches the version text. Without an
                // exact match, the last version in array order with the same major and minor is
                // used, else the last of all. For example, firmware 2.3.5 with versions [2.3.1,
                // 2.3.4, 3.0.0] loads 2.3.4, and 4.0.0 loads 3.0.0.
                if (version != null)
                    LoadMetadata(product, Utils.FindResources(version.ToString()).Single());
                else
                    LoadMetadata(product, Utils.FindResources((Array.FindLast(versions, i => i.Major == current.Major && i.Minor == current.Minor) ?? versions.Last()).ToString()).Single());

                // Runs after LoadMetadata, so the subclass sees the XML descriptors and its result
                // becomes the final set.
                descriptors = ReadMetadataCustom(descriptors);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to read the parameter metadata!", "Die Parameter-Metadaten zu lesen ist fehlgeschlagen!")), ex);
            }
        }

        /// <summary>
        /// Uses the first descriptor with the code and returns a new parameter on every call, so
        /// callers never share an instance through this method.
        /// </summary>
        public bool TryCreateParameter(IxterenParameterCode code, out AdiParameter result)
        {
            result = null;

            var index = descriptors.FindIndex(i => i.Code == code);

            if (index >= 0)
                result = new(descriptors[index], HasIntelLittleEndian, HasLengthAtFirstByte);

            return result != null;
        }

        /// <summary>
        /// Builds and discards a parameter. This may trigger the endianness query on first use.
        /// </summary>
        public bool HasParameter(IxterenParameterCode code)
        {
            return TryCreateParameter(code, out _);
        }

        /// <summary>
        /// Throws with the parameter identifier when no loaded descriptor has this code, for
        /// example before metadata is loaded.
        /// </summary>
        public AdiParameter CreateParameter(IxterenParameterCode code)
        {
            if (!TryCreateParameter(code, out var result))
                throw new ErrorInfo(GetString(("The metadata for the parameter {0} are unknown!", "Die Metadaten für den Parameter {0} sind nicht bekannt!"), Ixteren.GetParameterIdentifier(code)));

            return result;
        }

        /// <summary>
        /// One fresh parameter per descriptor, in metadata order.
        /// </summary>
        public AdiParameter[] CreateParameters()
        {
            var result = new List<AdiParameter>();

            foreach (var descriptor in descriptors)
                result.Add(new(descriptor, HasIntelLittleEndian, HasLengthAtFirstByte));

            return result.ToArray();
        }

        /// <summary>
        /// Fills the given parameter through the subclass, then checks it, updates the cached user
        /// or authority, and raises OnParameterRead. Every failure leaves wrapped in a message that
        /// names the parameter.
        /// </summary>
        public AdiParameter ReadParameter(AdiParameter parameter)
        {
            try
            {
                // The inner catch handles only ErrorInfo from the transport or from the
                // missing-data check. Other exception types skip the rights notices and go
                // straight to the outer wrapper.
                try
                {
                    ReadParameterCustom(parameter);

                    if (parameter.Data == null)
                    {
                        throw new ErrorInfo(GetString(("The parameter data is not available!", "Die Parameterdaten sind nicht verfügbar!")));
                    }
                }
                catch (ErrorInfo ex)
                {
                    LocalizerText readFormatRight = ("The read right of the parameter is {0}", "Das Leserecht beim Parameter ist {0}");

                    // A descriptor that is write-only (no read access but some write access) gets
                    // a notice naming its read right. Otherwise, if the user is known and lower
                    // than the required read level, it gets the current user and the required
                    // level. This compares enum values numerically.
                    if (parameter.Descriptor.Read == IxterenUserLevel.NO_ACCESS && parameter.Descriptor.Write != IxterenUserLevel.NO_ACCESS)
                        ex.AddNotice(GetString(readFormatRight, parameter.Descriptor.Read));
                    else if (lastReceivedUser != null && lastReceivedUser < parameter.Descriptor.Read)
                    {
                        ex.AddNotice(GetString(("The current user is {0}", "Der aktuelle Nutzer ist {0}"), lastReceivedUser));
                        ex.AddNotice(GetString(readFormatRight, parameter.Descriptor.Read));
                    }

                    throw ex;
                }

                // The transport succeeded but the content failed validation. The validity text
                // becomes an inner error carrying each issue as a notice, and that error is
                // wrapped in "not valid".
                if (!parameter.HasValidData)
                {
                    var ex = new ErrorInfo(GetString(parameter.GetValidity()));

                    foreach (var issue in parameter.GetIssues())
                        ex.AddNotice(issue);

                    throw new ErrorInfo(GetString(("The parameter data is not valid!", "Die Parameterdaten sind nicht gültig!")), ex);
                }

                // The caches are updated only from reads that passed validation, so a garbled
                // value never replaces a known user or authority.
                if (parameter.Descriptor.Code == IxterenParameterCode.actual_user)
                    lastReceivedUser = (IxterenUserLevel)(int)parameter.GetValue();
                else if (parameter.Descriptor.Code == IxterenParameterCode.ctrl_authority)
                    lastReceivedAuthority = (IxterenControlAuthority)(int)parameter.GetValue();

                OnParameterRead(new(this, parameter));

                return parameter;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to read the parameter {0}!", "Den Parameter {0} zu lesen ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(parameter.Descriptor.Code)), ex);
            }
        }

        /// <summary>
        /// Only a metadata lookup failure is wrapped here. The read itself is wrapped by the
        /// overload it calls, so the message is not added twice.
        /// </summary>
        public AdiParameter ReadParameter(IxterenParameterCode code)
        {
            AdiParameter parameter;

            try
            {
                parameter = CreateParameter(code);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to read the parameter {0}!", "Den Parameter {0} zu lesen ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(code)), ex);
            }

            return ReadParameter(parameter);
        }

        /// <summary>
        /// Sends the parameter's current data through the subclass. On failure it adds notices
        /// about rights, authority and data issues. On success it updates the authority cache and
        /// raises OnParameterWritten. Missing data fails before any transport call.
        /// </summary>
        public AdiParameter WriteParameter(AdiParameter parameter)
        {
            try
            {
                if (parameter.Data == null)
                {
                    throw new ErrorInfo(GetString(("The parameter data is not available!", "Die Parameterdaten sind nicht verfügbar!")));
                }

                try
                {
                    // On any port other than CAN, a ctrl_authority write goes out as a clone whose
                    // first data byte also has the FIELDBUS and ETHERNET bits set. This is done on
                    // the clone, not on the parameter passed in.
                    if (parameter.Descriptor.Code == IxterenParameterCode.ctrl_authority && !(Port is CanPort))
                    {
                        var other = parameter.Clone();
                        other.Data[0] |= (byte)(IxterenControlAuthority.FIELDBUS | IxterenControlAuthority.ETHERNET);

                        WriteParameterCustom(other);
                    }
                    else
                    {
                        WriteParameterCustom(parameter);
                    }
                }
                catch (ErrorInfo ex)
                {
                    // User-level notices are skipped only when writing ctrl_authority over a CAN
                    // port. A read-only descriptor gets a notice naming its write right. A known,
                    // lower user gets both notices and raises OnUserWarning.
                    if (parameter.Descriptor.Code != IxterenParameterCode.ctrl_authority || WriteAuthority != IxterenControlAuthority.SERVICE)
                    {
                        LocalizerText writeFormatRight = ("The write right of the parameter is {0}", "Das Schreibrecht beim Parameter ist {0}");

                        if (parameter.Descriptor.Write == IxterenUserLevel.NO_ACCESS && parameter.Descriptor.Read != IxterenUserLevel.NO_ACCESS)
                            ex.AddNotice(GetString(writeFormatRight, parameter.Descriptor.Write));
                        else if (lastReceivedUser != null && lastReceivedUser < parameter.Descriptor.Write)
                        {
                            ex.AddNotice(GetString(("The current user is {0}", "Der aktuelle Nutzer ist {0}"), lastReceivedUser));
                            ex.AddNotice(GetString(writeFormatRight, parameter.Descriptor.Write));

                            OnUserWarning(new(this, (IxterenUserLevel)lastReceivedUser, parameter.Descriptor.Write));
                        }
                    }

                    // For every parameter except ctrl_authority, an authority that differs from
                    // WriteAuthority adds two notices and raises OnAuthorityWarning. Nothing is
                    // added while the authority is still unknown.
                    if (parameter.Descriptor.Code != IxterenParameterCode.ctrl_authority && lastReceivedAuthority != null && lastReceivedAuthority != WriteAuthority)
                    {
                        ex.AddNotice(GetString(("The current control authority is {0}", "Die aktuelle Steuerhoheit ist {0}"), lastReceivedAuthority));
                        ex.AddNotice(GetString(("For writing the control authority {0} is to set", "Zum Schreiben ist die Steuerhoheit {0} zu setzen"), WriteAuthority));

                        OnAuthorityWarning(new(this, (IxterenControlAuthority)lastReceivedAuthority, WriteAuthority));
                    }

                    // Data issues are added last, after the rights and authority notices.
                    if (!parameter.HasValidData)
                    {
                        foreach (var issue in parameter.GetIssues())
                            ex.AddNotice(issue);
                    }

                    throw ex;
                }

                // The cache takes the value the caller requested, read from the original
                // parameter, not the clone with the extra bits.
                if (parameter.Descriptor.Code == IxterenParameterCode.ctrl_authority)
                    lastReceivedAuthority = (IxterenControlAuthority)(int)parameter.GetValue();

                OnParameterWritten(new(this, parameter));

                return parameter;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to write the parameter {0}!", "Den Parameter {0} zu schreiben ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(parameter.Descriptor.Code)), ex);
            }
        }

        /// <summary>
        /// Creation and SetValue failures share the same "failed to write" message. The write
        /// itself is wrapped by the parameter overload.
        /// </summary>
        public AdiParameter WriteParameter(IxterenParameterCode code, double value)
        {
            AdiParameter parameter;

            try
            {
                parameter = CreateParameter(code);
                parameter.SetValue(value);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to write the parameter {0}!", "Den Parameter {0} zu schreiben ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(code)), ex);
            }

            return WriteParameter(parameter);
        }

        public AdiParameter WriteParameter(IxterenParameterCode code, bool value)
        {
            return WriteParameter(code, Convert.ToDouble(value));
        }

        /// <summary>
        /// The text goes through SetText, and the password in ChangeUser uses this path.
        /// </summary>
        public AdiParameter WriteParameter(IxterenParameterCode code, string text)
        {
            AdiParameter parameter;

            try
            {
                parameter = CreateParameter(code);
                parameter.SetText(text);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to write the parameter {0}!", "Den Parameter {0} zu schreiben ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(code)), ex);
            }

            return WriteParameter(parameter);
        }

        /// <summary>
        /// The array is assigned unchanged, so a null array fails in WriteParameter with "data is
        /// not available".
        /// </summary>
        public AdiParameter WriteParameter(IxterenParameterCode code, byte[] data)
        {
            AdiParameter parameter;

            try
            {
                parameter = CreateParameter(code);
                parameter.Data = data;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to write the parameter {0}!", "Den Parameter {0} zu schreiben ist fehlgeschlagen!"), Ixteren.GetParameterIdentifier(code)), ex);
            }

            return WriteParameter(parameter);
        }

        /// <summary>
        /// Writes the password to login and then reads actual_user back, which also updates the
        /// cached user. The call succeeds only if the reported level equals the requested one. A
        /// mismatch throws and names the level the module reports.
        /// </summary>
        public void ChangeUser(IxterenUserLevel user, string password)
        {
            try
            {
                WriteParameter(IxterenParameterCode.login, password);

                var current = ReadParameter(IxterenParameterCode.actual_user);

                if ((int)current.GetValue() != (int)user)
                    throw new ErrorInfo(GetString(("The module unexpectedly reports the user {0}!", "Das Modul meldet unerwartet den Nutzer {0}!"), (IxterenUserLevel)(int)current.GetValue()));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to change user to {0}!", "Den Nutzer {0} zu aktivieren ist fehlgeschlagen!"), user), ex);
            }
        }

        /// <summary>
        /// Reads the status first. When the module is not in its Error state and its current
        /// authority differs from the request, the change is refused with a hint about restarting.
        /// A request equal to the current authority is written anyway. After the write it waits 1
        /// ms and reads the value back to confirm it.
        /// </summary>
        public void SetAuthority(IxterenControlAuthority authority)
        {
            try
            {
                ReadStatus(out var flags);

                if (!flags.HasFlag(IxterenStatusFlags.Error) && (int)ReadParameter(IxterenParameterCode.ctrl_authority).GetValue() != (int)authority)
                    throw new ErrorInfo(GetString(("Changing the control authority is only possible in the error state!", "Die Steuerhoheit zu ändern ist nur im Fehlerzustand möglich!")),
                        GetString(("The error state is also possible by restarting the module", "Der Fehlerzustand ist auch durch einen Neustart des Moduls möglich")));

                // The byte converts implicitly to double, so this uses the numeric WriteParameter
                // overload and, on non-CAN ports, the bit-adding branch.
                WriteParameter(IxterenParameterCode.ctrl_authority, (byte)authority);
                Thread.Sleep(1);

                var current = ReadParameter(IxterenParameterCode.ctrl_authority);

                if ((int)current.GetValue() != (int)authority)
                    throw new ErrorInfo(GetString(("The module continues to report the control authority {0}!", "Das Modul meldet weiterhin die Steuerhoheit {0}!"), (IxterenControlAuthority)(int)current.GetValue()));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to set control authority to {0}!", "Die Steuerhoheit {0} zu setzen ist fehlgeschlagen!"), authority), ex);
            }
        }

        /// <summary>
        /// Requests the authority that matches this socket's port type.
        /// </summary>
        public void SetAuthority()
        {
            SetAuthority(WriteAuthority);
        }

        /// <summary>
        /// Only writes command_code and does not wait for completion. ExecuteCommandWithSuccess
        /// adds the wait.
        /// </summary>
        public void SendCommand(IxterenCommandCode code)
        {
            try
            {
                WriteParameter(IxterenParameterCode.command_code, (byte)code);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to trigger the command {0}!", "Den Befehl {0} auszulösen ist fehlgeschlagen!"), Ixteren.GetCommandIdentifier(code)), ex);
            }
        }

        /// <summary>
        /// Splits a 16-byte status frame into its fields. Bytes 0-3 are always passed with true,
        /// while the numeric fields depend on HasIntelLittleEndian. The 32-bit word at bytes 12-15
        /// holds the warning in its high half and the error in its low half. For example,
        /// 0x00120034 gives warning 0x0012 and error 0x0034.
        /// </summary>
        public void DecodeStatus(byte[] data, out IxterenStatusFlags flags, out IxterenErrorCode warning, out IxterenErrorCode error, out int position)
        {
            if (data.Length != STATUS_LENGTH)
            {
                throw new ErrorInfo(GetString(("The status data is not valid because of the wrong length {0}!", "Die Statusdaten sind wegen der falschen Länge {0} nicht gültig!"), data.Length));
            }

            flags = (IxterenStatusFlags)BitConverter.ToUInt32(Bytes.Extract(data, 0, 4, true), 0);
            warning = (IxterenErrorCode)(BitConverter.ToUInt32(Bytes.Extract(data, 12, 4, !HasIntelLittleEndian), 0) >> 16);
            error = (IxterenErrorCode)(BitConverter.ToUInt32(Bytes.Extract(data, 12, 4, !HasIntelLittleEndian), 0) & 0x0000FFFF);
            position = BitConverter.ToInt32(Bytes.Extract(data, 4, 4, !HasIntelLittleEndian), 0);
        }

        /// <summary>
        /// Gets the raw frame from the subclass, decodes it, and raises OnStatusRead with both the
        /// decoded values and the raw bytes. A wrong-length frame becomes a wrapped status-read
        /// failure.
        /// </summary>
        public void ReadStatus(out IxterenStatusFlags flags, out IxterenErrorCode warning, out IxterenErrorCode error, out int position)
        {
            try
            {
                var data = ReadStatusCustom();

                DecodeStatus(data, out flags, out warning, out error, out position);

                OnStatusRead(new(this, flags, warning, error, position, data));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to read the status data!", "Die Statusdaten zu lesen ist fehlgeschlagen!")), ex);
            }
        }

        public void ReadStatus(out IxterenStatusFlags flags, out IxterenErrorCode warning, out IxterenErrorCode error)
        {
            ReadStatus(out flags, out warning, out error, out _);
        }

        public void ReadStatus(out IxterenStatusFlags flags)
        {
            ReadStatus(out flags, out _, out _, out _);
        }

        /// <summary>
        /// Builds a 16-byte frame by joining the four fields in the order flags, position,
        /// velocity, force. BitConverter.GetBytes yields the host's byte order. The flags always
        /// get true as the last argument, and the three numbers get !HasIntelLittleEndian, the same
        /// choice DecodeStatus makes.
        /// </summary>
        public byte[] EncodeControl(IxterenControlFlags flags, int position, int velocity, int force)
        {
            return Bytes.Combine(
                Bytes.Extract(BitConverter.GetBytes((uint)flags), 0, 4, true),
                Bytes.Extract(BitConverter.GetBytes(position), 0, 4, !HasIntelLittleEndian),
                Bytes.Extract(BitConverter.GetBytes(velocity), 0, 4, !HasIntelLittleEndian),
                Bytes.Extract(BitConverter.GetBytes(force), 0, 4, !HasIntelLittleEndian));
        }

        /// <summary>
        /// Mirror of EncodeControl, with the same field order and the same arguments per field.
        /// </summary>
        public void DecodeControl(byte[] data, out IxterenControlFlags flags, out int position, out int velocity, out int force)
        {
            if (data.Length != CONTROL_LENGTH)
            {
                throw new ErrorInfo(GetString(("The control data is not valid because of the wrong length {0}!", "Die Steuerdaten sind wegen der falschen Länge {0} nicht gültig!"), data.Length));
            }

            flags = (IxterenControlFlags)BitConverter.ToUInt32(Bytes.Extract(data, 0, 4, true), 0);
            position = BitConverter.ToInt32(Bytes.Extract(data, 4, 4, !HasIntelLittleEndian), 0);
            velocity = BitConverter.ToInt32(Bytes.Extract(data, 8, 4, !HasIntelLittleEndian), 0);
            force = BitConverter.ToInt32(Bytes.Extract(data, 12, 4, !HasIntelLittleEndian), 0);
        }

        /// <summary>
        /// Null arguments reuse the last values sent. For example, WriteControl(FastStop, 5000,
        /// 10000, null) followed by WriteControl(FastStop | PosAbsolute) sends position 5000, velocity
        /// 10000 and the older force both times. The remembered values change only after
        /// WriteControlCustom returns, because the assignments happen while the event is being
        /// built.
        /// </summary>
        public void WriteControl(IxterenControlFlags? flags, int? position, int? velocity, int? force)
        {
            try
            {
                flags ??= lastSentControlFlags;
                position ??= lastSentControlPosition;
                velocity ??= lastSentControlVelocity;
                force ??= lastSentControlForce;

                var data = EncodeControl(flags.Value, position.Value, velocity.Value, force.Value);

                WriteControlCustom(data);

                OnControlWritten(new(this, lastSentControlFlags = flags.Value, lastSentControlPosition = position.Value, lastSentControlVelocity = velocity.Value, lastSentControlForce = force.Value, data));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to write the control data!", "Die Steuerdaten zu schreiben ist fehlgeschlagen!")), ex);
            }
        }

        /// <summary>
        /// Changes only the flags. Any flags not listed are cleared, not kept.
        /// </summary>
        public void WriteControl(IxterenControlFlags flags)
        {
            WriteControl(flags, null, null, null);
        }

        /// <summary>
        /// Sends FastStop and then FastStop plus Ack, waits 200 ms and checks that the Error flag
        /// has cleared. If it is still set, the current error code is reported as not
        /// acknowledgeable. Afterwards the remembered flags are FastStop | Ack.
        /// </summary>
        public void SetOperational()
        {
            try
            {
                WriteControl(IxterenControlFlags.FastStop);
                WriteControl(IxterenControlFlags.FastStop | IxterenControlFlags.Ack);

                Thread.Sleep(200);

                ReadStatus(out var flags, out _, out var error);

                if (flags.HasFlag(IxterenStatusFlags.Error))
                {
                    throw new ErrorInfo(GetString(("The error {0} is not acknowledgeable!", "Der Fehler {0} ist nicht quittierbar!"), error));
                }
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to set ready for operation!", "Die Betriebsbereitschaft zu setzen ist fehlgeschlagen!")), ex);
            }
        }

        /// <summary>
        /// Writes the command code and then polls every 200 ms for CmdSuccess only; the Error flag
        /// is not checked. The first check comes after 200 ms, so a timeout of 0 still makes one
        /// check. A timeout of 1000 gives about five checks. On timeout the failure names the flag
        /// it waited for.
        /// </summary>
        public void ExecuteCommandWithSuccess(IxterenCommandCode code, double timeout)
        {
            try
            {
                WriteParameter(IxterenParameterCode.command_code, (byte)code);

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);
                    ReadStatus(out var flags);
                    if (flags.HasFlag(IxterenStatusFlags.CmdSuccess))
                        return;
                } while (limit > DateTime.Now);

                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv"), GetString(IxterenStatusFlags.CmdSuccess)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to execute the command {0}!", "Den Befehl {0} auszuführen ist fehlgeschlagen!"), Ixteren.GetCommandIdentifier(code)), ex);
            }
        }

        /// <summary>
        /// Writes FastStop (plus ActivateGpe when asked), then the same flags with Ref, leaving position,
        /// velocity and force as last sent. It polls every 200 ms: the Error flag or
        /// WRN_NOT_FEASIBLE aborts with that code, and Referenced ends successfully. If the module
        /// is already referenced, this returns at the first poll.
        /// </summary>
        public void ExecuteReferencing(bool gpe, double timeout)
        {
            try
            {
                // When gpe is false the added term is 0, so the flags are just FastStop.
                var flags = IxterenControlFlags.FastStop | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags);
                WriteControl(flags | IxterenControlFlags.Ref);

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);
                    ReadStatus(out var report, out var warning, out var error);
                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (report.HasFlag(IxterenStatusFlags.Referenced))
                        return;
                } while (limit > DateTime.Now);

                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv"), GetString(IxterenStatusFlags.Referenced)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to reference the module!", "Das Modul zu referenzieren ist fehlgeschlagen!")), ex);
            }
        }

        /// <summary>
        /// Position and velocity are given in mm and mm/s and sent scaled by 1000 with the int cast
        /// truncating toward zero, so 12.3456 mm becomes 12345 and 50 mm/s becomes 50000. The first
        /// write sets the values with plain flags and keeps the force. The second adds PosRelative for
        /// relative moves or PosAbsolute for absolute ones. It succeeds when PosReached appears.
        /// </summary>
        public void ExecutePositioning(double position, double velocity, bool relative, bool gpe, double timeout)
        {
            try
            {
                var flags = IxterenControlFlags.FastStop | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags, (int)(position * 1000), (int)(velocity * 1000), null);
                WriteControl(flags | (relative ? IxterenControlFlags.PosRelative : IxterenControlFlags.PosAbsolute));

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);

                    ReadStatus(out var report, out var warning, out var error);

                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (report.HasFlag(IxterenStatusFlags.PosReached))
                        return;
                } while (limit > DateTime.Now);

                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv"), GetString(IxterenStatusFlags.PosReached)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(relative ?
                    ("Failed to execute the relative positioning by {0} mm with {1} mm/s!", "Die relative Positionsfahrt um {0} mm mit {1} mm/s ist fehlgeschlagen!") :
                    ("Failed to execute the absolute positioning to {0} mm with {1} mm/s!", "Die absolute Positionsfahrt auf {0} mm mit {1} mm/s ist fehlgeschlagen!"), position, velocity), ex);
            }
        }

        /// <summary>
        /// Jogs until the module stops it, so there is no success flag. Errors ERR_MOVE_BLOCKED,
        /// ERR_SOFT_LOW and ERR_SOFT_HIGH and warning WRN_POS_LIMIT count as a normal end. Any
        /// other error, or WRN_NOT_FEASIBLE, throws. Velocity is sent times 1000, while position
        /// and force are kept.
        /// </summary>
        public void ExecuteJogging(bool positive, double velocity, bool gpe, double timeout)
        {
            try
            {
                var flags = IxterenControlFlags.FastStop | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags, null, (int)(velocity * 1000), null);
                WriteControl(flags | (positive ? IxterenControlFlags.JogPositive : IxterenControlFlags.JogNegative));

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);

                    ReadStatus(out var report, out var warning, out var error);

                    // The Error flag is tested before the warnings, so a position-limit warning
                    // that comes together with an unrelated error still throws.
                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        if (error == IxterenErrorCode.ERR_MOVE_BLOCKED || error == IxterenErrorCode.ERR_SOFT_LOW || error == IxterenErrorCode.ERR_SOFT_HIGH)
                            return;

                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_POS_LIMIT)
                        return;

                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                } while (limit > DateTime.Now);

                // On timeout the failure lists all four end conditions that were not seen.
                LocalizerText format = ("The error {0} is not present", "Der Fehler {0} liegt nicht an");
                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(format, IxterenErrorCode.ERR_MOVE_BLOCKED), GetString(format, IxterenErrorCode.ERR_SOFT_LOW),
                    GetString(format, IxterenErrorCode.ERR_SOFT_HIGH), GetString(("The warning {0} is not present", "Die Warnung {0} liegt nicht an"), IxterenErrorCode.WRN_POS_LIMIT));
            }
            catch (Exception ex)
            {
                // A velocity of exactly 0 is described as minimum velocity; any other value is
                // shown in mm/s.
                var direction = GetString(positive ? ("positive", "positive") : ("negative", "negative"));
                var velocityRelatedNote = GetString(velocity == 0 ? ("with min. velocity", "mit min. Geschwindigkeit") : ("with {0} mm/s", "mit {0} mm/s"), velocity);

                throw new ErrorInfo(GetString(positive ?
                    ("Failed to jog in the {0} direction {1}!", "Der Tipp-Betrieb in die {0} Richtung {1} ist fehlgeschlagen!") :
                    ("Failed to jog in the {0} direction {1}!", "Der Tipp-Betrieb in die {0} Richtung {1} ist fehlgeschlagen!"), direction, velocityRelatedNote), ex);
            }
        }

        /// <summary>
        /// A negative force sets the GripDir flag ("outward"), and the magnitude is sent. Legacy
        /// modules get force times 1000 and keep their velocity, with the message unit N. Others
        /// get the force truncated as given, in percent, with velocity 0. For example, legacy -50
        /// sends GripDir and 50000, and non-legacy 80.7 sends 80. Both NoWpDetected and WpGripped
        /// end successfully, and the workpiece output tells which one it was.
        /// </summary>
        public void ExecuteBlocking(double force, bool gpe, double timeout, out bool workpiece)
        {
            try
            {
                var flags = IxterenControlFlags.FastStop | (force < 0 ? IxterenControlFlags.GripDir : 0) | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags, null, IsLegacy ? null : 0, (int)(IsLegacy ? Math.Abs(force) * 1000 : Math.Abs(force)));
                WriteControl(flags | IxterenControlFlags.GrpWp);

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);

                    ReadStatus(out var report, out var warning, out var error);

                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (report.HasFlag(IxterenStatusFlags.NoWpDetected))
                    {
                        workpiece = false;
                        return;
                    }
                    if (report.HasFlag(IxterenStatusFlags.WpGripped))
                    {
                        workpiece = true;
                        return;
                    }
                } while (limit > DateTime.Now);

                LocalizerText format = ("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv");
                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(format, GetString(IxterenStatusFlags.NoWpDetected)), GetString(format, GetString(IxterenStatusFlags.WpGripped)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to execute the blocking move {0} with force {1}{2}!", "Die Fahrt auf Block {0} mit Kraft {1}{2} ist fehlgeschlagen!"),
                    GetString(force < 0 ? ("outward", "nach außen") : ("inward", "nach innen")), Math.Abs(force), IsLegacy ? " N" : " %"), ex);
            }
        }

        /// <summary>
        /// Same move, with the workpiece result discarded.
        /// </summary>
        public void ExecuteBlocking(double force, bool gpe, double timeout)
        {
            ExecuteBlocking(force, gpe, timeout, out _);
        }

        /// <summary>
        /// Same control setup and trigger as ExecuteBlocking. Here NoWpDetected is a failure, and
        /// only WpGripped counts as success.
        /// </summary>
        public void ExecuteGripping(double force, bool gpe, double timeout)
        {
            try
            {
                var flags = IxterenControlFlags.FastStop | (force < 0 ? IxterenControlFlags.GripDir : 0) | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags, null, IsLegacy ? null : 0, (int)(IsLegacy ? Math.Abs(force) * 1000 : Math.Abs(force)));
                WriteControl(flags | IxterenControlFlags.GrpWp);

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);

                    ReadStatus(out var report, out var warning, out var error);

                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (report.HasFlag(IxterenStatusFlags.NoWpDetected))
                    {
                        throw new ErrorInfo(GetString(("No workpiece is detected!", "Kein Werkstück ist detektiert!")));
                    }
                    if (report.HasFlag(IxterenStatusFlags.WpGripped))
                        return;
                } while (limit > DateTime.Now);

                LocalizerText format = ("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv");
                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(format, GetString(IxterenStatusFlags.NoWpDetected)), GetString(format, GetString(IxterenStatusFlags.WpGripped)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to grip a workpiece {0} with force {1}{2}!", "Das Greifen eines Werkstücks {0} mit Kraft {1}{2} ist fehlgeschlagen!"),
                    GetString(force < 0 ? ("outward", "nach außen") : ("inward", "nach innen")), Math.Abs(force), IsLegacy ? " N" : "%"), ex);
            }
        }

        /// <summary>
        /// Like ExecuteGripping, but always sends the velocity magnitude times 1000, even for
        /// legacy modules. The sign of the velocity is ignored, and only the force's sign sets the
        /// direction.
        /// </summary>
        public void ExecuteGrippingWithVelocity(double force, double velocity, bool gpe, double timeout)
        {
            try
            {
                var flags = IxterenControlFlags.FastStop | (force < 0 ? IxterenControlFlags.GripDir : 0) | (gpe ? IxterenControlFlags.ActivateGpe : 0);

                WriteControl(flags, null, (int)(Math.Abs(velocity) * 1000), (int)(IsLegacy ? Math.Abs(force) * 1000 : Math.Abs(force)));
                WriteControl(flags | IxterenControlFlags.GrpWp);

                var limit = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    Thread.Sleep(200);

                    ReadStatus(out var report, out var warning, out var error);

                    if (report.HasFlag(IxterenStatusFlags.Error))
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (report.HasFlag(IxterenStatusFlags.NoWpDetected))
                    {
                        throw new ErrorInfo(GetString(("No workpiece is detected!", "Kein Werkstück ist detektiert!")));
                    }
                    if (report.HasFlag(IxterenStatusFlags.WpGripped))
                        return;
                } while (limit > DateTime.Now);

                LocalizerText format = ("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv");
                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(format, GetString(IxterenStatusFlags.NoWpDetected)), GetString(format, GetString(IxterenStatusFlags.WpGripped)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("Failed to grip a workpiece {0} with force {1}{2} and velocity {3} mm/s!", "Das Greifen eines Werkstücks {0} mit Kraft {1}{2} und Geschwindigkeit {3} mm/s ist fehlgeschlagen!"),
                    GetString(force < 0 ? ("outward", "nach außen") : ("inward", "nach innen")), Math.Abs(force), IsLegacy ? " N" : "%", velocity), ex);
            }
        }

        /// <summary>
        /// Sends the command and polls for up to a fixed 5 s. This tests the error code value
        /// itself rather than the Error flag, so only ERR_ZV_NOT_FOUND aborts early, along with
        /// WRN_NOT_FEASIBLE. Any other error keeps polling until CmdSuccess or the deadline.
        /// </summary>
        public void ExecuteZeroVectorSearch()
        {
            try
            {
                SendCommand(IxterenCommandCode.ZeroVectorSearch);

                var limit = DateTime.Now.AddSeconds(5);

                do
                {
                    Thread.Sleep(200);
                    ReadStatus(out var flags, out var warning, out var error);

                    if (error == IxterenErrorCode.ERR_ZV_NOT_FOUND)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the error {0}!", "Die Ausführung ist mit dem Fehler {0} abgebrochen!"), error),
                            GetString(("Does the module have an obstacle while moving?", "Hat das Modul ein Hindernis beim Bewegen?")));
                    }
                    if (warning == IxterenErrorCode.WRN_NOT_FEASIBLE)
                    {
                        throw new ErrorInfo(GetString(("The execution is aborted with the warning {0}!", "Die Ausführung ist mit der Warnung {0} abgebrochen!"), warning));
                    }
                    if (flags.HasFlag(IxterenStatusFlags.CmdSuccess))
                        return;
                } while (limit > DateTime.Now);

                throw new ErrorInfo(GetString(("The execution is aborted due to timeout!", "Die Ausführung ist wegen Zeitüberschreitung abgebrochen!")),
                    GetString(("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv"), GetString(IxterenStatusFlags.CmdSuccess)));
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(GetString(("The zero vector search is failed!", "Die Nullvektorsuche ist fehlgeschlagen!")), ex);
            }
        }

        /// <summary>
        /// Enables soft reset first. If ReadyForSd is already set, it sends Reboot at once.
        /// Otherwise it writes command value 230, polls for up to 2 s for ReadyForSd, and then
        /// reboots. Unlike the other Execute methods, failures from the inner calls pass through
        /// with their own messages and no extra wrapper.
        /// </summary>
        public void ExecuteShutdownAndGoReboot()
        {
            WriteParameter(IxterenParameterCode.enable_softreset, true);
            ReadStatus(out var flags);

            if (flags.HasFlag(IxterenStatusFlags.ReadyForSd))
            {
                SendCommand(IxterenCommandCode.Reboot);
                return;
            }

            // The raw value goes through the numeric WriteParameter overload rather than
            // SendCommand, so a failure is reported as a failed parameter write.
            WriteParameter(IxterenParameterCode.command_code, (byte)IxterenCommandCode.PrepareShutdown);

            var limit = DateTime.Now.AddSeconds(2);

            do
            {
                Thread.Sleep(200);
                ReadStatus(out flags);
                if (flags.HasFlag(IxterenStatusFlags.ReadyForSd))
                {
                    SendCommand(IxterenCommandCode.Reboot);
                    return;
                }
            } while (limit > DateTime.Now);

            throw new ErrorInfo(GetString(("Failed to prepare the module for shutdown!", "Das Modul zum Herunterfahren vorzubereiten ist fehlgeschlagen!")),
                GetString(("The state '{0}' is not active", "Der Zustand '{0}' ist nicht aktiv"), GetString(IxterenStatusFlags.ReadyForSd)));
        }

        /// <summary>
        /// Binds listener.OnEvent to all six events. Each += adds another handler, so subscribing
        /// twice delivers every event twice, and each matching Unsubscribe removes one of them.
        /// </summary>
        public virtual void Subscribe(IListener listener)
        {
            OnParameterRead += listener.OnEvent;
            OnUserWarning += listener.OnEvent;
            OnAuthorityWarning += listener.OnEvent;
            OnParameterWritten += listener.OnEvent;
            OnStatusRead += listener.OnEvent;
            OnControlWritten += listener.OnEvent;
        }

        /// <summary>
        /// Removes one occurrence of the listener's handler from each of the six events.
        /// </summary>
        public virtual void Unsubscribe(IListener listener)
        {
            OnParameterRead -= listener.OnEvent;
            OnUserWarning -= listener.OnEvent;
            OnAuthorityWarning -= listener.OnEvent;
            OnParameterWritten -= listener.OnEvent;
            OnStatusRead -= listener.OnEvent;
            OnControlWritten -= listener.OnEvent;
        }

        /// <summary>
        /// Holds a reference to the same parameter the read returned, not a copy, so later changes
        /// to that parameter show here too.
        /// </summary>
        public class ParameterReadEvent : TimeEvent
        {
            public AdiParameter Parameter { get; private set; }

            internal ParameterReadEvent(IxterenSocket socket, AdiParameter parameter) : base(socket) { Parameter = parameter; }

            public override string ToString()
            {
                // Joins the base text and the parameter through Strings.WordSequence.
                return Strings.WordSequence(base.ToString(), Parameter);
            }
        }

        /// <summary>
        /// Raised only from a failed write: the user level the module last reported, and the write
        /// level the parameter needs.
        /// </summary>
        public class UserWarningEvent : TimeEvent
        {
            public IxterenUserLevel Reported { get; private set; }
            public IxterenUserLevel Required { get; private set; }

            internal UserWarningEvent(IxterenSocket socket, IxterenUserLevel reported, IxterenUserLevel required) : base(socket) { Reported = reported; Required = required; }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Reported, Required);
            }
        }

        /// <summary>
        /// Raised from a failed write of any parameter other than ctrl_authority: the cached
        /// authority, and the authority this port needs.
        /// </summary>
        public class AuthorityWarningEvent : TimeEvent
        {
            public IxterenControlAuthority Reported { get; private set; }
            public IxterenControlAuthority Required { get; private set; }

            internal AuthorityWarningEvent(IxterenSocket socket, IxterenControlAuthority reported, IxterenControlAuthority required) : base(socket) { Reported = reported; Required = required; }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Reported, Required);
            }
        }

        /// <summary>
        /// Raised after a successful write. It holds the parameter as passed in, not the clone that
        /// may have been sent for ctrl_authority.
        /// </summary>
        public class ParameterWrittenEvent : TimeEvent
        {
            public AdiParameter Parameter { get; private set; }

            internal ParameterWrittenEvent(IxterenSocket socket, AdiParameter parameter) : base(socket) { Parameter = parameter; }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Parameter);
            }
        }

        /// <summary>
        /// The decoded fields together with the exact array returned by ReadStatusCustom.
        /// </summary>
        public class StatusReadEvent : TimeEvent
        {
            public IxterenStatusFlags Flags { get; private set; }
            public IxterenErrorCode Warning { get; private set; }
            public IxterenErrorCode Error { get; private set; }
            public int Position { get; private set; }
            public byte[] Data { get; private set; }

            internal StatusReadEvent(IxterenSocket socket, IxterenStatusFlags flags, IxterenErrorCode warning, IxterenErrorCode error, int position, byte[] data) : base(socket) { Flags = flags; Warning = warning; Error = error; Position = position; Data = data; }

            public override string ToString()
            {
                // BitConverter.ToString renders the raw bytes as hyphen-separated hex pairs, such
                // as "01-00-00-00".
                return Strings.WordSequence(base.ToString(), Flags, Warning, Error, Position, BitConverter.ToString(Data));
            }
        }

        /// <summary>
        /// The complete set of values actually sent, including fields filled from earlier calls,
        /// plus the encoded 16-byte frame.
        /// </summary>
        public class ControlWrittenEvent : TimeEvent
        {
            public IxterenControlFlags Flags { get; private set; }
            public int Position { get; private set; }
            public int Velocity { get; private set; }
            public int Force { get; private set; }
            public byte[] Data { get; private set; }

            internal ControlWrittenEvent(IxterenSocket socket, IxterenControlFlags flags, int position, int velocity, int force, byte[] data) : base(socket) { Flags = flags; Position = position; Velocity = velocity; Force = force; Data = data; }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Flags, Position, Velocity, Force, BitConverter.ToString(Data));
            }
        }
    }
}
