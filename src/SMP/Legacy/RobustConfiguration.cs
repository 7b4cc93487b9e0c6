/*
 * Builds one fixed catalogue of device parameter descriptors and hands out copies of single
 * entries on request. The constructor fills Parameters exactly once, in blocks ordered by
 * RobustConfigurationParameterGroup. Each entry is a typed Parameter class such as
 * ParameterFloat32 or ParameterEnumeration, built from its SmpAdiParamCode, two SmpUserType
 * levels, a group, and, for enumerations, the values that follow. CloneParameter is the only
 * lookup: it scans that list for a code and returns the found entry's Clone result, or throws if
 * nothing matches. The list is the only state, and the constructor fills it before any lookup can
 * run.
 */
using System;
using System.Collections.Generic;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Holds no fields other than the Parameters list, and has no static members, so every instance
    /// carries its own catalogue and nothing is shared between instances. The class has no methods
    /// that add or remove entries; its contents change only through the list reachable from
    /// Parameters. Code that needs one descriptor to work with should go through CloneParameter
    /// rather than indexing Parameters directly. That way it gets the result of the entry's Clone
    /// instead of the catalogue object that later lookups on this instance will find again.
    /// </summary>
    public class RobustConfiguration
    {
        /// <summary>
        /// The private setter means only the constructor assigns this reference, so it is never
        /// null after construction and always points to the same list object. The getter still
        /// exposes that list itself, so callers can read it, enumerate it in insertion order, or
        /// change its contents. Any such change is seen by later CloneParameter calls on this
        /// instance, because the lookup scans whatever the list holds at call time. For example,
        /// removing the IsGripper entry would make CloneParameter(SmpAdiParamCode.IsGripper) throw
        /// from then on.
        /// </summary>
        public List<ConfigurationParameter> Parameters { get; private set; }

        /// <summary>
        /// All the work of the class happens here. There are no arguments, so every instance starts
        /// with the same set of codes, types, levels, groups and enumeration values. Because each
        /// entry is created with its own new expression, two RobustConfiguration instances never
        /// hold the same descriptor objects. Whatever is stored in one instance's entries therefore
        /// does not appear in another's. Building a new instance is also the only way to get back a
        /// catalogue with exactly this content after its list has been changed.
        /// </summary>
        public RobustConfiguration()
        {
            // Entries are added in this order, and List keeps insertion order, so enumeration of
            // Parameters sees the blocks Device, Motor, Referencing, Controller, Positioning,
            // Voltage, Gear, Brake, Communication, Common, Info, Special, Cyclic. Enumeration
            // entries take their listed values after the group argument. For example,
            // DigitalInUsage offers only DIGITAL_IN_NORMAL, and User offers four levels without
            // USER_SPECIAL or USER_NONE. Only the six temperature-limit entries pass a trailing 1.
            // In the Cyclic block, StatusWord through ErrorDummy have USER_NONE as the second
            // level, while the control and desired-value entries and SmpCmdSend have USER_DEFAULT
            // for both levels.
            Parameters = new List<ConfigurationParameter>
            {
                new ParameterUInt32(SmpAdiParamCode.SerialDevice, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Device),
                new ParameterBoolean(SmpAdiParamCode.IsGripper, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),
                new ParameterEnumeration(SmpAdiParamCode.UnitSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Device,
                    SmpUnitType.UNIT_MM,
                    SmpUnitType.UNIT_M,
                    SmpUnitType.UNIT_INCH,
                    SmpUnitType.UNIT_RAD,
                    SmpUnitType.UNIT_GRAD,
                    SmpUnitType.UNIT_INTERN,
                    SmpUnitType.UNIT_MICRO_M_INTEGER,
                    SmpUnitType.UNIT_MICRO_GRAD_INTEGER,
                    SmpUnitType.UNIT_MICRO_INCH_INTEGER,
                    SmpUnitType.UNIT_MILLI_GRAD_INTEGER),

                new ParameterBoolean(SmpAdiParamCode.InvertMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),
                new ParameterBoolean(SmpAdiParamCode.InvertPosSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),
                new ParameterBoolean(SmpAdiParamCode.Endless, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),
                new ParameterEnumeration(SmpAdiParamCode.DigitalInUsage, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device,
                    SmpDigitalInType.DIGITAL_IN_NORMAL),
                new ParameterEnumeration(SmpAdiParamCode.DigitalOutUsage, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device,
                    SmpDigitalOutType.DIGITAL_OUT_NORMAL),

                new ParameterFloat32(SmpAdiParamCode.MinPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),
                new ParameterFloat32(SmpAdiParamCode.MaxPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device),

                new ParameterFloat32(SmpAdiParamCode.MinTempMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),
                new ParameterFloat32(SmpAdiParamCode.MaxTempMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),

                new ParameterFloat32(SmpAdiParamCode.MinTempMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),
                new ParameterFloat32(SmpAdiParamCode.MaxTempMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),

                new ParameterFloat32(SmpAdiParamCode.MinTempOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),
                new ParameterFloat32(SmpAdiParamCode.MaxTempOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1),

                new ParameterBoolean(SmpAdiParamCode.ProgramStartFromEEPROM, SmpUserType.USER_ADVANCED, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device),

                new ParameterUInt32(SmpAdiParamCode.SerialMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt8(SmpAdiParamCode.Voltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterEnumeration(SmpAdiParamCode.TypeMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor,
                    SmpMotorType.MOTOR_DC,
                    SmpMotorType.MOTOR_BLDC,
                    SmpMotorType.MOTOR_PMSM),
                new ParameterUInt8(SmpAdiParamCode.I2t, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MaxCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.NomCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MaxVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MaxAcc, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MaxJerk, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt8(SmpAdiParamCode.PolePairs, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.FerruleResistor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.Inductance, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MotorConst, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt8(SmpAdiParamCode.CommutationTable, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),


                new ParameterFloat32(SmpAdiParamCode.MaxMeasureCurrent, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor),
                new ParameterFloat32(SmpAdiParamCode.MaxMeasureDiff, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_A, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_B, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor),
                new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_C, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor),

                new ParameterEnumeration(SmpAdiParamCode.TypeReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing,
                    SmpReferenceType.REF_NONE,
                    SmpReferenceType.REF_VEL_LEFT,
                    SmpReferenceType.REF_VEL_RIGHT,
                    SmpReferenceType.REF_VEL_LEFT_DIST,
                    SmpReferenceType.REF_VEL_RIGHT_DIST,
                    SmpReferenceType.REF_CURRENT_LEFT,
                    SmpReferenceType.REF_CURRENT_RIGHT,
                    SmpReferenceType.REF_CURRENT_LEFT_DIST,
                    SmpReferenceType.REF_CURRENT_RIGHT_DIST,
                    SmpReferenceType.REF_SWITCH_INTERN_LEFT,
                    SmpReferenceType.REF_SWITCH_INTERN_RIGHT,
                    SmpReferenceType.REF_SWITCH_EXTERN_LEFT,
                    SmpReferenceType.REF_SWITCH_EXTERN_RIGHT),
                new ParameterBoolean(SmpAdiParamCode.UseIndex, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterUInt16(SmpAdiParamCode.DistanceFromIndex, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterBoolean(SmpAdiParamCode.MoveZeroAfterReferenced, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),

                new ParameterUInt8(SmpAdiParamCode.MaxReferenceCurrent, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterFloat32(SmpAdiParamCode.VelocityReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterFloat32(SmpAdiParamCode.AccReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterFloat32(SmpAdiParamCode.OffsetReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterFloat32(SmpAdiParamCode.TimeoutReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing),
                new ParameterUInt16(SmpAdiParamCode.MaxDistRefSwitch, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Referencing),

                new ParameterFloat32(SmpAdiParamCode.CurrentKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.CurrentTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.CurrentTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.CurrentKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),

                new ParameterFloat32(SmpAdiParamCode.SpeedKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.SpeedTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.SpeedTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.SpeedKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),

                new ParameterFloat32(SmpAdiParamCode.PositionKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.PositionTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.PositionTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.PositionKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.FeedForwardSpeed, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.FeedForwardCurrent, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller),

                new ParameterFloat32(SmpAdiParamCode.DeltaPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller),
                new ParameterFloat32(SmpAdiParamCode.MaxOvershoot, SmpUserType.USER_ADVANCED, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Controller),
                new ParameterEnumeration(SmpAdiParamCode.Structure, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller,
                    SmpControllerType.CONTROLLER_CURRENT_SPEED,
                    SmpControllerType.CONTROLLER_CASCADE,
                    SmpControllerType.CONTROLLER_SPEED_CUR_LIMIT,
                    SmpControllerType.CONTROLLER_SPEED_PWM_LIMIT,
                    SmpControllerType.CONTROLLER_POS_CASCADE),

                new ParameterUInt32(SmpAdiParamCode.SerialPosSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Positioning),
                new ParameterEnumeration(SmpAdiParamCode.PosSystemType, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
                    SmpPosType.POS_ENCODER,
                    SmpPosType.POS_ENCODER_INDEX,
                    SmpPosType.POS_ENCODER_DIFF,
                    SmpPosType.POS_ENCODER_DIFF_INDEX,
                    SmpPosType.POS_RESOLVER),
                new ParameterEnumeration(SmpAdiParamCode.PosSystemMount, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
                    SmpPosMount.MOUNT_INPUT_SIDE,
                    SmpPosMount.MOUNT_OUTPUT_SIDE,
                    SmpPosMount.MOUNT_MIDDLE_SIDE),
                new ParameterUInt16(SmpAdiParamCode.PosSystemTicks, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),
                new ParameterUInt8(SmpAdiParamCode.PosSystemResAmpl, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),
                new ParameterEnumeration(SmpAdiParamCode.PosSystemResFreq, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
                    SmpResolverFreq.RESOLVER_FRQ_1_KHZ,
                    SmpResolverFreq.RESOLVER_FRQ_2_KHZ,
                    SmpResolverFreq.RESOLVER_FRQ_4_KHZ,
                    SmpResolverFreq.RESOLVER_FRQ_8_KHZ),
                new ParameterInt16(SmpAdiParamCode.PosSystemADCOffset, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),
                new ParameterUInt8(SmpAdiParamCode.PosSystemMultiBit, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),
                new ParameterUInt8(SmpAdiParamCode.PosSystemSingleBit, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),
                new ParameterFloat32(SmpAdiParamCode.PosSystemOffset, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning),

                new ParameterFloat32(SmpAdiParamCode.PosSystemMotionThreshold, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning),
                new ParameterFloat32(SmpAdiParamCode.WaitPosReached, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning),
                new ParameterEnumeration(SmpAdiParamCode.PosRampType, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning,
                    SmpRampModeType.RAMP_TRAPEZ_V2,
                    SmpRampModeType.RAMP_JERK,
                    SmpRampModeType.RAMP_LINEAR,
                    SmpRampModeType.RAMP_NO_RAMP),
                new ParameterFloat32(SmpAdiParamCode.TowError, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning),
                new ParameterFloat32(SmpAdiParamCode.WaitMoveBlocked, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning),

                new ParameterFloat32(SmpAdiParamCode.MotorMinVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage),
                new ParameterFloat32(SmpAdiParamCode.MotorMaxVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage),
                new ParameterFloat32(SmpAdiParamCode.LogicMinVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage),
                new ParameterFloat32(SmpAdiParamCode.LogicMaxVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage),

                new ParameterUInt32(SmpAdiParamCode.SerialGear, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Gear),
                new ParameterFloat32(SmpAdiParamCode.Ratio0, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Gear),
                new ParameterFloat32(SmpAdiParamCode.Ratio1, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Gear),

                new ParameterUInt32(SmpAdiParamCode.SerialBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Brake),
                new ParameterEnumeration(SmpAdiParamCode.TypeBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake,
                    SmpBrakeType.BRAKE_TYPE_NONE,
                    SmpBrakeType.BRAKE_TYPE_MAGNETIC_12V,
                    SmpBrakeType.BRAKE_TYPE_MAGNETIC_24V,
                    SmpBrakeType.BRAKE_TYPE_MAGNETIC_48V),
                new ParameterEnumeration(SmpAdiParamCode.UsageBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake,
                    SmpBrakeUsageType.BRAKE_USE_NO_USE,
                    SmpBrakeUsageType.BRAKE_USE_ERROR_ONLY,
                    SmpBrakeUsageType.BRAKE_USE_NORMAL),
                new ParameterFloat32(SmpAdiParamCode.TimeoutBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake),

                new ParameterEnumeration(SmpAdiParamCode.Communication, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication,
                    SmpCommModeType.COMM_MODE_AUTO,
                    SmpCommModeType.COMM_MODE_RS232,
                    SmpCommModeType.COMM_MODE_RS232_NO_IMPULSE_MESSAGE,
                    SmpCommModeType.COMM_MODE_CAN,
                    SmpCommModeType.COMM_MODE_CANOPEN,
                    SmpCommModeType.COMM_MODE_PROFI_BUS,
                    SmpCommModeType.COMM_MODE_USB,
                    SmpCommModeType.COMM_MODE_ANYBUS,
                    SmpCommModeType.COMM_MODE_NONE),
                new ParameterUInt8(SmpAdiParamCode.Id, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication),
                new ParameterEnumeration(SmpAdiParamCode.CanBaud, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication,
                    SmpCanBaud.CAN_BAUD_50,
                    SmpCanBaud.CAN_BAUD_100,
                    SmpCanBaud.CAN_BAUD_125,
                    SmpCanBaud.CAN_BAUD_250,
                    SmpCanBaud.CAN_BAUD_500,
                    SmpCanBaud.CAN_BAUD_1000),
                new ParameterEnumeration(SmpAdiParamCode.Rs232Baud, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Communication,
                    SmpRs232Baud.RS232_BAUD_1200,
                    SmpRs232Baud.RS232_BAUD_2400,
                    SmpRs232Baud.RS232_BAUD_4800,
                    SmpRs232Baud.RS232_BAUD_9600,
                    SmpRs232Baud.RS232_BAUD_19200,
                    SmpRs232Baud.RS232_BAUD_38400,
                    SmpRs232Baud.RS232_BAUD_57600,
                    SmpRs232Baud.RS232_BAUD_115200),

                new ParameterUInt16Hex(SmpAdiParamCode.EepromVersion, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Common),
                new ParameterUInt16Hex(SmpAdiParamCode.EepromCRC, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Common),
                new ParameterUInt16Hex(SmpAdiParamCode.DataCRC, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Common),

                new ParameterUInt8Error(SmpAdiParamCode.LastError0,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError1,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError2,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError3,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError4,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError5,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError6,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError7,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError8,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError9,  SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError10, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError11, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError12, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError13, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError14, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError15, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError16, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError17, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError18, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),
                new ParameterUInt8Error(SmpAdiParamCode.LastError19, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info),

                new ParameterBinary(SmpAdiParamCode.InternalData, SmpUserType.USER_SPECIAL, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterBinary(SmpAdiParamCode.FlashData, SmpUserType.USER_SPECIAL, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.ActTempMain, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.ActTempMotor, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.ActTempOptionConnect, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16(SmpAdiParamCode.ErrorLine, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.ErrorDetail, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterAsciiString(SmpAdiParamCode.ErrorFile, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterEnumeration(SmpAdiParamCode.SwType, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special,
                    SmpSwType.PTA,
                    SmpSwType.PTA_DEBUG,
                    SmpSwType.ERS,
                    SmpSwType.ERS_DEBUG,
                    SmpSwType.EVG,
                    SmpSwType.EVG_DEBUG,
                    SmpSwType.WEB,
                    SmpSwType.WEB_DEBUG,
                    SmpSwType.MAIL,
                    SmpSwType.MAIL_DEBUG,
                    SmpSwType.WEB_MAIL,
                    SmpSwType.WEB_MAIL_DEBUG),

                new ParameterUInt32(SmpAdiParamCode.OrderNumber, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterAsciiString(SmpAdiParamCode.ModuleType, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Date(SmpAdiParamCode.DateSWMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Time(SmpAdiParamCode.TimeSWMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.HwVersionMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.SwVersionMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Date(SmpAdiParamCode.DateSWOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Time(SmpAdiParamCode.TimeSWOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.HwVersionOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.SwVersionOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32(SmpAdiParamCode.SerialOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Date(SmpAdiParamCode.DateSWOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Time(SmpAdiParamCode.TimeSWOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.HwVersionOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.SwVersionOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32(SmpAdiParamCode.SerialOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Date(SmpAdiParamCode.DateSWOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Time(SmpAdiParamCode.TimeSWOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.HwVersionOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16Version(SmpAdiParamCode.SwVersionOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32(SmpAdiParamCode.SerialOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16(SmpAdiParamCode.ProtocolVersion, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.MotorVoltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.LogicVoltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.SoftHighTmp, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Special),
                new ParameterFloat32(SmpAdiParamCode.SoftLowTmp, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Special),
                new ParameterEnumeration(SmpAdiParamCode.User, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Special,
                    SmpUserType.USER_DEFAULT,
                    SmpUserType.USER_PROFI,
                    SmpUserType.USER_ADVANCED,
                    SmpUserType.USER_ROOT),

                new ParameterUInt16(SmpAdiParamCode.OtpYearWeek, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt16(SmpAdiParamCode.OtpBoardVersion, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Date(SmpAdiParamCode.OtpWriteDate, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt32Time(SmpAdiParamCode.OtpWriteTime, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterAsciiString(SmpAdiParamCode.OtpPCName, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special),
                new ParameterUInt64Mac(SmpAdiParamCode.MACAddr, SmpUserType.USER_ROOT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special),

                new ParameterUInt8(SmpAdiParamCode.ControlDummy, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt16(SmpAdiParamCode.ControlWord, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.DigitalOut, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredAcc, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredJerk, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.DesiredPrePosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),

                new ParameterUInt16(SmpAdiParamCode.StatusWord, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.ActiveCopy, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.DigitalIn, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.ActPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.ActVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterFloat32(SmpAdiParamCode.ActCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.ErrorCode, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.ErrorDummy, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic),
                new ParameterUInt8(SmpAdiParamCode.SmpCmdSend, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic),
            };
        }

        /// <summary>
        /// Returns a separate descriptor for one code so the caller can work with it without
        /// handing out the catalogue's own entry. Finding the entry is a linear scan in list order,
        /// so its cost grows with the entry's position. For example, SerialDevice is the first
        /// entry and matches immediately, while SmpCmdSend is the last one added and is found only
        /// after every other entry has been checked. The method never changes Parameters. Calling
        /// it twice with the same code clones the same stored entry twice and returns both results
        /// independently.
        /// </summary>
        public ConfigurationParameter CloneParameter(SmpAdiParamCode code)
        {
            // List.Find returns the first element whose Code equals the requested code, or the
            // default for the element type when none does. ConfigurationParameter has derived
            // classes, so it is a reference type and that default is null. Because Find stops at
            // the first hit, if a code were ever present twice, only the entry added earlier would
            // be cloned and the later one would never be reached by this method. That makes the
            // order of entries in the constructor significant for any duplicated code.
            var item = Parameters.Find(i => i.Code == code);
            // The null check is the only way this method tells a missing code apart from a found
            // entry. Without it, calling Clone on a null item would raise a NullReferenceException
            // instead of the exception thrown below. This happens for any code that has no entry
            // in the list, including entries a caller removed through the Parameters getter after
            // construction.
            if (item == null)
            {
                // Thrown with no message and no mention of the code, so the caller sees only the
                // exception type. Callers that may pass codes without an entry have to catch
                // NotSupportedException themselves, or first check Parameters for a matching Code
                // before calling this method.
                throw new NotSupportedException();
            }

            // The stored entry is never returned by this method; only the value its own Clone
            // produces reaches the caller, and item itself stays in the list for later lookups.
            // The return type is ConfigurationParameter whatever the entry's concrete class is. So
            // a caller that needs, for example, the ParameterEnumeration created for UnitSystem
            // must cast the result to that class.
            return item.Clone();
        }
    }
}
