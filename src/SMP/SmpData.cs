/*
 * Holds the module configuration as plain structs grouped into device, controller, reference,
 * motor, position system, extended and master-slave settings, plus a flat single-parameter record.
 * Several parameters are bit words. Each such word sits in a private Flags field behind typed
 * properties, and each property reads or rewrites only its own bit range, leaving all other bits
 * unchanged. The device settings nest the controller and reference settings, and the extended
 * settings nest the master-slave settings. Because these are value types, copying an outer struct
 * also copies the nested values.
 */
using System;

namespace Selvinex.SMP
{
	#region Low-Level Structures

	/// <summary>
	/// Comprehensively represents the device core settings config.
	/// </summary>
	public struct PtaConfigurationDeviceSettings
	{
		/// <summary>
		/// Bit layout: 0-4 unit system, 5-9 comm mode, 10 motor direction, 11 position system
		/// direction, 12-14 ramp type, 15 start from EEPROM, 16 endless, 17 move to zero, 18-20
		/// controller, 21-23 digital in, 24-26 digital out, 27-29 analog out, 30-31 internal in.
		/// </summary>
		private uint Flags;				// OPTIONS 0x0003

		/// <summary>
		/// Setters clear the field and then OR in the masked value, so an oversized value loses its
		/// high bits. Setting 3 on Flags 0xFFFFFFFF first gives 0xFFFFFFE0 and then 0xFFFFFFE3.
		/// </summary>
		public SmpUnitType UnitSystem { get { return (SmpUnitType)(Flags & 0x1f); } set { Flags = (Flags & ~(uint)0x1f) | (((uint)value) & 0x1f); } }
		/// <summary>
		/// Fields above bit 0 are shifted into place; CommMode 2 is stored as 0x40.
		/// </summary>
		public SmpCommModeType CommMode { get { return (SmpCommModeType)((Flags >> 5) & 0x1f); } set { Flags = (Flags & ~(0x1fu << 5)) | (((uint)value) & 0x1f) << 5; } }
		/// <summary>
		/// Boolean properties set or clear one bit and leave the rest of the word as it was.
		/// </summary>
		public bool InvertMotorDir { get { return (Flags & 0x400) != 0; } set { Flags = value ? Flags | 0x400 : Flags & ~(uint)0x400; } }
		public bool InvertPosSystem { get { return (Flags & 0x800) != 0; } set { Flags = value ? Flags | 0x800 : Flags & ~(uint)0x800; } }
		public SmpRampModeType PosRampType { get { return (SmpRampModeType)((Flags >> 12) & 0x7); } set { Flags = (Flags & ~(0x7u << 12)) | (((uint)value) & 0x7) << 12; } }
		public bool StartFromEeprom { get { return (Flags & 0x8000) != 0; } set { Flags = value ? Flags | 0x8000 : Flags & ~(uint)0x8000; } }
		public bool Endless { get { return (Flags & 0x10000) != 0; } set { Flags = value ? Flags | 0x10000 : Flags & ~(uint)0x10000; } }
		public bool MoveZeroAfterReferencing { get { return (Flags & 0x20000) != 0; } set { Flags = value ? Flags | 0x20000 : Flags & ~(uint)0x20000; } }
		public SmpControllerType ControlerStructure { get { return (SmpControllerType)((Flags >> 18) & 0x7); } set { Flags = (Flags & ~(0x7u << 18)) | (((uint)value) & 0x7) << 18; } }
		public SmpDigitalInType DigitalInUsage { get { return (SmpDigitalInType)((Flags >> 21) & 7); } set { Flags = (Flags & ~(7u << 21)) | (((uint)value) & 7) << 21; } }
		public SmpDigitalOutType DigitalOutUsage { get { return (SmpDigitalOutType)((Flags >> 24) & 7); } set { Flags = (Flags & ~(7u << 24)) | (((uint)value) & 7) << 24; } }
		public SmpAnalogOutType AnalogOutUsage { get { return (SmpAnalogOutType)((Flags >> 27) & 7); } set { Flags = (Flags & ~(7u << 27)) | (((uint)value) & 7) << 27; } }
		/// <summary>
		/// The top two bits of the word; values above 3 keep only their two low bits.
		/// </summary>
		public SmpInternalInUsage InternalInUsage { get { return (SmpInternalInUsage)((Flags >> 30) & 3); } set { Flags = (Flags & ~(3u << 30)) | (((uint)value) & 3) << 30; } }

