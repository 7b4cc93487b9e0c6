/*
 * Code lists for SMP modules: ADC offset steps, ADI parameter codes, analog output sources, brake
 * type and use, and CAN baud rates. Most of these enums hold indexes or codes rather than the
 * quantities in their names, so a cast to int yields the code, never the offset or the rate. The
 * parameter codes form numbered blocks with gaps between them, so the blocks and their strides
 * matter when codes are computed.
 */
using System.Collections.Concurrent;

namespace Selvinex.SMP
{
    /// <summary>
    /// The code is not the offset. Codes 1 to 4 step the named offset up by 500 each, and codes 5
    /// to 8 step it down by 500 each, so ADC_OFFSET_M1500 is 7, not a negative number.
    /// </summary>
    public enum SmpAdcOffset
    {
        ADC_OFFSET_0 = 0,
        ADC_OFFSET_500 = 1,
        ADC_OFFSET_1000 = 2,
        ADC_OFFSET_1500 = 3,
        ADC_OFFSET_2000 = 4,
        ADC_OFFSET_M500 = 5,
        ADC_OFFSET_M1000    = 6,
        ADC_OFFSET_M1500    = 7,
        ADC_OFFSET_M2000    = 8
    }

    /// <summary>
    /// Codes start at 32000 and leave gaps, so walking every number from the first to the last code
    /// hits values that are no member. Casting such a number still succeeds, so a lookup must check
    /// Enum.IsDefined or handle unnamed values.
    /// </summary>
    public enum SmpAdiParamCode
    {
        /// <summary>
        /// Codes 32000 to 32016 cover the control word, digital I/O, setpoints and actual values,
        /// and 32018 sends a command; 32017 has no member.
        /// </summary>
        ControlDummy = 32000,
        ControlWord = 32001,
        DigitalOut = 32002,
        DesiredPosition = 32003,
        DesiredVel = 32004,
        DesiredCur = 32005,
        DesiredAcc = 32006,
        DesiredJerk = 32007,
        DesiredPrePosition = 32008,
        StatusWord = 32009,
        ActiveCopy = 32010,
        DigitalIn = 32011,
        ActPosition = 32012,
        ActVel = 32013,
        ActCur = 32014,
        ErrorCode = 32015,
        ErrorDummy = 32016,
        SmpCmdSend = 32018,
        /// <summary>
        /// Motor data opens a new block at 32030, after the unused codes 32019 to 32029. Later
        /// blocks start at steps of five or so: gear at 32055, brake at 32060 and reference at
        /// 32065.
        /// </summary>
        SerialMotor = 32030,
        Voltage = 32031,
        TypeMotor = 32032,
        I2t = 32033,
        MaxCur = 32034,
        NomCur = 32035,
        MaxVel = 32036,
        MaxAcc = 32037,
        MaxJerk = 32038,
        PolePairs = 32039,
        FerruleResistor = 32040,
        Inductance = 32041,
        MotorConst = 32042,
        CommutationTable = 32043,
        MaxMeasureCurrent = 32044,
        MaxMeasureDiff = 32045,
        ADCoffsetPhase_A = 32046,
        ADCoffsetPhase_B = 32047,
        ADCoffsetPhase_C = 32048,
        MotorMinVolt = 32050,
        MotorMaxVolt = 32051,
        LogicMinVolt = 32052,
        LogicMaxVolt = 32053,
        SerialGear = 32055,
        Ratio0 = 32056,
        Ratio1 = 32057,
        SerialBrake = 32060,
        TypeBrake = 32061,
        UsageBrake = 32062,
        TimeoutBrake = 32063,
        TypeReference = 32065,
        UseIndex = 32066,
        DistanceFromIndex = 32067,
        MoveZeroAfterReferenced = 32068,
        MaxReferenceCurrent = 32069,
        VelocityReference = 32070,
        AccReference = 32071,
        OffsetReference = 32072,
        TimeoutReference = 32073,
        MaxDistRefSwitch = 32074,
        /// <summary>
        /// Controller terms come in KR, TN, TD and KC runs: current from 32075, speed from 32079
        /// and position from 32083, with force later from 32248. A term of one loop is therefore
        /// its base plus 0 to 3, e.g. SpeedTD is 32079 plus 2, giving 32081.
        /// </summary>
        CurrentKR = 32075,
        CurrentTN = 32076,
        CurrentTD = 32077,
        CurrentKC = 32078,
        SpeedKR = 32079,
        SpeedTN = 32080,
        SpeedTD = 32081,
        SpeedKC = 32082,
        PositionKR = 32083,
        PositionTN = 32084,
        PositionTD = 32085,
        PositionKC = 32086,
        FeedForwardSpeed = 32087,
        FeedForwardCurrent = 32088,
        DeltaPosition = 32089,
        MaxOvershoot = 32090,
        Structure = 32091,
        SerialPosSystem = 32095,
        PosSystemType = 32096,
        PosSystemMount = 32097,
        PosSystemTicks = 32098,
        PosSystemResAmpl = 32099,
        PosSystemResFreq = 32100,
        PosSystemADCOffset = 32101,
        PosSystemMultiBit = 32102,
        PosSystemSingleBit = 32103,
        PosSystemOffset = 32104,
        PosSystemMotionThreshold = 32105,
        WaitPosReached = 32106,
        PosRampType = 32107,
        TowError = 32108,
        WaitMoveBlocked = 32109,
        GyroData = 32111,
        AccData = 32112,
        MaxAccData = 32113,
        SerialDevice = 32115,
        IsGripper = 32116,
        UnitSystem = 32117,
        InvertMotor = 32118,
        InvertPosSystem = 32119,
        Endless = 32120,
        DigitalInUsage = 32121,
        DigitalOutUsage = 32122,
        MinPosition = 32123,
        MaxPosition = 32124,
        MinTempMain = 32125,
        MaxTempMain = 32126,
        MinTempMotor = 32127,
        MaxTempMotor = 32128,
        MinTempOptionConnect = 32129,
        MaxTempOptionConnect = 32130,
        EnergySave = 32131,
        IndexingTable = 32132,
        Communication = 32135,
        Id = 32136,
        CanBaud = 32137,
        Rs232Baud = 32138,
        EnableWebServer = 32146,
        EnableFTPServer = 32147,
        EnableMailClient = 32148,
        MailTo = 32149,
        ProgramStartFromEEPROM = 32150,
        EepromVersion = 32155,
        EepromCRC = 32156,
        DataCRC = 32157,
        /// <summary>
        /// LastError0 to LastError19 are consecutive, so entry n is 32160 plus n; for example,
        /// LastError7 is 32167.
        /// </summary>
        LastError0 = 32160,
        LastError1 = 32161,
        LastError2 = 32162,
        LastError3 = 32163,
        LastError4 = 32164,
        LastError5 = 32165,
        LastError6 = 32166,
        LastError7 = 32167,
        LastError8 = 32168,
        LastError9 = 32169,
        LastError10 = 32170,
        LastError11 = 32171,
        LastError12 = 32172,
        LastError13 = 32173,
        LastError14 = 32174,
        LastError15 = 32175,
        LastError16 = 32176,
        LastError17 = 32177,
        LastError18 = 32178,
        LastError19 = 32179,
        InternalData = 32180,
        FlashData = 32181,
        ErrorFileCode = 32182,
        ActTempMain = 32185,
        ActTempMotor = 32186,
        ActTempOptionConnect = 32187,
        ErrorLine = 32188,
        ErrorDetail = 32189,
        ErrorFile = 32190,
        SwType = 32191,
        OrderNumber = 32192,
        ModuleType = 32193,
        DateSWMain = 32194,
        TimeSWMain = 32195,
        HwVersionMain = 32196,
        SwVersionMain = 32197,
        DateSWOptionConnect = 32198,
        TimeSWOptionConnect = 32199,
        HwVersionOptionConnect = 32200,
        SwVersionOptionConnect = 32201,
        SerialOptionConnect = 32202,
        /// <summary>
        /// Option software info comes in runs of five: date, time, hardware version, software
        /// version and serial. Option 0 starts at 32203 and option 1 at 32208, and the option
        /// connect run from 32198 follows the same pattern.
        /// </summary>
        DateSWOption0 = 32203,
        TimeSWOption0 = 32204,
        HwVersionOption0 = 32205,
        SwVersionOption0 = 32206,
        SerialOption0 = 32207,
        DateSWOption1 = 32208,
        TimeSWOption1 = 32209,
        HwVersionOption1 = 32210,
        SwVersionOption1 = 32211,
        SerialOption1 = 32212,
        ProtocolVersion = 32213,
        MotorVoltage = 32214,
        LogicVoltage = 32215,
        SoftHighTmp = 32216,
        SoftLowTmp = 32217,
        User = 32218,
        OtpYearWeek = 32220,
        OtpBoardVersion = 32221,
        OtpWriteDate = 32222,
        OtpWriteTime = 32223,
        OtpPCName = 32224,
        MACAddr = 32225,
        HostName = 32226,
        IPAddress = 32227,
        SubNetMask = 32228,
        Gateway = 32229,
        PrimaryDNS = 32230,
        SecondaryDNS = 32231,
        DHCPenable = 32232,
        DomainName = 32233,
        SMTPServer = 32234,
        CustomOption = 32240,
        HWConfigEnable = 32241,
        ProtocolMode = 32243,
        ConfigMode = 32244,
        MaxForce = 32245,
        DesiredForce = 32246,
        ActForce = 32247,
        ForceKR = 32248,
        ForceTN = 32249,
        ForceTD = 32250,
        ForceKC = 32251,
        /// <summary>
        /// Codes from 32769 upward lie above the signed 16-bit maximum of 32767. They fit a ushort,
        /// but a cast to short turns them negative; ActivationCode at 33024 is the highest.
        /// </summary>
        PasswordAdvanced = 32769,
        AnalogUsage = 32770,
        ErrorCodeArm = 32771,
        ErrorDetailArm = 32772,
        ErrorLineArm = 32773,
        ErrorFileCodeArm = 32774,
        ParamMinTempArm = 32775,
        ParamMaxTempArm = 32776,
        ErrorParamCode = 32777,
        HMSProviderIDArm = 32778,
        HMSProviderID = 32784,
        WebServerEnable = 32785,
        FTPServerEnable = 32786,
        MailServerEnable = 32787,
        DebugModeEnable = 32789,
        BuildInfoC2000 = 32800,
        BuildInfoArm = 32801,
        BuildInfoOption = 32802,
        ActivationCode = 33024
    }

