using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Selvinex.Common;

namespace Selvinex.SMP
{
  /// <summary>
  /// Pack = 1 keeps the in-memory layout byte-for-byte identical to the stored image, so field
  /// order and types must not change without changing the stored format.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct PtaConfiguration
  {
    /// <summary>
    /// Size of the packed struct in bytes; Create(Stream) reads exactly this many bytes and the
    /// checksum lengths are derived from it. The field is static but not readonly, so reassigning
    /// it would shift every checksum range.
    /// </summary>
    public static int DATA_LENGTH = Marshal.SizeOf(typeof(PtaConfiguration));

    public PtaConfigurationDeviceSettings Device;
    public PtaConfigurationMotorSettings Motor;
    public PtaConfigurationGearSettings Gear;
    public PtaConfigurationBrakeSettings Brake;
    public PtaConfigurationPosSystemSettings PosSystem;
    public PtaConfigurationExtendedSettings Extended;
    /// <summary>
    /// DataCrc16 and Crc16 must stay the last two fields: the checksum ranges assume they are the
    /// final four bytes.
    /// </summary>
    public UInt16 DataCrc16;
    public UInt16 Crc16;

    /// <summary>
    /// Crc16 covers every byte except its own trailing two, including DataCrc16, so the check fails
    /// after any field change until AdjustChecksums is run again.
    /// </summary>
    public bool ValidCrc { get { return this.Crc16 == Bytes.Crc16(ToBytes(), 0, DATA_LENGTH - 2); } }
    /// <summary>
    /// Unit system values above 5 are the integer micro/milli units, for which current and time are
    /// shown in raw digits and time units instead of amperes and seconds.
    /// </summary>
    public bool IntegerUnits { get { return ((int)Device.UnitSystem > 5); } }

    public string RangeUnit
    {
      get
      {
        switch (Device.UnitSystem)
        {
          case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetre);
          case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.Metre);
          case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.Inch);
          case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.Rad);
          case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.Degree);
          case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.Rotation);
          case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetre);
          case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegree);
          case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInch);
          case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegree);
        }
        // An unlisted unit system gives an empty unit string, not an exception; the same applies
        // to the three properties below.
        return string.Empty;
      }
    }

    public string VelocityUnit
    {
      get
      {
        switch (Device.UnitSystem)
        {
          case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond);
          case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond);
          case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond);
          case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond);
          case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond);
          case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond);
          case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond);
          case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond);
          case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond);
          case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond);
        }
        return string.Empty;
      }
    }

    public string AccelerationUnit
    {
      get
      {
        switch (Device.UnitSystem)
        {
          case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond2);
          case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond2);
          case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond2);
          case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond2);
          case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond2);
          case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond2);
          case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond2);
          case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond2);
          case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond2);
          case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond2);
        }
        return string.Empty;
      }
    }

    public string JerkUnit
    {
      get
      {
        switch (Device.UnitSystem)
        {
          case SmpUnitType.UNIT_MM: return Localizer.GetString(SmpUnitCode.MilliMetrePerSecond3);
          case SmpUnitType.UNIT_M: return Localizer.GetString(SmpUnitCode.MetrePerSecond3);
          case SmpUnitType.UNIT_INCH: return Localizer.GetString(SmpUnitCode.InchPerSecond3);
          case SmpUnitType.UNIT_RAD: return Localizer.GetString(SmpUnitCode.RadPerSecond3);
          case SmpUnitType.UNIT_GRAD: return Localizer.GetString(SmpUnitCode.DegreePerSecond3);
          case SmpUnitType.UNIT_INTERN: return Localizer.GetString(SmpUnitCode.RotationPerSecond3);
          case SmpUnitType.UNIT_MICRO_M_INTEGER: return Localizer.GetString(SmpUnitCode.MicroMetrePerSecond3);
          case SmpUnitType.UNIT_MICRO_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MicroDegreePerSecond3);
          case SmpUnitType.UNIT_MICRO_INCH_INTEGER: return Localizer.GetString(SmpUnitCode.MicroInchPerSecond3);
          case SmpUnitType.UNIT_MILLI_GRAD_INTEGER: return Localizer.GetString(SmpUnitCode.MilliDegreePerSecond3);
        }
        return string.Empty;
      }
    }

    public string CurrentUnit { get { return Localizer.GetString(IntegerUnits ? SmpUnitCode.Digit : SmpUnitCode.Ampere); } }
    public string TimeUnit { get { return Localizer.GetString(IntegerUnits ? SmpUnitCode.TimeUnits : SmpUnitCode.Second); } }

    public static PtaConfiguration Create(byte[] data, int offset)
    { return (PtaConfiguration)Bytes.ToStructure(data, offset, typeof(PtaConfiguration)); }

    public static PtaConfiguration Create(byte[] data)
    { return Create(data, 0); }

    /// <summary>
    /// A stream shorter than DATA_LENGTH yields a short array from ReadBytes, and what happens next
    /// depends on Bytes.ToStructure. The BinaryReader is not disposed, so the caller's stream stays
    /// open.
    /// </summary>
    public static PtaConfiguration Create(Stream stream)
    { return Create(new BinaryReader(stream).ReadBytes(DATA_LENGTH)); }

    public byte[] ToBytes()
    { return Bytes.FromStructure(this); }
    
    /// <summary>
    /// Set specific values to 0 so crc ignores changes in them
    /// </summary>
    /// <param name="firmware">Firmware version</param>
    public void AdjustChecksums(ushort firmware)
    {       
      // cfg is a copy of this struct, so zeroing its fields changes only the bytes used for the
      // data checksum; the stored configuration keeps its real values.
      PtaConfiguration cfg = this;

      // Firmware 100-124 and 900-927 hold no current, speed or position-reset terms here, so these
      // controller fields are zeroed for the data checksum. The two ranges are kept in step
      // throughout this method, e.g. 124 pairs with 927.
      if ((firmware >= 100 && firmware <= 124) || (firmware >= 900 && firmware <= 927))
      {
        cfg.Device.Controller.TdCurrent = 0.0f;
        cfg.Device.Controller.KcCurrent = 0.0f;
        cfg.Device.Controller.TdSpeed = 0.0f;
        cfg.Device.Controller.KcSpeed = 0.0f;
        cfg.Device.Controller.TnPos = 0.0f;
      }
      else if ((firmware >= 130 && firmware <= 131) || (firmware >= 930 && firmware <= 932))
      {
        cfg.Device.Controller.TdCurrent = 0.0f;
        cfg.Device.Controller.KcCurrent = 0.0f;
        cfg.Device.Controller.TdSpeed = 0.0f;
        cfg.Device.Controller.KcSpeed = 0.0f;
      }
      else cfg.PosSystem.Dummy = false;

      // ReferenceWithIndex and CommutationMode are ignored up to firmware 150 and 952; later
      // versions include them in the data checksum.
      if ((firmware >= 100 && firmware <= 150) || (firmware >= 900 && firmware <= 952))
      {
        cfg.PosSystem.ReferenceWithIndex = false;
        cfg.PosSystem.CommutationMode = 0;
      }

      // The fields from here to Device.OffsetPhaseB are masked for every firmware: serial numbers,
      // module id and group, calibration offsets, padding and the embedded motor and brake
      // checksums. They differ per device, so two modules with the same setup still get the same
      // DataCrc16.
      cfg.Motor.Dummy = 0;
      cfg.Motor.Crc = 0;
      cfg.Brake.Dummy = 0;
      cfg.Brake.Crc = 0;
      cfg.PosSystem.Offset = 0.0f;
      cfg.PosSystem.AdcOffset = 0;
      cfg.PosSystem.RefOffset = 0.0f;
      cfg.PosSystem.IndexRefSwitchDist = 0;
      cfg.PosSystem.Dummy2 = 0;
      cfg.Device.Reference.DistFromIndex = 0;
      cfg.Device.Reference.Offset = 0.0f;
      cfg.Device.Controller.PosSystemSerNo = 0;
      cfg.Device.Controller.BrakeSerNo = 0;
      cfg.Device.Controller.DeviceSerNo = 0;
      cfg.Device.Controller.MotorSerNo = 0;
      cfg.Device.Controller.GearSerNo = 0;
      cfg.Device.EepromVersion = 0;
      cfg.Device.Id = 0;
      cfg.Device.Group = 0;
      cfg.Device.OffsetPhaseA = 0;
      cfg.Device.OffsetPhaseB = 0;
      // The extended position and feed-forward terms count only from firmware 132 and 933.
      if ((firmware >= 100 && firmware <= 131) || (firmware >= 900 && firmware <= 932))
      {
        cfg.Extended.TdPos = 0.0f;
        cfg.Extended.KcPos = 0.0f;
        cfg.Extended.KpFeedForward = 0.0f;
      }
      // Overshoot and measurement-current limits count only from firmware 142 and 941.
      if ((firmware >= 100 && firmware <= 141) || (firmware >= 900 && firmware <= 940))
      {
        cfg.Extended.OvershootDeltaPos = 0.0f;
        cfg.Extended.MaxMeasureCurrent = 0.0f;
      }
      // Unlike the other version checks, there is no 900-series range here, so KsFeedForward is
      // masked for 100-150 only and counts for every 9xx firmware.
      if (firmware >= 100 && firmware <= 150)
      {
        cfg.Extended.KsFeedForward = 0.0f;
      }
      // The master/slave block and the High/Low fields are always excluded from the data checksum.
      cfg.Extended.High = 0;
      cfg.Extended.Low = 0;
      cfg.Extended.MasterSlaveMotor.SingleBit = 0;
      cfg.Extended.MasterSlaveMotor.MultiBit = 0;
      cfg.Extended.MasterSlaveMotor.Ratio = 0.0f;
      cfg.Extended.MasterSlaveMotor.Mode = 0;
      cfg.Extended.MasterSlaveMotor.Dummy = 0;

      // The data checksum covers everything except the two trailing UInt16 checksum fields, hence
      // DATA_LENGTH - 4. It is taken over the copy with the version-dependent and per-device
      // fields zeroed, so two modules differing only in those fields get the same DataCrc16.
      byte[] data = cfg.ToBytes();
      DataCrc16 = Bytes.Crc16(data, 0, DATA_LENGTH - 4);
      // Crc16 must be computed after DataCrc16 is assigned, because it covers the real bytes of
      // this struct including DataCrc16 (DATA_LENGTH - 2 excludes only Crc16 itself). Swapping
      // these two lines would leave Crc16 describing the old DataCrc16 and ValidCrc would fail.
      Crc16 = Bytes.Crc16(ToBytes(), 0, DATA_LENGTH - 2);
    }
    
    /// <summary>
    /// Builds the display list in a fixed group order: Device, Referencing, Positioning, Motor,
    /// Controller, Gear, Brake. Entries whose value does not apply to the current motor, position
    /// system or ramp type are left out rather than shown empty.
    /// </summary>
    public PtaConfigurationSingleSetting[] GenerateParameterList()
    {
      List<PtaConfigurationSingleSetting> settings = new List<PtaConfigurationSingleSetting>();

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialDevice, Device.Controller.DeviceSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.UnitSystem, Localizer.GetString(Device.UnitSystem), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Communication, Localizer.GetString(Device.CommMode), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Id, Device.Id.ToString(), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ModuleGroup, Device.Group.ToString(), string.Empty, SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      // A stored baud value of 11520 is shown as 115200, e.g. 11520 displays as "115200"; all
      // other values are shown unchanged.
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialBaud, (Device.Rs232Baud == 11520 ? 115200 : Device.Rs232Baud).ToString(), Localizer.GetString(SmpUnitCode.Baud), SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CanBaud, Device.CanBaud.ToString(), Localizer.GetString(SmpUnitCode.KiloBit), SmpUserType.USER_DEFAULT, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ProgramStartFromEEPROM, Localizer.GetBooleanString(Device.StartFromEeprom), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.InvertMotor, Localizer.GetBooleanString(Device.InvertMotorDir), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.InvertPosSystem, Localizer.GetBooleanString(Device.InvertPosSystem), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosRampType, Localizer.GetString(Device.PosRampType), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Endless, Localizer.GetBooleanString(Device.Endless), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DigitalInUsage, Localizer.GetString(Device.DigitalInUsage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DigitalOutUsage, Localizer.GetString(Device.DigitalOutUsage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));

      // Position limits are listed only for non-endless axes.
      if (!Device.Endless)
      {
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MinPosition, Device.MinPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxPosition, Device.MaxPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      }

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TowError, Device.TowError.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MinTemperature, Device.MinTemp.ToString("0.#"), Localizer.GetString(SmpUnitCode.Celsius), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxTemperature, Device.MaxTemp.ToString("0.#"), Localizer.GetString(SmpUnitCode.Celsius), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Device));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeReference, Localizer.GetString(Device.Reference.Type), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.UseIndex, Localizer.GetBooleanString(PosSystem.ReferenceWithIndex), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      if (PosSystem.Type == SmpPosType.POS_ENCODER_INDEX || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DistanceFromIndex, Device.Reference.DistFromIndex.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Referencing));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MoveZeroAfterReferenced, Localizer.GetBooleanString(Device.MoveZeroAfterReferencing), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxReferenceCurrent, Device.Reference.Current.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      // Reference velocity and acceleration are hidden for the four current-based reference types,
      // unless the module also moves to zero after referencing.
      if (Device.MoveZeroAfterReferencing ||
      ((Device.Reference.Type != SmpReferenceType.REF_CURRENT_LEFT) &&
      (Device.Reference.Type != SmpReferenceType.REF_CURRENT_RIGHT) &&
      (Device.Reference.Type != SmpReferenceType.REF_CURRENT_LEFT_DIST) &&
      (Device.Reference.Type != SmpReferenceType.REF_CURRENT_RIGHT_DIST)))
      {
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.VelocityReference, Device.Reference.Vel.ToString("0.###"), VelocityUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.AccReference, Device.Reference.Acc.ToString("0.###"), AccelerationUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      }
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.OffsetReference, Device.Reference.Offset.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TimeoutReference, Device.Reference.Timeout.ToString("0.###"), TimeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Referencing));
      // The switch distance only applies to encoder and analog position systems.
      if (PosSystem.Type == SmpPosType.POS_ANALOG || PosSystem.Type == SmpPosType.POS_ENCODER_INDEX || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxDistRefSwitch, PosSystem.IndexRefSwitchDist.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Referencing));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialPosSystem, Device.Controller.PosSystemSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Positioning));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemType, Localizer.GetString(PosSystem.Type), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMount, Localizer.GetString(PosSystem.Mount), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      // Param1 and Param2 mean different things per position system type: ticks for encoder and
      // analog systems, frequency and amplitude for a resolver, single-turn and multi-turn bits
      // for SSI. Other types list neither.
      if (PosSystem.Type == SmpPosType.POS_ANALOG || PosSystem.Type == SmpPosType.POS_ENCODER_INDEX || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF || PosSystem.Type == SmpPosType.POS_ENCODER_DIFF_INDEX)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemTicks, PosSystem.Param1.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      else if (PosSystem.Type == SmpPosType.POS_RESOLVER)
      {
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemResFreq, PosSystem.Param1.ToString(), Localizer.GetString(SmpUnitCode.KiloHertz), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemResAmpl, PosSystem.Param2.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      }
      else if (PosSystem.Type == SmpPosType.POS_SSI)
      {
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemSingleBit, PosSystem.Param1.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMultiBit, PosSystem.Param2.ToString(), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      }

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemOffset, PosSystem.Offset.ToString("0.###"), RangeUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Positioning));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemMotionThreshold, Device.Controller.SpeedWindow.ToString("0.#"), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_PROFI, SmpLegacyGroup.Positioning));
      if (PosSystem.Type == SmpPosType.POS_RESOLVER)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PosSystemADCOffset, PosSystem.AdcOffset.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Positioning));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialMotor, Device.Controller.MotorSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Voltage, Motor.Voltage.ToString(), Localizer.GetString(SmpUnitCode.Volt), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeMotor, Localizer.GetString(Motor.Design), string.Empty, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.I2t, Motor.I2t.ToString(), Localizer.GetString(SmpUnitCode.Percent), SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxCur, Motor.MaxCur.ToString("0.###"), CurrentUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.NomCur, Motor.NomCur.ToString("0.###"), CurrentUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxVel, Motor.MaxVel.ToString("0.###"), VelocityUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxAcc, Motor.MaxAcc.ToString("0.###"), AccelerationUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));
      if (Device.PosRampType == SmpRampModeType.RAMP_JERK)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxJerk, Motor.MaxJerk.ToString("0.###"), JerkUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Motor));

      // Pole pairs are listed for every motor design except linear.
      if (Motor.Design != SmpMotorType.MOTOR_LINEAR)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PolePairs, Motor.PolePairs.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FerruleResistor, Motor.FerruleResistor.ToString("0.###"), Localizer.GetString(SmpUnitCode.Ohm), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Inductance, Motor.Inductance.ToString("0.###"), Localizer.GetString(SmpUnitCode.MilliHenry), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MotorConst, Device.Controller.MotorConstant.ToString("0.###"), Localizer.GetString(SmpUnitCode.NewtonMetrePerAmpere), SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CommutationTable, Motor.CommutationTable.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Motor));
      // Shown as a symmetric range; for example a value of 2.5 appears as "-2.5 .. 2.5".
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxMeasureCurrent, string.Format("-{0} .. {0}", Extended.MaxMeasureCurrent.ToString("0.###")), CurrentUnit, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ADCoffsetPhase_A, Device.OffsetPhaseA.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.ADCoffsetPhase_B, Device.OffsetPhaseB.ToString(), string.Empty, SmpUserType.USER_SPECIAL, SmpLegacyGroup.Motor));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentKR, Device.Controller.KrCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentTN, Device.Controller.TnCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentTD, Device.Controller.TdCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.CurrentKC, Device.Controller.KcCurrent.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedKR, Device.Controller.KrSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedTN, Device.Controller.TnSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedTD, Device.Controller.TdSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SpeedKC, Device.Controller.KcSpeed.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionKR, Device.Controller.KrPos.ToString("0.###"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionTN, Device.Controller.TnPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionTD, Extended.TdPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.PositionKC, Extended.KcPos.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FeedForwardSpeed, Extended.KpFeedForward.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.FeedForwardCurrent, Extended.KsFeedForward.ToString("0.###"), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.DeltaPosition, Device.Controller.DeltaPos.ToString("0.###"), RangeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.MaxOvershoot, Extended.OvershootDeltaPos.ToString("0.###"), RangeUnit, SmpUserType.USER_ADVANCED, SmpLegacyGroup.Controller));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Structure, Localizer.GetString(Device.ControlerStructure), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Controller));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialGear, Device.Controller.GearSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Gear));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Ratio0, Gear.Ratio.ToString("0.#####"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Gear));
      // The second gear ratio is listed only for these two mount types.
      if (PosSystem.Mount == SmpPosMount.MOUNT_MIDDLE_SIDE || PosSystem.Mount == SmpPosMount.MOUNT_POWER_BALL)
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.Ratio1, Gear.Ratio1.ToString("0.#####"), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Gear));

      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.SerialBrake, Device.Controller.BrakeSerNo.ToString(), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Brake));
      settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TypeBrake, Localizer.GetString(Brake.Type), string.Empty, SmpUserType.USER_ROOT, SmpLegacyGroup.Brake));
      // A brake type of 0 hides the brake usage and timeout entries.
      if (((ushort)(Brake.Type)) != 0)
      {
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.UsageBrake, Localizer.GetString(Brake.Usage), string.Empty, SmpUserType.USER_PROFI, SmpLegacyGroup.Brake));
        settings.Add(new PtaConfigurationSingleSetting(SmpLegacyParameter.TimeoutBrake, Brake.BrakeTimeout.ToString("0.###"), TimeUnit, SmpUserType.USER_PROFI, SmpLegacyGroup.Brake));
      }

      return settings.ToArray();
    }
  }
}
