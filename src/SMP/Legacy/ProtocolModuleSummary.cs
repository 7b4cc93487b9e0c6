/*
 * Holds the identification a module returns for GET_CONFIG: type name, order number, protocol,
 * hardware and firmware versions, firmware timestamp and identifier. The constructor copies each
 * field from a ModuleInfo. The default value has null strings and zero numbers.
 */
using System;

namespace Selvinex.SMP.Legacy
{
    public struct ProtocolModuleSummary
    {
        public string TypeName;
        public UInt32 OrderNumber;
        public UInt16 ProtocolVersion;
        public UInt16 HardwareVersion;
        public UInt16 FirmwareVersion;
        public string FirmwareTimestamp;
        public string FirmwareIdentifier;

        public ProtocolModuleSummary(ModuleInfo info)
        {
            TypeName = info.TypeName;
            OrderNumber = info.OrderNumber;
            ProtocolVersion = info.ProtocolVersion;
            HardwareVersion = info.HardwareVersion;
            FirmwareVersion = info.FirmwareVersion;
            FirmwareTimestamp = info.FirmwareTimestamp;
            FirmwareIdentifier = info.FirmwareIdentifier;
        }
    }
}