		/// <summary>
		/// Nested struct held by value, so reading Controller from a copy and changing it does not
		/// alter the original.
		/// </summary>
		public PtaConfigurationControllerSettings Controller;

		public PtaConfigurationReferenceSettings Reference;

		public ushort EepromVersion;	// VERSION_EE 0x000B
		public byte Id;					// LOC 0x000D
		public byte Group;				// GROUP 0x000E
		public ushort Rs232Baud;		// RS232_BAUD 0x0014
		public ushort CanBaud;			// CAN_BAUD 0x0015
		public float MinPos;			// SMIN 0x001A
		public float MaxPos;			// SMAX 0x001B
		public float TowError;			// TEMAX 0x001C
		public ushort OffsetPhaseA;		// OFFSETA 0x001F
		public ushort OffsetPhaseB;		// OFFSETB 0x0020
		public float MinTemp;			// TUEMIN 0x0028
		public float MaxTemp;			// TUEMAX 0x0029
	}

	/// <summary>
	/// Comprehensively represents the controller core settings config.
	/// </summary>
	public struct PtaConfigurationControllerSettings
	{
		/// <summary>
		/// Desired voltage to phase A winding in mV (12V).
		/// </summary>
		public ushort UphA_ctrld;       // UPH_A_CTRLD 0x0021

		/// <summary>
		/// Desired voltage to phase B winding in mV (12V).
		/// </summary>
		public ushort UphB_ctrld;       // UPH_B_CTRLD 0x0022

		/// <summary>
		/// Maximal product of uph and iph in (A * V).
		/// </summary>
		public int IphMaxUph;			// IPH_UPH_MAX 0x0023

		/// <summary>
		/// Integration time for iph controller in s.
		/// </summary>
		public float TnIph;				// TN_IPH 0x0024

		/// <summary>
		/// Integration time for speed controller in s.
		/// </summary>
		public float TnSpeed;           // TN_SPEED 0x0025

		/// <summary>
		/// Differentiation time for the speed controller in s.
		/// </summary>
		public float TvSpeed;           // TV_SPEED 0x0026

		/// <summary>
		/// Denominator time constant of the speed controller in s.
		/// </summary>
		public float Tp;                // T_P 0x0027

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer0;			// INF_BUFFER0 0x002B

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer1;			// INF_BUFFER1 0x002C

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer2;			// INF_BUFFER2 0x002D

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer3;			// INF_BUFFER3 0x002E

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer4;			// INF_BUFFER4 0x002F

		/// <summary>
		/// Unassigned device specific data.
		/// </summary>
		public int DataBuffer5;			// INF_BUFFER5 0x0030
	}

	/// <summary>
	/// Comprehensively represents the reference core settings config.
	/// </summary>
	public struct PtaConfigurationReferenceSettings
	{
		/// <summary>
		/// Reference velocity in m/s.
		/// </summary>
		public float Vel;				// VEL_REF 0x0016

		/// <summary>
		/// Reference acceleration in m/s/s.
		/// </summary>
		public float Acc;				// ACC_REF 0x0017

		/// <summary>
		/// Reference offset value after the referencing is done in m.
		/// </summary>
		public float Offset;			// REF_OFFSET 0x0029

		/// <summary>
		/// Reference job timeout in s.
		/// </summary>
		public float Timeout;			// REF_TIMEOUT 0x002A