    /// <summary>
    /// ANALOG_OUT_MAX is 4, which equals the number of members before it rather than naming a
    /// separate output source.
    /// </summary>
    public enum SmpAnalogOutType
    {
        ANALOG_OUT_NONE = 0,
        ANALOG_OUT_POS = 1,
        ANALOG_OUT_SPEED = 2,
        ANALOG_OUT_CURRENT = 3,
        ANALOG_OUT_MAX = 4
    }

    /// <summary>
    /// Stored as ushort; zero means no brake, and the magnetic variants take 1 to 3 in order of
    /// rising voltage.
    /// </summary>
    public enum SmpBrakeType : ushort
    {
        BRAKE_TYPE_NONE = 0,
        BRAKE_TYPE_MAGNETIC_12V = 1,
        BRAKE_TYPE_MAGNETIC_24V = 2,
        BRAKE_TYPE_MAGNETIC_48V = 3
    }

    /// <summary>
    /// BRAKE_USE_NO_USE is zero, so a default-initialised brake settings record reports that the
    /// brake is not used.
    /// </summary>
    public enum SmpBrakeUsageType : ushort
    {
        BRAKE_USE_NO_USE = 0,
        BRAKE_USE_ERROR_ONLY = 1,
        BRAKE_USE_NORMAL = 2
    }

    /// <summary>
    /// Each value is an index from 0 to 5 and not the rate in its name; CAN_BAUD_250, for instance,
    /// is 3.
    /// </summary>
    public enum SmpCanBaud
    {
        CAN_BAUD_50 = 0,
        CAN_BAUD_100 = 1,
        CAN_BAUD_125 = 2,
        CAN_BAUD_250 = 3,
        CAN_BAUD_500 = 4,
        CAN_BAUD_1000 = 5
    }
}
