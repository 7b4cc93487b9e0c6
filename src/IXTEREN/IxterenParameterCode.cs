using Selvinex.Common;

namespace Selvinex.IXTEREN
{
    /// <summary>
    /// Each address is 8 apart within a group, and the high byte selects the group. For example
    /// control settings start at 0x0400, so ControllerPositionKc = 0x0400 + 8 * 11 = 0x0458. The
    /// values are device addresses: members may be reordered, but no value may change.
    /// The older generation's names gave the values of the names shared with it; the values of
    /// actual_pos_mse, mot_resistor, mot_tp_volt_off, ctrl_ffwd_vel, ref_type to saved_me_status,
    /// min_pos_base to max_allow_force and serial_no_num to compat_mode are chosen here, on free
    /// addresses of their groups, and the parameter catalogue uses the same.
    /// </summary>
    public enum IxterenParameterCode
    {
        // Control word
        plc_sync_input                         = 0x0040,
        plc_sync_output                        = 0x0048,

        // Output parameters
        command_code                           = 0x0100,
        IxterenActualSystemState                   = 0x0108,
        ctrl_authority                         = 0x0110,
        ErrorCode                              = 0x0118,
        WarningCode                            = 0x0120,
        RequestErrorMessage                    = 0x0128,
        ErrorMessageBuffer                     = 0x0130,

        // synchronous data
        set_pos                                = 0x0200,
        set_vel                                = 0x0208,
        UsedCurrentLimit                       = 0x0210,
        set_acc                                = 0x0218,
        set_force                              = 0x0220,
        grp_dir                                = 0x0228,
        actual_pos                             = 0x0230,
        actual_vel                             = 0x0238,
        ActualCurrent                          = 0x0240,
        actual_pos_mse                         = 0x0248,

        // drive system configuration
        DriveSystemRawOffsetSine               = 0x0300,
        DriveSystemRawOffsetCosine             = 0x0308,
        DriveSystemLineCount                   = 0x0310,
        DriveSystemSpeed                       = 0x0318,
        DriveSystemAngle                       = 0x0320,
        PolePairs                              = 0x0328,
        GearRatio                              = 0x0330,
        brk_release_time                       = 0x0338,
        PositioningElectricalOffset            = 0x0340,
        DriveSystemCurrentSensorsFilterK1      = 0x0348,
        DriveSystemVelocityFilterK1            = 0x0350,
        mot_resistor                           = 0x0358,
        mot_tp_volt_off                        = 0x0360,

        // control settings
        ctrl_cur_kr                            = 0x0400,
        ctrl_cur_tn                            = 0x0408,
        ctrl_cur_td                            = 0x0410,
        ControllerCurrentKc                    = 0x0418,
        ctrl_vel_kr                            = 0x0420,
        ctrl_vel_tn                            = 0x0428,
        ctrl_vel_td                            = 0x0430,
        ControllerSpeedKc                      = 0x0438,
        ctrl_pos_kr                            = 0x0440,
        ctrl_pos_tn                            = 0x0448,
        ctrl_pos_td                            = 0x0450,
        ControllerPositionKc                   = 0x0458,
        InvertDrivingDirection                 = 0x0460,
        max_vector_len                         = 0x0468,
        ctrl_ffwd_vel                          = 0x0470,

        // movement settings
        module_type                            = 0x0500,
        use_softlimits                         = 0x0508,
        VectorLength                           = 0x0510,
        VectorSpeed                            = 0x0518,
        MoveBlockedCurrentThreshold            = 0x0520,
        MoveBlockedVelocityThreshold           = 0x0528,
        PositionTargetWindow                   = 0x0530,
        MovementAdditionalTime                 = 0x0538,
        wp_release_delta                       = 0x0540,
        ReferencingEasingDuration              = 0x0548,
        grp_no_wp_tol                          = 0x0550,
        RefMoveDistanceInMm                    = 0x0558,
        MotorConstantKt                        = 0x0560,
        grp_calib_param                        = 0x0568,
        GripVelocityInMmSec                    = 0x0570,
        ref_type                               = 0x0578,
        ref_vel                                = 0x0580,
        ref_acc                                = 0x0588,
        jog_acc                                = 0x0590,
        grp_prehold_time                       = 0x0598,
        wp_lost_dst                            = 0x05A0,
        grp_pos_margin                         = 0x05A8,
        grp_prepos_delta                       = 0x05B0,
        mb_detect_time                         = 0x05B8,
        max_phys_stroke                        = 0x05C0,
        saved_me_status                        = 0x05C8,