		/// <summary>
		/// REF_BITS word: the low byte holds Type and the high byte holds Current.
		/// </summary>
		private ushort Flags;							// REF_BITS 0x0018
		/// <summary>
		/// The setter keeps the high byte; casting the enum to byte keeps only its low eight bits.
		/// </summary>
		public SmpReferenceType Type { get { return (SmpReferenceType)(byte)(Flags & 0xff); } set { Flags = (ushort)((Flags & 0xff00) | (byte)value); } }
		/// <summary>
		/// The shift runs in int and the result is cast back to ushort. Current 0x12 with Type 0x03
		/// gives Flags 0x1203.
		/// </summary>
		public byte Current { get { return (byte)(Flags >> 8); } set { Flags = (ushort)((Flags & 0xff) | (value << 8)); } }

		/// <summary>
		/// Amount of processed steps by the position measurement device at which the index signal is supposed to become high.
		/// </summary>
		public ushort DistFromIndex;	// REF_INDEX_DIST_TO_SWITCH 0x002B
	}
	
	/// <summary>
	/// Comprehensively represents the motor core settings config.
	/// </summary>
	public struct PtaConfigurationMotorSettings
	{
		/// <summary>
		/// Unused parameter of the motor structure.
		/// </summary>
		public ushort Dummy;			// MOT_NUMBER_OF_ERRORS 0x0002

		/// <summary>
		/// The operating voltage applied to the motor coil in mV.
		/// </summary>
		public ushort Voltage;			// DC_LINK_VOLTAGE 0x0003

		/// <summary>
		/// MOT_BITS word with the same split: Design in the low byte, I2t in the high byte.
		/// </summary>
		private ushort Flags;							// MOT_BITS 0x0008
		public SmpMotorType Design { get { return (SmpMotorType)(byte)(Flags & 0xff); } set { Flags = (ushort)((Flags & 0xff00) | (byte)value); } }
		public byte I2t { get { return (byte)(Flags >> 8); } set { Flags = (ushort)((Flags & 0xff) | (value << 8)); } }

		/// <summary>
		/// This is the count of the pole pairs inside the motor.
		/// </summary>
		public ushort PolePairs;		// POLE_PAIRS 0x0009

		/// <summary>
		/// The resistance of the motor winding in Ohm.
		/// </summary>
		public float FerruleResistor;	// MOT_R 0x000C

		/// <summary>
		/// This is the motor’s inductance in H.
		/// </summary>
		public float Inductance;		// IND 0x000D

		/// <summary>
		/// Maximal motor current in A.
		/// </summary>
		public float MaxCur;			// MAX_CUR 0x000E

		/// <summary>
		/// The nominal motor current in A.
		/// </summary>
		public float NomCur;			// NOM_CUR 0x000F

		/// <summary>
		/// Maximal motor velocity in m/s.
		/// </summary>
		public float MaxVel;			// MAX_VEL 0x0010

		/// <summary>
		/// Maximal motor acceleration in m/s/s.
		/// </summary>
		public float MaxAcc;			// MAX_ACC 0x0011

		/// <summary>
		/// Maximal motor jerk in m/s/s/s.
		/// </summary>
		public float MaxJerk;			// MAX_JERK 0x0012

		/// <summary>
		/// Phase commutation velocity in ms/s.
		/// </summary>
		public ushort CommutationTable;	// COMMUTATION_TABLE 0x0013

		/// <summary>
		/// CRC of all motor settings before sending.
		/// </summary>
		public ushort Crc;				// MOT_CRC 0x0014
	}

	/// <summary>
	/// Position measurement settings; its bit word packs sensor type, mounting and commutation
	/// options.
	/// </summary>
	public struct PtaConfigurationPosSystemSettings
	{
		/// <summary>
		/// Offset of the position system.
		/// </summary>
		public float Offset;            // POS_OFFSET 0x0005

		/// <summary>
		/// Offset of the analog digital converter.
		/// </summary>
		public short AdcOffset;            // ADC_OFFSET 0x0006

