namespace Selvinex.SMP
{
    /// <summary>
    /// Controller gains and the serial numbers of the attached components. The float fields are in
    /// the order they appear, so keep that order if the struct is serialized by position.
    /// </summary>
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
}