        // motor/module limits
        min_pos                                = 0x0600,
        max_pos                                = 0x0608,
        MaximumMotorCurrent                    = 0x0618,
        NominalMotorCurrent                    = 0x0620,
        min_vel                                = 0x0628,
        max_vel                                = 0x0630,
        min_acc                                = 0x0638,
        max_acc                                = 0x0640,
        max_grp_vel                            = 0x0650,
        min_grp_force                          = 0x0658,
        max_grp_force                          = 0x0660,
        min_pos_base                           = 0x0668,
        max_pos_base                           = 0x0670,
        max_grp_force_sm                       = 0x0678,
        max_allow_force                        = 0x0680,

        // monitoring parameters (error)
        min_err_mot_volt                       = 0x0800,
        max_err_mot_volt                       = 0x0808,
        min_err_lgc_volt                       = 0x0810,
        max_err_lgc_volt                       = 0x0818,
        min_err_lgc_temp                       = 0x0820,
        max_err_lgc_temp                       = 0x0828,
        min_err_mot_temp                       = 0x0830,
        max_err_mot_temp                       = 0x0838,

        // current monitoring values
        meas_lgc_temp                          = 0x0840,
        meas_mot_temp                          = 0x0848,
        min_rec_lgc_temp                       = 0x0850,
        max_rec_lgc_temp                       = 0x0858,
        min_rec_mot_temp                       = 0x0860,
        max_rec_mot_temp                       = 0x0868,
        meas_lgc_volt                          = 0x0870,
        meas_mot_volt                          = 0x0878,

        // monitoring parameters (warning)
        min_wrn_mot_volt                       = 0x0880,
        max_wrn_mot_volt                       = 0x0888,
        min_wrn_lgc_volt                       = 0x0890,
        max_wrn_lgc_volt                       = 0x0898,
        min_wrn_lgc_temp                       = 0x08A0,
        max_wrn_lgc_temp                       = 0x08A8,
        min_wrn_mot_temp                       = 0x08B0,
        max_wrn_mot_temp                       = 0x08B8,

        // device information
        serial_no_txt                          = 0x1000,
        order_no_txt                           = 0x1008,
        production_date                        = 0x1010,
        processor_id                           = 0x1018,
        serial_no_num                          = 0x1020,
        fieldbus_type                          = 0x1028,
        mac_addr                               = 0x1030,
        slave_id                               = 0x1038,
        compat_mode                            = 0x1040,

        // firmware data
        sw_build_date                          = 0x1100,
        sw_build_time                          = 0x1108,
        sw_version_num                         = 0x1110,
        sw_version_txt                         = 0x1118,
        comm_version_txt                       = 0x1120,
        build_info                             = 0x1128,

        // user management
        actual_user                            = 0x1200,
        login                                  = 0x1208,
        ChangeServicePwd                       = 0x1210,
        ChangeRootPwd                          = 0x1218,

        // miscellaneous
        StartFirmwareFlash                     = 0x1300,
        FirmwarePath                           = 0x1308,
        last_shutdown_ok                       = 0x1310,
        zero_pos_ofs                           = 0x1318,
        reset_reasons                          = 0x1320,
        LastPosition                           = 0x1328,
        enable_softreset                       = 0x1330,

        // operation time
        system_uptime                          = 0x1400,
        busy_h                                 = 0x1408,
        ctrl_active_h                          = 0x1410,
        busy_h_s                               = 0x1418,
        ctrl_active_h_s                        = 0x1420,
        statistics                             = 0x1428,
        summed_dst                             = 0x1430,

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
        hw_platform                            = 0x1700,
        TestComponentsTargetValues             = 0x1720,
        internal_params                        = 0x1728,
        OutputControlDword                     = 0x1730,
        InputStatusDword                       = 0x1738,
    }
} 
