/*
 * Index codes for acyclic IO-Link parameter access (ISDU) to a gripper, laid out in index ranges.
 * Identification texts run from 0x1000 to 0x1800, status from 0x2000, live measurements from
 * 0x4600 and workpiece settings from 0x6501. Hardware switches sit at 0xAE00 and 0xAF00, and
 * counters and limits start at 0xC800. Each member's value is the index itself, so a cast to int
 * gives the index number directly.
 */
namespace Selvinex.IOL
{
    /// <summary>
    /// Workpiece codes follow a fixed pattern. The high byte is 0x64 plus the workpiece number, and
    /// the low byte picks the field: 1 desired position, 2 tolerance, 3 desired force and 4 grip
    /// mode. For example, workpiece 3 grip mode is 0x67 and 0x04, which gives 0x6704.
    /// DetailledDeviceStatus1 to 4 are 0x2501 to 0x2504, numbered up from the 0x2500 code for the
    /// whole set. The last member's value 0x45001 is wider than 16 bits, so a cast to ushort keeps
    /// only 0x5001.
    /// </summary>
    public enum IolIsduCode
    {
        //(0x200) (R/W, 1 byte):
        SystemCommand = 0x200,
        //(0xC00) (R/W, 2 bytes):
        DeviceAccessLocks = 0xC00,
        //(0x1000) (R-, 35 bytes):
        VendorName = 0x1000,
        //(0x1100) (R-, 35 bytes):
        VendorText = 0x1100,
        //(0x1200) (R-, 35 bytes):
        ProductName = 0x1200,
        //(0x1300) (R-, 35 bytes):
        ProductId = 0x1300,
        //(0x1400) (R-, 35 bytes):
        ProductText = 0x1400,
        //(0x1500) (R-, 35 bytes):
        SerialNumber = 0x1500,
        //(0x1600) (R-, 35 bytes):
        HardwareVersion = 0x1600,
        //(0x1700) (R-, 35 bytes):
        FirmwareVersion = 0x1700,
        //(0x1800) (R/W, 32 bytes):
        ApplicationSpecificTag = 0x1800,
        //(0x2000) (R-, 2 bytes):
        ErrorCounter = 0x2000,
        //(0x2400) (R-, 1 byte):
        DeviceStatus = 0x2400,
        //(0x2500) (R-, 5 bytes):
        DetailledDeviceStatusAll = 0x2500,
        //(0x2501) (R-, 1 byte):
        DetailledDeviceStatus1 = 0x2501,
        //(0x2502) (R-, 1 byte):
        DetailledDeviceStatus2 = 0x2502,
        //(0x2503) (R-, 1 byte):
        DetailledDeviceStatus3 = 0x2503,
        //(0x2504) (R-, 1 byte):
        DetailledDeviceStatus4 = 0x2504,
        //(0x4600) (R-, 0.25 byte):
        CurrentPosition = 0x4600,
        //(0x4800) (R-, 2 bytes):
        InstantCurrent = 0x4800,
        //(0x5000) (R-, 1 byte):
        CurrentTemperature = 0x5000,
        //(0x5100) (R-, 2 bytes):
        CurrentVoltage = 0x5100,
        //(0x5400) (R-, 1 byte):
        ReferenceMode = 0x5400,
        //(0x6501) (R/W, 0.25 bytes):
        Worpiece1DesiredPosition = 0x6501,
        //(0x6502) (R/W, 0.25 bytes):
        Worpiece1Tolerance = 0x6502,
        //(0x6503) (R/W, 0.25 bytes):
        Worpiece1DesiredForce = 0x6503,
        //(0x6504) (R/W, 0.25 bytes):
        Worpiece1GripMode = 0x6504,
        //(0x6601) (R/W, 0.25 bytes):
        Worpiece2DesiredPosition = 0x6601,
        //(0x6602) (R/W, 0.25 bytes):
        Worpiece2Tolerance = 0x6602,
        //(0x6603) (R/W, 0.25 bytes):
        Worpiece2DesiredForce = 0x6603,
        //(0x6604) (R/W, 0.25 bytes):
        Worpiece2GripMode = 0x6604,
        //(0x6701) (R/W, 0.25 bytes):
        Worpiece3DesiredPosition = 0x6701,
        //(0x6702) (R/W, 0.25 bytes):
        Worpiece3Tolerance = 0x6702,
        //(0x6703) (R/W, 0.25 bytes):
        Worpiece3DesiredForce = 0x6703,
        //(0x6704) (R/W, 0.25 bytes):
        Worpiece3GripMode = 0x6704,
        //(0x6801) (R/W, 0.25 bytes):
        Worpiece4DesiredPosition = 0x6801,
        //(0x6802) (R/W, 0.25 bytes):
        Worpiece4Tolerance = 0x6802,
        //(0x6803) (R/W, 0.25 bytes):
        Worpiece4DesiredForce = 0x6803,
        //(0x6804) (R/W, 0.25 bytes):
        Worpiece4GripMode = 0x6804,
        //(0x6901) (R/W, 0.25 bytes):
        Worpiece5DesiredPosition = 0x6901,
        //(0x6902) (R/W, 0.25 bytes):
        Worpiece5Tolerance = 0x6902,
        //(0x6903) (R/W, 0.25 bytes):
        Worpiece5DesiredForce = 0x6903,
        //(0x6904) (R/W, 0.25 bytes):
        Worpiece5GripMode = 0x6904,
        //(0x6A01) (R/W, 0.25 bytes):
        Worpiece6DesiredPosition = 0x6A01,
        //(0x6A02) (R/W, 0.25 bytes):
        Worpiece6Tolerance = 0x6A02,
        //(0x6A03) (R/W, 0.25 bytes):
        Worpiece6DesiredForce = 0x6A03,
        //(0x6A04) (R/W, 0.25 bytes):
        Worpiece6GripMode = 0x6A04,
        //(0x6B01) (R/W, 0.25 bytes):
        Worpiece7DesiredPosition = 0x6B01,
        //(0x6B02) (R/W, 0.25 bytes):
        Worpiece7Tolerance = 0x6B02,
        //(0x6B03) (R/W, 0.25 bytes):
        Worpiece7DesiredForce = 0x6B03,
        //(0x6B04) (R/W, 0.25 bytes):
        Worpiece7GripMode = 0x6B04,
        //(0x6C01) (R/W, 0.25 bytes):
        Worpiece8DesiredPosition = 0x6C01,
        //(0x6C02) (R/W, 0.25 bytes):
        Worpiece8Tolerance = 0x6C02,
        //(0x6C03) (R/W, 0.25 bytes):
        Worpiece8DesiredForce = 0x6C03,
        //(0x6C04) (R/W, 0.25 bytes):
        Worpiece8GripMode = 0x6C04,
        //(0xAE00) (R/W, 0.25 bytes):
        HardwareSwitch1 = 0xAE00,
        //(0xAF00) (R/W, 0.25 bytes):
        HardwareSwitch2 = 0xAF00,
        //(0xC800) (R-, 2 bytes):
        LastError = 0xC800,
        //(0xC900) (R-, 4 bytes):
        CycleCounter = 0xC900,
        //(0xCA00) (R-, 4 bytes):
        ImpulseCounter = 0xCA00,
        //(0xCB00) (R-, 4 bytes):
        MaintenanceCounter = 0xCB00,
        //(0xCC00) (R/W, 4 bytes):
        MaintananceCounterInterval = 0xCC00,
        //(0xCD00) (R-, 2 bytes):
        MaximalStroke = 0xCD00,
        //(0xFC00) (R/W, 35 bytes):
        SetSerialNumber = 0xFC00,
        //(0x45001) (R-, 1 byte):
        FirmwareTechnosoft = 0x45001
    }
}