		/// <summary>
		/// Amount of processed steps by the position measurement device at which the index signal is supposed to become high.
		/// </summary>
		public ushort IndexRefSwitchDist;	// INDEX_REF_SWITCH_DIST 0x0007

		/// <summary>
		/// Unused parameter of the position structure.
		/// </summary>
		public ushort Dummy2;				// POS_DELAY 0x0008

		/// <summary>
		/// POS_BITS layout: 0-7 Type, 8-10 Mount, 11 ReferenceWithIndex, 12-14 CommutationMode, 15
		/// Dummy.
		/// </summary>
		private ushort Flags;						// POS_BITS 0x000B

		public SmpPosType Type { get { return (SmpPosType)(byte)(Flags & 0xff); } set { Flags = (ushort)((Flags & 0xff00) | (byte)value); } }
		/// <summary>
		/// The masks are computed in int and narrowed back to ushort; only the three Mount bits
		/// change.
		/// </summary>
		public SmpPosMount Mount { get { return (SmpPosMount)((Flags >> 8) & 7); } set { Flags = (ushort)((Flags & ~(7 << 8)) | (((int)value) & 7) << 8); } }
		public bool ReferenceWithIndex { get { return (Flags & 0x0800) != 0; } set { Flags = (ushort)(value ? Flags | 0x0800 : Flags & ~0x0800); } }
		/// <summary>
		/// CommutationMode holds 0 to 7; setting 9 stores 1.
		/// </summary>
		public byte CommutationMode { get { return (byte)((Flags >> 12) & 7); } set { Flags = (ushort)((Flags & ~(7 << 12)) | ((value & 7) << 12)); } }
		public bool Dummy { get { return (Flags & 0x8000) != 0; } set { Flags = (ushort)(value ? Flags | 0x8000 : Flags & ~0x8000); } }

		/// <summary>
		/// First type parameter of the position system.
		/// </summary>
		public ushort Param1;            // POS_PARAM1 0x0009

		/// <summary>
		/// Second type parameter of the position system.
		/// </summary>
		public ushort Param2;          // POS_PARAM2 0x000A

		/// <summary>
		/// Reference switch offset in m.
		/// </summary>
		public float RefOffset;            // REF_SWITCH_OFFSET 0x000C
	}

	/// <summary>
	/// Extended controller settings, with the master-slave block nested by value.
	/// </summary>
	public struct PtaConfigurationExtendedSettings
	{
		/// <summary>
		/// A single 32-bit word that is read and written as two 16-bit halves.
		/// </summary>
		private uint Flags;

		/// <summary>
		/// High lives in bits 0-15 and Low in bits 16-31; each setter keeps the other half intact.
		/// </summary>
		public ushort High { get { return (ushort)Flags; } set { Flags = (Flags & 0xffff_0000) | value; } }
		public ushort Low { get { return (ushort)(Flags >> 16); } set { Flags = (Flags & 0x0000_ffff) | ((uint)value << 16); } }

		/// <summary>
		/// Position loop differentiation.
		/// </summary>
		public float TdPos;              // TD_POS 0x002E

		/// <summary>
		/// Proportion coefficient for position P-controller.
		/// </summary>
		public float KcPos;              // KC_POS 0x002F

		/// <summary>
		/// Proportion coefficient for acceleration feedforward.
		/// </summary>
		public float KpFeedForward;      // KP_FFWD 0x0030

		/// <summary>
		/// Factor for shift of position dependend overshoot.
		/// </summary>
		public float OvershootDeltaPos;          // TD_POS_MAX_ERR 0x0031

		/// <summary>
		/// Maximal measure current.
		/// </summary>
		public float MaxMeasureCurrent;        // MAX_MEASURE_CURRENT 0x0032

		public PtaConfigurationMasterSlaveMotorSettings MasterSlaveMotor;

