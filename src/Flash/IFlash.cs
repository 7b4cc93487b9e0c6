using System;
using Selvinex.Common;

namespace Selvinex.Flash
{
    #region enumFlash
    /// <summary>
    /// The values are bit flags, so one build can name both hardware targets: EGI | UG4 = 0x3.
    /// Unknown (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum FirmwareBuildInfoHardware : uint
    {
        Unknown = 0x00000000,
        EGI = 0x00000001,
        UG4 = 0x00000002
    }

    /// <summary>
    /// One result can combine several bits. For example FeedbackReceipt | HeaderSuccess |
    /// DataSuccess = 0x0B. NoResult (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum FlashProtocolCommandResult
    {
        NoResult = 0,
        FeedbackReceipt = 1 << 0,
        HeaderSuccess = 1 << 1,
        HeaderFailure = 1 << 2,
        DataSuccess = 1 << 3,
        DataFailure = 1 << 4,
        FlashSuccess = 1 << 5,
        FlashFailure = 1 << 6,
        RequestSuccess = 1 << 7
    }

    public enum FlashProgramTargetProcessor
    {
        Unknown = 0x00,
        /// <summary>
        /// F281X (0x01) and F281x (0x02) differ only in letter case but have different values.
        /// </summary>
        F281X = 0x01,
        F281x = 0x02,
        /// <summary>
        /// F28035 has the same value (0xBF) here and in TiProcessorType. F281x (0x02) matches
        /// TiProcessorType.F281X, not this enum's F281X.
        /// </summary>
        F28035 = 0xBF
    }

    public enum TiProcessorType
    {
        /// <summary>
        /// The older parts use single-byte codes, while the newer ones use 0x0300, 0x0400 and
        /// 0x0500 in the second byte.
        /// </summary>
        F281X = 0x02,
        F28035 = 0xBF,
        F28069 = 0x9F,
        F28377D = 0x0300,
        F28377S = 0x0400,
        F280049C = 0x0500
    }

    public enum InfoViewBoardType : uint 
    {
        /// <summary>
        /// Each board value is a mask of the InfoViewFirmwareType masks it accepts. Pta = Pta 0x7 |
        /// Ers 0x18 | Evg 0x60 | Wintertechnik 0x180 | CanOpen 0x07E00000 = 0x07E001FF. Eamv = Eamv
        /// 0x1FE00 | Mag 0x60000 | Ddfi 0x180000 = 0x001FFE00.
        /// </summary>
        Pta		= 0x07E001FF,
        Eamv	= 0x001FFE00,
        Ddfi	= 0x00180000,
        Unknown	= 0x80000000
    }
    
    /// <summary>
    /// Each firmware type is a mask over InfoViewSoftwareCode bits. Ers 0x18 = Ers 0x08 | ErsDebug
    /// 0x10, and CanOpen 0x07E00000 covers the six *CanOpen and *CanOpenDebug codes.
    /// </summary>
    public enum InfoViewFirmwareType : uint
    {
        Pta				= 0x00000007,
        Ers				= 0x00000018,
        Evg				= 0x00000060,
        Wintertechnik	= 0x00000180,
        Eamv			= 0x0001FE00,
        Mag				= 0x00060000,
        Ddfi			= 0x00180000,
        CanOpen			= 0x07E00000,
        Unknown			= 0x80000000
    }

    /// <summary>
    /// Every code has one bit. Bit 31 (Unknown) is shared with the Unknown value of the board and
    /// firmware type enums.
    /// </summary>
    [Flags]
    public enum InfoViewSoftwareCode : uint
    {
        Pta = 0x00000001,
        PtaDebug = 0x00000002,
        PtaObsolete = 0x00000004,
        Ers = 0x00000008,
        ErsDebug = 0x00000010,
        Evg = 0x00000020,
        EvgDebug = 0x00000040,
        Wintertechnik = 0x00000080,
        WintertechnikDebug = 0x00000100,
        Eamv = 0x00000200,
        EamvDebug = 0x00000400,
        Vcu = 0x00000800,
        VcuDebug = 0x00001000,
        Ppu = 0x00002000,
        PpuDebug = 0x00004000,
        Sru = 0x00008000,
        SruDebug = 0x00010000,
        Mag = 0x00020000,
        MagDebug = 0x00040000,
        Ddfi = 0x00080000,
        DdfiDebug = 0x00100000,
        PtaCanOpen = 0x00200000,
        PtaCanOpenDebug = 0x00400000,
        ErbCanOpen = 0x00800000,
        ErbCanOpenDebug = 0x01000000,
        LwaCanOpen = 0x02000000,
        LwaCanOpenDebug = 0x04000000,
        Unknown = 0x80000000
    }

    internal enum FlashProgramErrorCode
    {
        NoEntryPoint,
        WrongTargetProcessor,
        NoFlashableData,
        UnknownTargetProcessor
    }

    internal enum TiFirmwareErrorCode
    {
        MissingEntryPoint,
        UnsupportedTarget,
        MissingFlashableData,
        UnknownTarget
    }

    internal enum TiProcessorErrorCode
    {
        UnsupportedProcessor,
        MissingBootloader,
        WrongSectorIndex
    }

    internal enum InfoViewErrorCode
    {
        NotSupported,
        IncompatibleSettings
    }

    /// <summary>
    /// These are the command codes carried in a flash command header. None (0) means no command.
    /// </summary>
    public enum CommandHeaderFlashCode
    {
        None = 0x0000,
        Erase = 0x0001,
        Program = 0x0002,
        Abort = 0x0003,
        GetMemory = 0x0004,
        GetCpuType = 0x0005,
        GetVersionSelvinex = 0x0006,
        GetVersionTi = 0x0007,
        GetErrorInfo = 0x0008,
        GetHardwareId = 0x0009,
        GetCpuCount = 0x000A,
        GetBuildAddress = 0x000B
    }
    #endregion
}
