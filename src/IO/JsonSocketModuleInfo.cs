using System;

namespace Selvinex.IO
{
    /// <summary>
    /// FirmwareVersion is null until it is set; uptime is stored in milliseconds as a 64-bit value.
    /// </summary>
    public struct JsonSocketModuleInfo
    {
        public string ModuleName;
        public string SerialNumber;
        public Version FirmwareVersion;
        public Int64 UptimeMilliseconds;
        public int CpuLoad;
    }
}
