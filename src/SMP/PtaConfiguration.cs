/*
 * Holds a drive module's stored setup record as a marshalled struct, whose field order fixes the
 * byte layout. Create reads the record from a byte array, an offset or a stream, and ToBytes
 * writes it back through Bytes. ValidCrc recomputes the outer checksum over the serialized record.
 * AdjustChecksums rewrites both checksums, zeroing per-device and firmware-dependent fields on a
 * copy before it computes the inner one. The unit properties turn Device.UnitSystem into localized
 * unit names. GenerateParameterList reads the same fields to build a grouped list of display
 * strings, skipping entries that do not apply to the configured hardware.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Selvinex.Common;


namespace Selvinex.SMP
{ 
    /// <summary>
    /// Layout-sensitive record: the declared order of the fields below is the order of the bytes
    /// that Create reads and ToBytes writes, so reordering, inserting or resizing a field shifts
    /// every later byte and changes every checksum.
    /// </summary>
    public struct PtaConfiguration
	{
        /// <summary>
        /// Marshalled size of the whole record in bytes, fixed once when the type is initialized.
        /// It sets how many bytes Create(Stream) reads, and it bounds both checksum ranges:
        /// DATA_LENGTH - 2 for Crc16 and DATA_LENGTH - 4 for DataCrc16.
        /// </summary>
        public static int DATA_LENGTH = Marshal.SizeOf(typeof(PtaConfiguration));

        /// <summary>
        /// The nested settings blocks are laid out in this sequence in the raw record;
        /// AdjustChecksums and GenerateParameterList both reach into them by path, such as
        /// Device.Controller or Device.Reference.
        /// </summary>
        public PtaConfigurationDeviceSettings Device;
        public PtaConfigurationMotorSettings Motor;
        public PtaConfigurationGearSettings Gear;
        public PtaConfigurationBrakeSettings Brake;
        public PtaConfigurationPosSystemSettings PosSystem;
        public PtaConfigurationExtendedSettings Extended;
        /// <summary>
        /// Inner checksum, set by AdjustChecksums over a masked copy of all bytes before the two
        /// trailing checksum fields. Changing only a field that is always masked, such as
        /// Device.Id, leaves this value the same.
        /// </summary>
        public UInt16 DataCrc16;
        /// <summary>
        /// Outer checksum over every byte before it, DataCrc16 included, taken from the real
        /// unmasked values; it is the only checksum that ValidCrc checks.
        /// </summary>
        public UInt16 Crc16;

		/// <summary>
		/// Serializes the current values and compares Crc16 with a fresh checksum of all bytes but
		/// the last two, so any edit to a field after AdjustChecksums makes this false until
		/// AdjustChecksums runs again. DataCrc16 is covered only as bytes inside that range and is
		/// never recomputed here.
		/// </summary>
		public bool ValidCrc
		{
			get { return Crc16 == Bytes.Crc16(ToBytes(), 0, DATA_LENGTH - 2); }
		}
 
        /// <summary>
        /// True when the numeric value of Device.UnitSystem is greater than 5. CurrentUnit and
        /// TimeUnit rely on it to switch to milliampere and millisecond, so the enum's numeric
        /// order matters here.
        /// </summary>
        public bool IntegerUnits
        {
            get { return ((int)Device.UnitSystem > 5); }
        }

        /// <summary>
        /// Localized distance unit for Device.UnitSystem. Any unit type not listed returns an empty
        /// string, and callers then show the value with no unit. VelocityUnit, AccelerationUnit and
        /// JerkUnit use the same case list, so a new unit type has to be added to all four
        /// switches.
        /// </summary>
        public string RangeUnit
        {
            get
            {
                switch (Device.UnitSystem)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetre);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.Metre);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.Inch);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.Rad);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.Degree);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.Rotation);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetre);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegree);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInch);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegree);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same mapping as RangeUnit, one time derivative up: each distance unit becomes its
        /// per-second form, with an empty string for unknown unit types.
        /// </summary>
        public string VelocityUnit
        {
            get
            {
                switch (Device.UnitSystem)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Per-second-squared form of the RangeUnit mapping; unknown unit types give an empty
        /// string.
        /// </summary>
        public string AccelerationUnit
        {
            get
            {
                switch (Device.UnitSystem)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond2);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond2);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond2);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond2);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond2);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond2);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond2);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond2);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond2);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond2);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Per-second-cubed form of the RangeUnit mapping. GenerateParameterList uses it only for
        /// MaxJerk, and only when the ramp type is RAMP_JERK.
        /// </summary>
        public string JerkUnit
        {
            get
            {
                switch (Device.UnitSystem)
                {
                    case SmpUnitType.UNIT_MM:
                        return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond3);
                    case SmpUnitType.UNIT_M:
                        return Localizer.GetString(SmpUnitCode.MetrePerSecond3);
                    case SmpUnitType.UNIT_INCH:
                        return Localizer.GetString(SmpUnitCode.InchPerSecond3);
                    case SmpUnitType.UNIT_RAD:
                        return Localizer.GetString(SmpUnitCode.RadPerSecond3);
                    case SmpUnitType.UNIT_GRAD:
                        return Localizer.GetString(SmpUnitCode.DegreePerSecond3);
                    case SmpUnitType.UNIT_INTERN:
                        return Localizer.GetString(SmpUnitCode.RotationPerSecond3);
                    case SmpUnitType.UNIT_MICRO_M_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond3);
                    case SmpUnitType.UNIT_MICRO_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond3);
                    case SmpUnitType.UNIT_MICRO_INCH_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MicroInchPerSecond3);
                    case SmpUnitType.UNIT_MILLI_GRAD_INTEGER:
                        return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond3);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The current unit does not depend on the distance unit: it is milliampere when
        /// IntegerUnits holds and ampere otherwise.
        /// </summary>
        public string CurrentUnit
        {
            get
            {
                var unitName = IntegerUnits ? SmpUnitCode.MilliAmpere : SmpUnitCode.Ampere;

                return Localizer.GetString(unitName);
            }
        }

        /// <summary>
        /// Millisecond with integer units and second otherwise. GenerateParameterList attaches it
        /// to the reference and brake timeouts.
        /// </summary>
        public string TimeUnit
        {
            get
            {
                var unitName = IntegerUnits ? SmpUnitCode.MilliSecond : SmpUnitCode.Second;

                return Localizer.GetString(unitName);
            }
        }
        
        
        /// <summary>
        /// Builds the struct from the bytes that begin at offset, using the marshalled layout, so
        /// data must hold at least DATA_LENGTH bytes from that point. The checksum is not verified
        /// here; callers check ValidCrc themselves.
        /// </summary>
        public static PtaConfiguration Create(Byte[] data, int offset)
		{
			return (PtaConfiguration)Bytes.ToStructure(data, offset, typeof(PtaConfiguration));
        }

		/// <summary>
		/// Shorthand for reading the record from the start of the array.
		/// </summary>
		public static PtaConfiguration Create(Byte[] data)
		{
			return Create(data, 0);
        }

		/// <summary>
		/// Reads DATA_LENGTH bytes from the stream's current position and parses them from index 0.
		/// The BinaryReader is never disposed, so the stream stays open and stays owned by the
		/// caller.
		/// </summary>
		public static PtaConfiguration Create(Stream stream)
		{
			return Create(new BinaryReader(stream).ReadBytes(DATA_LENGTH));
        }

        /// <summary>
        /// Serializes the current field values with the same layout Create reads, including both
        /// checksum fields at the end; ValidCrc and AdjustChecksums both cut those off by length.
        /// </summary>
        public byte[] ToBytes()
        {
            return Bytes.FromStructure(this);
        }
        
        /// <summary>
        /// Because PtaConfiguration is a struct, the new checksums land only in the variable this
        /// method is called on; a copy passed elsewhere keeps the old values. The firmware number
        /// picks which fields are left out of DataCrc16. For example, 131 falls outside 100..124
        /// but inside 130..131, so the four current and speed TD and KC gains are masked. It is
        /// also within 100..150 and 100..131, so ReferenceWithIndex, CommutationMode, TdPos, KcPos
        /// and KpFeedForward are masked as well.
        /// </summary>
        public void AdjustChecksums(UInt16 firmware)
		{
            // Struct assignment copies the whole record, so the zeroing below changes only cfg and
            // never the values stored in this.
            PtaConfiguration cfg = this;

            if (((firmware >= 100) && (firmware <= 124)) || ((firmware >= 900) && (firmware <= 927)))
            {   // 1.0.0 .. 1.2.4  oder  SMP4 0.9.0 .. 0.9.2.7
                cfg.Device.Controller.TdCurrent = 0.0f;
                cfg.Device.Controller.KcCurrent = 0.0f;
                cfg.Device.Controller.TdSpeed = 0.0f;
                cfg.Device.Controller.KcSpeed = 0.0f;
                cfg.Device.Controller.TnPos = 0.0f;
            }
            else if (((firmware >= 130) && (firmware <= 131)) || ((firmware >= 930) && (firmware <= 932)))
            {   // 1.3.0 .. 1.3.1  oder  SMP4 0.9.3.0 .. 0.9.3.2
                cfg.Device.Controller.TdCurrent = 0.0f;
                cfg.Device.Controller.KcCurrent = 0.0f;
                cfg.Device.Controller.TdSpeed = 0.0f;
                cfg.Device.Controller.KcSpeed = 0.0f;
            }
            else
            {
                // Reached by any firmware outside both older ranges, for example 160 or 960. For
                // those, PosSystem.Dummy is cleared before hashing, while older firmware keeps its
                // stored value in the checksum.
                cfg.PosSystem.Dummy = false;
            }

            // The upper limits 150 and 952 reach past the ranges above, so firmware such as 140
            // skips the controller-gain masking yet still has ReferenceWithIndex and
            // CommutationMode zeroed.
            if (((firmware >= 100) && (firmware <= 150)) || ((firmware >= 900) && (firmware <= 952)))
            {   // 1.0.0 .. 1.5.0  oder  SMP4 0.9.0 .. 0.9.5.2
                cfg.PosSystem.ReferenceWithIndex = false;
                cfg.PosSystem.CommutationMode = 0;
            }

            // Cleared for every firmware: dummy and CRC bytes of the sub-blocks, calibration
            // offsets, the serial numbers, the EEPROM version, Id and Group. Writing a new module
            // Id or serial number therefore changes Crc16 but leaves DataCrc16 as it was.
            cfg.Motor.Dummy = 0;
            cfg.Motor.Crc = 0;
            cfg.Brake.Dummy = 0;
            cfg.Brake.Crc = 0;
            cfg.PosSystem.Offset = 0.0F;
            cfg.PosSystem.AdcOffset = 0;
            cfg.PosSystem.RefOffset = 0.0F;
            cfg.PosSystem.IndexRefSwitchDist = 0;
            cfg.PosSystem.Dummy2 = 0;
            cfg.Device.Reference.DistFromIndex = 0;
            cfg.Device.Reference.Offset = 0.0F;
            cfg.Device.Controller.PosSystemSerNo = 0;
            cfg.Device.Controller.BrakeSerNo = 0;
            cfg.Device.Controller.DeviceSerNo = 0;
            cfg.Device.Controller.MotorSerNo = 0;
            cfg.Device.Controller.GearSerNo = 0;

            cfg.Device.EepromVersion = 0;
            cfg.Device.Id = 0;
            cfg.Device.Group = 0;

            // Phase A and B offsets are also always masked, so changing them never changes
            // DataCrc16.
            cfg.Device.OffsetPhaseA = 0;
            cfg.Device.OffsetPhaseB = 0;

            if (((firmware >= 100) && (firmware <= 131)) || ((firmware >= 900) && (firmware <= 932)))
            {   // 1.0.0 .. 1.3.1  oder  SMP4 0.9.0 .. 0.9.3.2 
                cfg.Extended.TdPos = 0.0F;
                cfg.Extended.KcPos = 0.0F;
                cfg.Extended.KpFeedForward = 0.0F;
            }

            // Extended overshoot and measuring-current limits are masked up to 141 or 940. For
            // example, 141 is masked and 142 is hashed with its real values.
            if (((firmware >= 100) && (firmware <= 141)) || ((firmware >= 900) && (firmware <= 940)))
            {
                cfg.Extended.OvershootDeltaPos = 0.0F;
                cfg.Extended.MaxMeasureCurrent = 0.0F;
            }

            // Only the 100..150 range masks KsFeedForward; firmware in the 900 range always keeps
            // it in DataCrc16.
            if (((firmware >= 100) && (firmware <= 150)))
            {
                cfg.Extended.KsFeedForward = 0.0F;
            }

            // The High and Low words and the master-slave motor block are cleared for every
            // firmware.
            cfg.Extended.High = 0;
            cfg.Extended.Low = 0;
            cfg.Extended.MasterSlaveMotor.SingleBit = 0;
            cfg.Extended.MasterSlaveMotor.MultiBit = 0;
            cfg.Extended.MasterSlaveMotor.Ratio = 0.0f;
            cfg.Extended.MasterSlaveMotor.Mode = 0;
            cfg.Extended.MasterSlaveMotor.Dummy = 0;

            // The masked copy still holds the old checksum values, but length DATA_LENGTH - 4 cuts
            // off both trailing UInt16 fields, so they never feed into DataCrc16.
            byte[] bytesWithoutCrc = cfg.ToBytes();
            // DataCrc16 has to be stored before Crc16 is computed. The next line serializes this,
            // unmasked and with the new DataCrc16, so Crc16 covers the fresh inner checksum; in
            // the other order it would cover the stale one.
            DataCrc16 = Bytes.Crc16(bytesWithoutCrc, 0, DATA_LENGTH - 4);
            Crc16 = Bytes.Crc16(ToBytes(), 0, DATA_LENGTH - 2);
        }
        
        //Build list of Parameters from PTA-Configuration
        public PtaConfigurationSingleSetting[] GenerateParameterList()
        {
            // Builds an ordered list in the fixed group sequence Device, Referencing, Positioning,
            // Motor, Controller, Gear, Brake. Each entry gets the parameter, its value as text, a
            // unit string (empty when there is none) and the lowest user level that sees it.
            // Rs232Baud is shown as 115200 when the stored value is 0x2D00 and as the stored
            // number otherwise.
            var settings = new List<PtaConfigurationSingleSetting>
            {
                new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialDevice, Device.Controller.DeviceSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.UnitSystem, Localizer.GetString(Device.UnitSystem), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.Communication, Localizer.GetString(Device.CommMode), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.Id, Device.Id.ToString(), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.ModuleGroup, Device.Group.ToString(), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.Rs232Baud, (Device.Rs232Baud == 0x2D00 ? 115200 : Device.Rs232Baud).ToString(), Localizer.GetString(SmpUnitCode.Baud), SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.CanBaud, Device.CanBaud.ToString(), Localizer.GetString(SmpUnitCode.KiloBit), SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.ProgramStartFromEEPROM, Localizer.GetBooleanString(Device.StartFromEeprom), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.InvertMotor, Localizer.GetBooleanString(Device.InvertMotorDir), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.InvertPosSystem, Localizer.GetBooleanString(Device.InvertPosSystem), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.PosRampType, Localizer.GetString(Device.PosRampType), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.Endless, Localizer.GetBooleanString(Device.Endless), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.DigitalInUsage, Localizer.GetString(Device.DigitalInUsage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
                new PtaConfigurationSingleSetting(SmpLegacyParameter.DigitalOutUsage, Localizer.GetString(Device.DigitalOutUsage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device),
            };

            //Eingabe hat keine Bedeutung bei Endlosdrehteller
            if (!Device.Endless)
            {
                // Numeric values use the current culture's decimal separator, and "0.###" keeps at
                // most three decimals, so 12.34567 shows as "12.346" and 5.0 as "5". TowError
                // below is added whether or not Device.Endless is set.
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MinPosition, Device.MinPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxPosition, Device.MaxPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
            }
            // The tow error uses RangeUnit, so it follows the same unit system as the position
            // limits.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TowError, Device.TowError.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
            // Temperatures keep one decimal and always use Celsius, whatever unit system is
            // selected.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MinTemperature, Device.MinTemp.ToString("0.#"), Localizer.GetString(SmpUnitCode.Celsius), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxTemperature, Device.MaxTemp.ToString("0.#"), Localizer.GetString(SmpUnitCode.Celsius), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device));

            //Referenzierung
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeReference, Localizer.GetString(Device.Reference.Type), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            // UseIndex is listed for every position system; the distance from the index follows
            // only for the two index-encoder types.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.UseIndex, Localizer.GetBooleanString(PosSystem.ReferenceWithIndex), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            if (PosSystem.Type == SmpPosType.POS_ENCODER_INDEX || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DistanceFromIndex, Device.Reference.DistFromIndex.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Referencing));

            // The position-system distance check further below reads PosSystem.Type rather than
            // the reference type, so it depends on the sensor alone.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MoveZeroAfterReferenced, Localizer.GetBooleanString(Device.MoveZeroAfterReferencing), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            // The reference current is printed with plain ToString and shown in percent, with no
            // decimal limit.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxReferenceCurrent, Device.Reference.Current.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            // && binds tighter than ||, so velocity and acceleration appear when
            // MoveZeroAfterReferencing is set, or when the reference type is none of the four
            // current-based types. For example, REF_CURRENT_LEFT with MoveZeroAfterReferencing
            // false leaves both entries out, and the same type with it true shows them.
            if (Device.MoveZeroAfterReferencing || Device.Reference.Type !=  SmpReferenceType.REF_CURRENT_LEFT
                                                && Device.Reference.Type != SmpReferenceType.REF_CURRENT_RIGHT
                                                && Device.Reference.Type != SmpReferenceType.REF_CURRENT_LEFT_DIST
                                                && Device.Reference.Type != SmpReferenceType.REF_CURRENT_RIGHT_DIST)
            {
                // Velocity and acceleration use the unit properties, so their units change
                // together with Device.UnitSystem.
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.VelocityReference, Device.Reference.Vel.ToString("0.###"), VelocityUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.AccReference, Device.Reference.Acc.ToString("0.###"), AccelerationUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            }
			// The reference offset and timeout are always listed; the timeout uses TimeUnit, which
			// switches to milliseconds with integer units.
			settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.OffsetReference, Device.Reference.Offset.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            // The next condition uses the same four position-system types as the Param1 ticks
            // entry further down; both lists have to change together.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TimeoutReference, Device.Reference.Timeout.ToString("0.###"), TimeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
            // MaxDistRefSwitch shows PosSystem.IndexRefSwitchDist, a field that AdjustChecksums
            // always leaves out of DataCrc16.
            if (PosSystem.Type == SmpPosType.POS_ABSOLUTE
                || PosSystem.Type == SmpPosType.POS_ENCODER_INDEX
                || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF
                || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxDistRefSwitch, PosSystem.IndexRefSwitchDist.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Referencing));

            //Lagesystem
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialPosSystem, Device.Controller.PosSystemSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Positioning));
            // The position-system type and mount are listed first; the Param entries after them
            // depend on the type.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemType, Localizer.GetString(PosSystem.Type), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMount, Localizer.GetString(PosSystem.Mount), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            // Param1 and Param2 mean different things per sensor type: tick count for absolute and
            // encoder types, frequency in kHz and amplitude in percent for a resolver, and
            // single-bit and multi-bit counts for SSI. Any other type adds no Param entries.
            if (PosSystem.Type == SmpPosType.POS_ABSOLUTE
                || PosSystem.Type == SmpPosType.POS_ENCODER_INDEX
                || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF
                || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemTicks, PosSystem.Param1.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            else if (PosSystem.Type == SmpPosType.POS_RESOLVER)
            {
                // The extra parentheses around the parameter names change nothing; both resolver
                // values come from the same two generic fields as the SSI bit counts.
                settings.Add(new PtaConfigurationSingleSetting((SmpLegacyParameter.PosSystemResFreq), PosSystem.Param1.ToString(), Localizer.GetString(SmpUnitCode.KiloHertz), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
                settings.Add(new PtaConfigurationSingleSetting((SmpLegacyParameter.PosSystemResAmpl), PosSystem.Param2.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            }
            else if (PosSystem.Type == SmpPosType.POS_SSI)
            {
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemSingleBit, PosSystem.Param1.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMultiBit, PosSystem.Param2.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            }
			// The offset and the motion threshold are listed for every sensor type; the ADC offset
			// after them appears only for a resolver.
			settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemOffset, PosSystem.Offset.ToString("0.###"), RangeUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
            // The motion threshold is read from Device.Controller.SpeedWindow, not from PosSystem,
            // yet it is grouped under Positioning.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMotionThreshold, Device.Controller.SpeedWindow.ToString("0.#"), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_PROFI, SmpLegacyGroup.Positioning));
            // Shows PosSystem.AdcOffset only to USER_SPECIAL users and only for resolvers.
            if (PosSystem.Type == SmpPosType.POS_RESOLVER)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemADCOffset, PosSystem.AdcOffset.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Positioning));

            //Motor
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialMotor, Device.Controller.MotorSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            // Motor voltage is printed with plain ToString; the current entries below use
            // CurrentUnit, so they switch between ampere and milliampere with IntegerUnits.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Voltage, Motor.Voltage.ToString(), Localizer.GetString(SmpUnitCode.Volt), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeMotor, Localizer.GetString(Motor.Design), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.I2t, Motor.I2t.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
			settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxCur, Motor.MaxCur.ToString("0.###"), CurrentUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.NomCur, Motor.NomCur.ToString("0.###"), CurrentUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxVel, Motor.MaxVel.ToString("0.###"), VelocityUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxAcc, Motor.MaxAcc.ToString("0.###"), AccelerationUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
            // MaxJerk is listed only with a jerk-limited ramp; with other ramp types the stored
            // value is still in the record but hidden.
            if (Device.PosRampType == SmpRampModeType.RAMP_JERK)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxJerk, Motor.MaxJerk.ToString("0.###"), JerkUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));

            // Pole pairs are left out only for MOTOR_DC; every other motor design shows them.
            if (Motor.Design != SmpMotorType.MOTOR_DC)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PolePairs, Motor.PolePairs.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FerruleResistor, Motor.FerruleResistor.ToString("0.###"), Localizer.GetString(SmpUnitCode.Ohm), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Inductance, Motor.Inductance.ToString("0.###"), Localizer.GetString(SmpUnitCode.MilliHenry), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            // The motor constant is stored in Device.Controller, not in Motor, but it is shown in
            // the Motor group.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MotorConst, Device.Controller.MotorConstant.ToString("0.###"), Localizer.GetString(SmpUnitCode.NewtonMetrePerAmpere), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
            // CommutationTable goes through plain ToString, so its text is whatever that field's
            // type produces.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CommutationTable, Motor.CommutationTable.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));

            // Shows the limit as a symmetric range: 2.5 becomes "-2.5 .. 2.5". Interpolation
            // formats with the current culture.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxMeasureCurrent, $"-{Extended.MaxMeasureCurrent:0.###} .. {Extended.MaxMeasureCurrent:0.###}", CurrentUnit, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));
            // Raw phase offsets, printed without a unit, for USER_SPECIAL only.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ADCoffsetPhase_A, Device.OffsetPhaseA.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ADCoffsetPhase_B, Device.OffsetPhaseB.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));

            //Regler
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentKR, Device.Controller.KrCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            // The controller gains are printed with no unit, at most three decimals each.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentTN, Device.Controller.TnCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            // The TD and KC gains here, and the Extended position and feed-forward values below,
            // are fields that AdjustChecksums leaves out of DataCrc16 on older firmware. They are
            // listed whatever the firmware is.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentTD, Device.Controller.TdCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentKC, Device.Controller.KcCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedKR, Device.Controller.KrSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedTN, Device.Controller.TnSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedTD, Device.Controller.TdSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedKC, Device.Controller.KcSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionKR, Device.Controller.KrPos.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionTN, Device.Controller.TnPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            // Position TD, KC and both feed-forward factors come from the Extended block, not from
            // Device.Controller.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionTD, Extended.TdPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionKC, Extended.KcPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FeedForwardSpeed, Extended.KpFeedForward.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FeedForwardCurrent, Extended.KsFeedForward.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));

            // The deviation and overshoot limits use RangeUnit, so they share the unit of the
            // travel limits.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DeltaPosition, Device.Controller.DeltaPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxOvershoot, Extended.OvershootDeltaPos.ToString("0.###"), RangeUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Controller));
            // The controller structure is shown through Localizer, and its text follows
            // Device.ControlerStructure.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Structure, Localizer.GetString(Device.ControlerStructure), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));

            //Planetengetriebe
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialGear, Device.Controller.GearSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Gear));
            // Gear ratios keep up to five decimals, so 3.141593 shows as "3.14159".
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Ratio0, Gear.Ratio.ToString("0.#####"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Gear));
            // A second ratio is shown only for the middle-side and power-ball mounts.
            if (PosSystem.Mount == SmpPosMount.MOUNT_MIDDLE_SIDE || PosSystem.Mount == SmpPosMount.MOUNT_POWER_BALL)
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Ratio1, Gear.Ratio1.ToString("0.#####"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Gear));

            //Bremse
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialBrake, Device.Controller.BrakeSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Brake));
            // The brake type is always listed, even when it is none; usage and timeout follow only
            // for a real brake.
            settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeBrake, Localizer.GetString(Brake.Type), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Brake));
            // For BRAKE_TYPE_NONE the stored usage and timeout stay in the record but are not
            // shown.
            if (Brake.Type != SmpBrakeType.BRAKE_TYPE_NONE)
            {
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.UsageBrake, Localizer.GetString(Brake.Usage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Brake));
                // The brake timeout uses TimeUnit, so it follows IntegerUnits like the reference
                // timeout.
                settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TimeoutBrake, Brake.BrakeTimeout.ToString("0.###"), TimeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Brake));
            }

            // Each call returns a new array built from the field values at that moment; later
            // edits to the struct do not show in arrays already returned.
            return settings.ToArray();
        }
    }
}
