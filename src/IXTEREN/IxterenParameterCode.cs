using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// Each address is 8 apart within a group, and the high byte selects the group. For example
    /// control settings start at 0x0400, so ControllerPositionKc = 0x0400 + 8 * 11 = 0x0458. The
    /// values are device addresses: members may be reordered, but no value may change.
    /// </summary>
    public enum IxterenParameterCode
    {
        // Control word
        PlcSynchronousDataFrameInput           = 0x0040,
        PlcSynchronousDataFrameOutput          = 0x0048,

        // Output parameters
        CommandCode                            = 0x0100,
        IxterenActualSystemState                   = 0x0108,
        ActualControlAuthority                 = 0x0110,
        ErrorCode                              = 0x0118,
        WarningCode                            = 0x0120,
        RequestErrorMessage                    = 0x0128,
        ErrorMessageBuffer                     = 0x0130,

        // synchronous data
        DesiredPosition                        = 0x0200,
        DesiredVelocity                        = 0x0208,
        UsedCurrentLimit                       = 0x0210,
        DesiredAcceleration                    = 0x0218,
        DesiredForce                           = 0x0220,
        GripDirection                          = 0x0228,
        ActualPosition                         = 0x0230,
        ActualVelocity                         = 0x0238,
        ActualCurrent                          = 0x0240,

        // drive system configuration
        DriveSystemRawOffsetSine               = 0x0300,
        DriveSystemRawOffsetCosine             = 0x0308,
        DriveSystemLineCount                   = 0x0310,
        DriveSystemSpeed                       = 0x0318,
        DriveSystemAngle                       = 0x0320,
        PolePairs                              = 0x0328,
        GearRatio                              = 0x0330,
        BrakeSwitchingTime                     = 0x0338,
        PositioningElectricalOffset            = 0x0340,
        DriveSystemCurrentSensorsFilterK1      = 0x0348,
        DriveSystemVelocityFilterK1            = 0x0350,

        // control settings
        ControllerCurrentKr                    = 0x0400,
        ControllerCurrentTn                    = 0x0408,
        ControllerCurrentTd                    = 0x0410,
        ControllerCurrentKc                    = 0x0418,
        ControllerSpeedKr                      = 0x0420,
        ControllerSpeedTn                      = 0x0428,
        ControllerSpeedTd                      = 0x0430,
        ControllerSpeedKc                      = 0x0438,
        ControllerPositionKr                   = 0x0440,
        ControllerPositionTn                   = 0x0448,
        ControllerPositionTd                   = 0x0450,
        ControllerPositionKc                   = 0x0458,
        InvertDrivingDirection                 = 0x0460,
        MaximumOutputVoltageVector             = 0x0468,

        // movement settings
        GripperType                            = 0x0500,
        EnableSoftwareLimits                   = 0x0508,
        VectorLength                           = 0x0510,
        VectorSpeed                            = 0x0518,
        MoveBlockedCurrentThreshold            = 0x0520,
        MoveBlockedVelocityThreshold           = 0x0528,
        PositionTargetWindow                   = 0x0530,
        MovementAdditionalTime                 = 0x0538,
        ReleaseDeltaPosition                   = 0x0540,
        ReferencingEasingDuration              = 0x0548,
        GrippingTolerance                      = 0x0550,
        RefMoveDistanceInMm                    = 0x0558,
        MotorConstantKt                        = 0x0560,
        CalibrationFactorForGripForce          = 0x0568,
        GripVelocityInMmSec                    = 0x0570,

        // motor/module limits
        MinimumPosition                        = 0x0600,
        MaximumPosition                        = 0x0608,
        MaximumMotorCurrent                    = 0x0618,
        NominalMotorCurrent                    = 0x0620,
        MinimumVelocity                        = 0x0628,
        MaximumVelocity                        = 0x0630,
        MinimumAcceleration                    = 0x0638,
        MaximumAcceleration                    = 0x0640,
        MaximumVelocityGrip                    = 0x0650,
        MinimalMotorGripForce                  = 0x0658,
        MaximumMotorGripForce                  = 0x0660,

        // monitoring parameters (error)
        MinimumErrorMotorVoltage               = 0x0800,
        MaximumErrorMotorVoltage               = 0x0808,
        MinimumErrorLogicVoltage               = 0x0810,
        MaximumErrorLogicVoltage               = 0x0818,
        MinimumErrorLogicTemperature           = 0x0820,
        MaximumErrorLogicTemperature           = 0x0828,
        MinimumErrorMotorTemperature           = 0x0830,
        MaximumErrorMotorTemperature           = 0x0838,

        // current monitoring values
        MeasuredLogicTemperature               = 0x0840,
        MeasuredMotorTemperature               = 0x0848,
        MeasuredMinimumLogicTemperature        = 0x0850,
        MeasuredMaximumLogicTemperature        = 0x0858,
        MeasuredMinimumMotorTemperature        = 0x0860,
        MeasuredMaximumMotorTemperature        = 0x0868,
        MeasuredLogicVoltage                   = 0x0870,
        MeasuredMotorVoltage                   = 0x0878,

        // monitoring parameters (warning)
        MinimumWarningMotorVoltage             = 0x0880,
        MaximumWarningMotorVoltage             = 0x0888,
        MinimumWarningLogicVoltage             = 0x0890,
        MaximumWarningLogicVoltage             = 0x0898,
        MinimumWarningLogicTemperature         = 0x08A0,
        MaximumWarningLogicTemperature         = 0x08A8,
        MinimumWarningMotorTemperature         = 0x08B0,
        MaximumWarningMotorTemperature         = 0x08B8,

        // device information
        DeviceSerialNumber                     = 0x1000,
        OrderNumber                            = 0x1008,
        DateOfProduction                       = 0x1010,
        UniqueProcessorId                      = 0x1018,

        // firmware data
        SoftwareBuildDate                      = 0x1100,
        SoftwareBuildTime                      = 0x1108,
        SoftwareVersion                        = 0x1110,
        SoftwareVersionAsText                  = 0x1118,
        AnybusBrickFwVersionAsText             = 0x1120,
        BuildInfo                              = 0x1128,

        // user management
        ActualUser                             = 0x1200,
        Login                                  = 0x1208,
        ChangeServicePwd                       = 0x1210,
        ChangeRootPwd                          = 0x1218,

        // miscellaneous
        StartFirmwareFlash                     = 0x1300,
        FirmwarePath                           = 0x1308,
        LastShutdownOk                         = 0x1310,
        ReferencingCompensationOffset          = 0x1318,
        ResetReasons                           = 0x1320,
        LastPosition                           = 0x1328,
        EnableSoftreset                        = 0x1330,

        // operation time
        SystemUptime                           = 0x1400,
        BusyHours                              = 0x1408,
        ControllerActiveHours                  = 0x1410,
        SecondsCounterForBusyHours             = 0x1418,
        SecondsCounterForControllerActiveHours = 0x1420,
        StatisticCounters                      = 0x1428,
        CummulatedDistance                     = 0x1430,

        // current sensors
        MeasuredCurrentSensorURaw              = 0x1500,
        MeasuredCurrentSensorVRaw              = 0x1508,
        MeasuredCurrentSensorWRaw              = 0x1510,
        MeasuredSineRaw                        = 0x1518,
        MeasuredCosineRaw                      = 0x1520,
        CurrentUCompensation                   = 0x1528,
        CurrentVCompensation                   = 0x1530,
        CurrentWCompensation                   = 0x1538,
        MaxRebootPositionDeviationInRad        = 0x1540,
        MaxNbEncoderChecksViolations           = 0x1548,

        // brake test
        BrakeTestLoadTorqueCurrent             = 0x1600,
        BrakeTestDurationTime                  = 0x1608,
        BrakeTestResult                        = 0x1610,

        // other hardware monitoring
        IsAMotorConnected                      = 0x1618,
        IsAMotorConnectedAllowedRangeToDither  = 0x1620,
        IsAMotorConnectedRatioOfPhaseU         = 0x1628,

        // testing
        HardwarePlatform                       = 0x1700,
        TestComponentsTargetValues             = 0x1720,
        InternalParameters                     = 0x1728,
        OutputControlDword                     = 0x1730,
        InputStatusDword                       = 0x1738,
    }
} 
