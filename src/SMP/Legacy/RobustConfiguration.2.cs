using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;

namespace Selvinex.SMP.Legacy {
	public class RobustConfiguration	{
		
		/// <summary>
		/// The setter is private, so the list reference cannot be replaced from outside. The list
		/// itself is still mutable, and items added or removed by callers change what
		/// CloneParameter can find.
		/// </summary>
		public List<ConfigurationParameter> Parameters {get; private set;}
		
		/// <summary>
		/// Builds the whole catalogue in a fixed order, grouped by
		/// RobustConfigurationParameterGroup. List keeps insertion order, so anything that
		/// enumerates Parameters sees the entries exactly as added here. Each call builds a fresh,
		/// independent list.
		/// </summary>
		public RobustConfiguration() {
			
			Parameters = new List<ConfigurationParameter>();
			
			// The common constructor shape is code, read level, write level, then group. Every
			// entry below follows it, and some types take extra trailing arguments.
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialDevice, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Device));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.IsGripper, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			// For enumeration parameters, the values after the group are the choices offered for
			// that code, in the order listed.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.UnitSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Device, 
				SmpUnitType.UNIT_MM,
				SmpUnitType.UNIT_M,
				SmpUnitType.UNIT_INCH,
				SmpUnitType.UNIT_RAD,
				SmpUnitType.UNIT_GRAD,
				SmpUnitType.UNIT_INTERN,
				SmpUnitType.UNIT_MICRO_M_INTEGER,
				SmpUnitType.UNIT_MICRO_GRAD_INTEGER,
				SmpUnitType.UNIT_MICRO_INCH_INTEGER,
				SmpUnitType.UNIT_MILLI_GRAD_INTEGER
			));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.InvertMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.InvertPosSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.Endless, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			// Only one choice is listed here, so this enumeration has a single selectable value.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.DigitalInUsage, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device,
				SmpDigitalInType.DIGITAL_IN_NORMAL
			));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.DigitalOutUsage, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device,
				SmpDigitalOutType.DIGITAL_OUT_NORMAL
			));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MinPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Device));
			// These temperature limits pass an extra trailing argument of 1, which the other
			// Float32 entries in this group do not. Keep it when editing or copying these lines.
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MinTempMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxTempMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MinTempMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxTempMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MinTempOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxTempOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device, 1));
			// Read and write both require USER_ADVANCED here, unlike the other device entries,
			// which are readable at USER_DEFAULT.
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.ProgramStartFromEEPROM, SmpUserType.USER_ADVANCED, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Device));
			
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.Voltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.TypeMotor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor,
				SmpMotorType.MOTOR_DC,
				SmpMotorType.MOTOR_BLDC,
				SmpMotorType.MOTOR_PMSM
			));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.I2t, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.NomCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxAcc, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxJerk, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.PolePairs, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.FerruleResistor, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.Inductance, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MotorConst, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.CommutationTable, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxMeasureCurrent, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxMeasureDiff, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_A, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_B, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ADCoffsetPhase_C, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Motor));
			
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.TypeReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing,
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
				SmpReferenceType.REF_SWITCH_EXTERN_RIGHT
			));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.UseIndex, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.DistanceFromIndex, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterBoolean(SmpAdiParamCode.MoveZeroAfterReferenced, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.MaxReferenceCurrent, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.VelocityReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.AccReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.OffsetReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.TimeoutReference, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Referencing));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.MaxDistRefSwitch, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Referencing));
			
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.CurrentKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.CurrentTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			// In the controller group, the TD and KC gains and the feed-forward terms need
			// USER_PROFI to read and USER_ROOT to write. The KR and TN gains are readable at
			// USER_DEFAULT.
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.CurrentTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.CurrentKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SpeedKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SpeedTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SpeedTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SpeedKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PositionKR, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PositionTN, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PositionTD, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PositionKC, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.FeedForwardSpeed, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.FeedForwardCurrent, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DeltaPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MaxOvershoot, SmpUserType.USER_ADVANCED, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Controller));
			// Structure needs USER_PROFI for both reading and writing.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.Structure, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Controller,
				SmpControllerType.CONTROLLER_CURRENT_SPEED,
				SmpControllerType.CONTROLLER_CASCADE,
				SmpControllerType.CONTROLLER_SPEED_CUR_LIMIT,
				SmpControllerType.CONTROLLER_SPEED_PWM_LIMIT,
				SmpControllerType.CONTROLLER_POS_CASCADE
			));
			
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialPosSystem, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.PosSystemType, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
				SmpPosType.POS_ENCODER,
				SmpPosType.POS_ENCODER_INDEX,
				SmpPosType.POS_ENCODER_DIFF,
				SmpPosType.POS_ENCODER_DIFF_INDEX,
				SmpPosType.POS_RESOLVER
			));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.PosSystemMount, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
				SmpPosMount.MOUNT_INPUT_SIDE,
				SmpPosMount.MOUNT_OUTPUT_SIDE,
				SmpPosMount.MOUNT_MIDDLE_SIDE
			));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.PosSystemTicks, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.PosSystemResAmpl, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.PosSystemResFreq, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning,
				SmpResolverFreq.RESOLVER_FRQ_1_KHZ,
				SmpResolverFreq.RESOLVER_FRQ_2_KHZ,
				SmpResolverFreq.RESOLVER_FRQ_4_KHZ,
				SmpResolverFreq.RESOLVER_FRQ_8_KHZ
			));
			Parameters.Add(new ParameterInt16(SmpAdiParamCode.PosSystemADCOffset, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.PosSystemMultiBit, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.PosSystemSingleBit, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PosSystemOffset, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.PosSystemMotionThreshold, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.WaitPosReached, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.PosRampType, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning,
				SmpRampModeType.RAMP_TRAPEZ_V2,
				SmpRampModeType.RAMP_JERK,
				SmpRampModeType.RAMP_LINEAR,
				SmpRampModeType.RAMP_NO_RAMP
			));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.TowError, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.WaitMoveBlocked, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Positioning));
			
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MotorMinVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MotorMaxVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.LogicMinVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.LogicMaxVolt, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Voltage));
			
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialGear, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Gear));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.Ratio0, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Gear));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.Ratio1, SmpUserType.USER_DEFAULT, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Gear));
			
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Brake));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.TypeBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake,
				SmpBrakeType.BRAKE_TYPE_NONE,
				SmpBrakeType.BRAKE_TYPE_MAGNETIC_12V,
				SmpBrakeType.BRAKE_TYPE_MAGNETIC_24V,
				SmpBrakeType.BRAKE_TYPE_MAGNETIC_48V
			));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.UsageBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake,
				SmpBrakeUsageType.BRAKE_USE_NO_USE,
				SmpBrakeUsageType.BRAKE_USE_ERROR_ONLY,
				SmpBrakeUsageType.BRAKE_USE_NORMAL
			));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.TimeoutBrake, SmpUserType.USER_DEFAULT, SmpUserType.USER_ADVANCED, RobustConfigurationParameterGroup.Brake));
		
			// The communication entries use USER_NONE as the write level. The same level is used
			// for measured values, version info and status words elsewhere in this list.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.Communication, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication,
				SmpCommModeType.COMM_MODE_AUTO,
				SmpCommModeType.COMM_MODE_RS232,
				SmpCommModeType.COMM_MODE_RS232_NO_IMPULSE_MESSAGE,
				SmpCommModeType.COMM_MODE_CAN,
				SmpCommModeType.COMM_MODE_CANOPEN,
				SmpCommModeType.COMM_MODE_PROFI_BUS,
				SmpCommModeType.COMM_MODE_USB,
				SmpCommModeType.COMM_MODE_ANYBUS,
				SmpCommModeType.COMM_MODE_NONE
			));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.Id, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.CanBaud, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Communication,
				SmpCanBaud.CAN_BAUD_50,
				SmpCanBaud.CAN_BAUD_100,
				SmpCanBaud.CAN_BAUD_125,
				SmpCanBaud.CAN_BAUD_250,
				SmpCanBaud.CAN_BAUD_500,
				SmpCanBaud.CAN_BAUD_1000
			));
			// Rs232Baud differs from the other communication entries: its write level is
			// USER_DEFAULT rather than USER_NONE.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.Rs232Baud, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Communication,
				SmpRs232Baud.RS232_BAUD_1200,
				SmpRs232Baud.RS232_BAUD_2400,
				SmpRs232Baud.RS232_BAUD_4800,
				SmpRs232Baud.RS232_BAUD_9600,
				SmpRs232Baud.RS232_BAUD_19200,
				SmpRs232Baud.RS232_BAUD_38400,
				SmpRs232Baud.RS232_BAUD_57600,
				SmpRs232Baud.RS232_BAUD_115200
			));
			
			// The Common group holds 16-bit values typed as ParameterUInt16Hex. The two CRC
			// entries have write level USER_NONE.
			Parameters.Add(new ParameterUInt16Hex(SmpAdiParamCode.EepromVersion, SmpUserType.USER_DEFAULT, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Common));
			Parameters.Add(new ParameterUInt16Hex(SmpAdiParamCode.EepromCRC, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Common));
			Parameters.Add(new ParameterUInt16Hex(SmpAdiParamCode.DataCRC, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Common));
			
			// Twenty LastError slots, numbered 0 to 19, all share the same type, levels and group.
			// A new slot must follow the same pattern and keep the numbering contiguous.
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError0, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError1, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError2, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError3, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError4, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError5, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError6, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError7, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError8, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError9, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError10, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError11, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError12, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError13, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError14, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError15, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError16, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError17, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError18, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			Parameters.Add(new ParameterUInt8Error(SmpAdiParamCode.LastError19, SmpUserType.USER_PROFI, SmpUserType.USER_ROOT, RobustConfigurationParameterGroup.Info));
			
			// InternalData and FlashData are the only binary entries. Both need USER_SPECIAL to
			// read.
			Parameters.Add(new ParameterBinary(SmpAdiParamCode.InternalData, SmpUserType.USER_SPECIAL, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterBinary(SmpAdiParamCode.FlashData, SmpUserType.USER_SPECIAL, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActTempMain, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActTempMotor, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActTempOptionConnect, SmpUserType.USER_PROFI, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ErrorLine, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ErrorDetail, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterAsciiString(SmpAdiParamCode.ErrorFile, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.SwType, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special,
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
				SmpSwType.WEB_MAIL_DEBUG
			));
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.OrderNumber, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterAsciiString(SmpAdiParamCode.ModuleType, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Date(SmpAdiParamCode.DateSWMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Time(SmpAdiParamCode.TimeSWMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.HwVersionMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.SwVersionMain, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Date(SmpAdiParamCode.DateSWOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Time(SmpAdiParamCode.TimeSWOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.HwVersionOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.SwVersionOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialOptionConnect, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Date(SmpAdiParamCode.DateSWOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Time(SmpAdiParamCode.TimeSWOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.HwVersionOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.SwVersionOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialOption0, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Date(SmpAdiParamCode.DateSWOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Time(SmpAdiParamCode.TimeSWOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.HwVersionOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16Version(SmpAdiParamCode.SwVersionOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32(SmpAdiParamCode.SerialOption1, SmpUserType.USER_DEFAULT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ProtocolVersion, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.MotorVoltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.LogicVoltage, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SoftHighTmp, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.SoftLowTmp, SmpUserType.USER_PROFI, SmpUserType.USER_PROFI, RobustConfigurationParameterGroup.Special));
			// The User enumeration lists the user levels in the order DEFAULT, PROFI, ADVANCED,
			// ROOT. USER_NONE and USER_SPECIAL are used as access levels elsewhere but are not
			// offered as choices here.
			Parameters.Add(new ParameterEnumeration(SmpAdiParamCode.User, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Special,
				SmpUserType.USER_DEFAULT,
				SmpUserType.USER_PROFI,
				SmpUserType.USER_ADVANCED,
				SmpUserType.USER_ROOT
			));
			// The Otp entries need USER_ROOT even to read. MACAddr is the only ParameterUInt64Mac
			// entry.
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.OtpYearWeek, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.OtpBoardVersion, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Date(SmpAdiParamCode.OtpWriteDate, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt32Time(SmpAdiParamCode.OtpWriteTime, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterAsciiString(SmpAdiParamCode.OtpPCName, SmpUserType.USER_ROOT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Special));
			Parameters.Add(new ParameterUInt64Mac(SmpAdiParamCode.MACAddr, SmpUserType.USER_ROOT, SmpUserType.USER_SPECIAL, RobustConfigurationParameterGroup.Special));

			// The cyclic entries from here up to the blank line are written at USER_DEFAULT.
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.ControlDummy, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.ControlWord, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.DigitalOut, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredAcc, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredJerk, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.DesiredPrePosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			
			// The cyclic entries from StatusWord on have write level USER_NONE, except SmpCmdSend
			// at the end, which is written at USER_DEFAULT.
			Parameters.Add(new ParameterUInt16(SmpAdiParamCode.StatusWord, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.ActiveCopy, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.DigitalIn, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActPosition, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActVel, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterFloat32(SmpAdiParamCode.ActCur, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.ErrorCode, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.ErrorDummy, SmpUserType.USER_DEFAULT, SmpUserType.USER_NONE, RobustConfigurationParameterGroup.Cyclic));
			Parameters.Add(new ParameterUInt8(SmpAdiParamCode.SmpCmdSend, SmpUserType.USER_DEFAULT, SmpUserType.USER_DEFAULT, RobustConfigurationParameterGroup.Cyclic));
			
		}
		
		/// <summary>
		/// Looks up a parameter by its code and returns a clone of it. Throws NotSupportedException
		/// when no entry has that code.
		/// </summary>
		public ConfigurationParameter CloneParameter(SmpAdiParamCode code) {
			
			// Find does a linear scan and returns the first entry whose Code matches, so if a code
			// were added twice, the later entry could never be reached through this method.
			ConfigurationParameter par = Parameters.Find(i => i.Code == code);
			if (par == null) {
				// An unknown code is an error, not a null result. Callers must only ask for codes
				// registered in the constructor above.
				throw new NotSupportedException();
			}
			// The caller receives what Clone returns, not the catalogue entry itself. Each caller
			// works on its own object while the catalogue keeps its registered settings.
			return par.Clone();
		}
	
	}

}
