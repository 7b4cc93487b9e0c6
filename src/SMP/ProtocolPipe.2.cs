/*
 * Query states for a protocol pipe, plus plain configuration records for a module's brake,
 * controller, gear and master-slave motor. The records carry no layout attribute, so when
 * marshalled they keep declaration order with the runtime's default alignment padding.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Selvinex.SMP
{
    /// <summary>
    /// Internal to the assembly; Ready is zero, so a freshly created or cleared state reads as
    /// Ready.
    /// </summary>
    enum ProtocolPipeQueryState
    {        
        Ready = 0,
        Pending = 1,
        Timeout = 2,
        Skip = 3,
        Success = 4
    }

    /// <summary>
    /// Type and Usage are ushort-based enums, so each takes two bytes like the ushort fields around
    /// them.
    /// </summary>
    public struct PtaConfigurationBrakeSettings
    {
        public ushort Dummy;
        public SmpBrakeType Type;
        public float BrakeTimeout;
        public SmpBrakeUsageType Usage;
        public ushort Crc;
    }

    public struct PtaConfigurationControllerSettings
    {
        public float KrCurrent;
        public float TnCurrent;
        public float KrSpeed;
        public float TnSpeed;
        public float KrPos;
        public float TdCurrent;
        public float KcCurrent;
        public float TdSpeed;
        public float KcSpeed;
        public float MotorConstant;
        public uint PosSystemSerNo;
        public uint GearSerNo;
        public uint BrakeSerNo;
        public uint DeviceSerNo;
        public uint MotorSerNo;
        public float SpeedWindow;
        public float TnPos;
        public float DeltaPos;
    }

    public struct PtaConfigurationGearSettings
    {
        public float Ratio;
        public float Ratio1;
    }

    public struct PtaConfigurationMasterSlaveMotorSettings
    {
        public ushort SingleBit;
        public ushort MultiBit;
        public float Ratio;
        public ushort Mode;
        public ushort Dummy;
    }
}