		/// <summary>
		/// Proportion coefficient for velocity feedforward.
		/// </summary>
		public float KsFeedForward;		// KEV_FFWD 0x0035
	}

	/// <summary>
	/// Comprehensively represents the master-slave core settings config.
	/// </summary>
	public struct PtaConfigurationMasterSlaveMotorSettings
	{
		/// <summary>
		/// Amount of encoder counts to be compared.
		/// </summary>
		public float EncCountsError;      // ENC_COUNTS_ERR 0x0015

		/// <summary>
		/// Target position error value in m.
		/// </summary>
		public float TargetPosError;        // TARGET_POS_ERR 0x0016

		/// <summary>
		/// Offset of zero.
		/// </summary>
		public float MasterOffsetZero;        // MASTER_OFFSET_ZERO 0x0017

		/// <summary>
		/// Offset of zero.
		/// </summary>
		public float SlaveOffsetZero;        // SLAVE_OFFSET_ZERO 0x0018

		/// <summary>
		/// Offset of current addition.
		/// </summary>
		public float SlaveCurrentPlus;        // SLAVE_OFFSET_ZERO 0x0019

		/// <summary>
		/// Bits 0 to 3 hold EncCountsErrorControl, TargetPosErrorControl, ConstantSpeed and
		/// CoordinatedReset, from bit 0 upward; bits 4 to 6 hold PauseType; bits 8 to 10 hold
		/// UseSlaveCurrent, UseSlaveCurrentM and ActiveExternAdditionSlaveCurrent.
		/// </summary>
		private ushort Flags;							// PUSE_BITS 0x001A
		public Selvinex.SMP.SmpMasterSlaveMotionType PauseType { get { return (Selvinex.SMP.SmpMasterSlaveMotionType)((Flags >> 4) & 7); } set { Flags = (ushort)((Flags & ~(7 << 4)) | (((int)value) & 7) << 4); } }
		public bool ActiveExternAdditionSlaveCurrent { get { return (Flags & 0x0400) != 0; } set { Flags = (ushort)(value ? Flags | 0x0400 : Flags & ~0x0400); } }
		public bool UseSlaveCurrentM { get { return (Flags & 0x0200) != 0; } set { Flags = (ushort)(value ? Flags | 0x0200 : Flags & ~0x0200); } }
		public bool UseSlaveCurrent { get { return (Flags & 0x0100) != 0; } set { Flags = (ushort)(value ? Flags | 0x0100 : Flags & ~0x0100); } }
		public bool CoordinatedReset { get { return (Flags & 0x0008) != 0; } set { Flags = (ushort)(value ? Flags | 0x0008 : Flags & ~0x0008); } }
		public bool ConstantSpeed { get { return (Flags & 0x0004) != 0; } set { Flags = (ushort)(value ? Flags | 0x0004 : Flags & ~0x0004); } }
		public bool TargetPosErrorControl { get { return (Flags & 0x0002) != 0; } set { Flags = (ushort)(value ? Flags | 0x0002 : Flags & ~0x0002); } }
		public bool EncCountsErrorControl { get { return (Flags & 0x0001) != 0; } set { Flags = (ushort)(value ? Flags | 0x0001 : Flags & ~0x0001); } }
	}

	/// <summary>
	/// One parameter as display text with its unit, user type and group, independent of the packed
	/// structs.
	/// </summary>
	public struct PtaConfigurationSingleSetting
	{
		public SmpLegacyParameter Parameter;
		public string Value;
		public string Unit;
		public SmpUserType User;
		public SmpLegacyGroup Group;

		/// <summary>
		/// A struct constructor must assign every field before it returns, so each argument is
		/// copied into its field.
		/// </summary>
		public PtaConfigurationSingleSetting(SmpLegacyParameter parameter, string value, string unit, SmpUserType user, SmpLegacyGroup group)
		{
			Parameter = parameter;
			Value = value;
			Unit = unit;
			User = user;
			Group = group;
		}
	}

	#endregion	// Low-Level Structures
}
