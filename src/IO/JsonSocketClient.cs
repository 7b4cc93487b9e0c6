/*
 * Value types and code lists for a module reached through a JSON socket interface. A query
 * addresses an ADI by offset or by instance, and the metadata types tell how its raw bytes decode.
 * Values and limits stay as byte arrays, so decoding them needs the element types together with
 * the byte order flagged by IntelFormat in the ADI info. Result codes, module info and Ethernet
 * link status report what the module returned.
 */
using System;

namespace Selvinex.IO
{
    public enum JsonSocketQueryMethod
    {
        Offset = 0,
        Instance = 1
    }

    /// <summary>
    /// Codes 13 to 15 have no member, so the values are not contiguous. Casting any other number to
    /// this enum still succeeds without error, and UNDEFINED (255) is the named catch-all for
    /// unknown types.
    /// </summary>
    public enum JsonSocketDataType
    {
        BOOL = 0,  // Bool
        SINT8 = 1,  // Signed 8-Bit
        SINT16 = 2,  // Signed 16-Bit
        SINT32 = 3,  // Signed 32-Bit
        UINT8 = 4,  // Unsigned 8=Bit
        UINT16 = 5,  // Unsigned 16-Bit
        UINT32 = 6,  // Unsigned 32-Bit
        CHAR = 7,  // ASCII Character
        ENUM = 8,  // Enumeration
        BITS8 = 9,  // Bit
        BITS16 = 10, // Bit
        BITS32 = 11, // Bit
        OCTET = 12, // Octetstring
        SINT64 = 16, // Signed 64-Bit
        UINT64 = 17, // Unsigned 64-Bit
        FLOAT = 18, // Floating-point
        UNDEFINED = 255 // Unknown
    }

    /// <summary>
    /// ValueData is a reference, so copying this struct shares the same array, and it stays null
    /// until assigned. ResultCode defaults to Ok, so a default instance looks successful even
    /// though it holds no data.
    /// </summary>
    public struct JsonSocketAdiData
    {
        public JsonSocketResultCode ResultCode;
        public byte[] ValueData;
    }

    public struct JsonSocketAdiInfo
    {
        public int ApiVersion;
        public bool IntelFormat;
        public int AdiCount;
    }

    /// <summary>
    /// The Element arrays are independent fields, so nothing here keeps their lengths equal to
    /// NumberOfElements; code that indexes them side by side must check every length first.
    /// </summary>
    public struct JsonSocketAdiMetadata
    {
        public int InstanceNumber;
        public string InstanceName;
        public int NumberOfElements;
        public JsonSocketDataType[] ElementTypes;
        public int[] ElementDescriptors;
        public string[] ElementNames;
        public int[] ElementQuantities;
        /// <summary>
        /// Limits and the default stay as raw bytes, decoded with the element types above and the
        /// byte order from the ADI info.
        /// </summary>
        public byte[] MinimumValue;
        public byte[] MaximumValue;
        public byte[] DefaultValue;
    }

    public struct JsonSocketModuleInfo
    {
        /// <summary>
        /// Parameter description e.g. "DPN-SCP-C2000"
        /// </summary>
        public string ModuleName;

        public string SerialNumber;

        /// <summary>
        /// System.Version is a reference type, so this field is null in a default-initialised
        /// struct until it is set.
        /// </summary>
        public Version FirmwareVersion;

        /// <summary>
        /// Runtime since the last reset [ms] 
        /// </summary>
        public long UptimeMilliseconds;

        /// <summary>
        /// Network type, relevant for this module fieldbus type
        /// </summary>
        public JsonSocketNetworkType NetworkType;

        /// <summary>
        /// System load in percent [%]
        /// </summary>
        public int CpuLoad;
    }

    /// <summary>
    /// Values are sparse codes taken from the module, not a dense range. Unknown (0) is also what a
    /// default-initialised JsonSocketModuleInfo reports.
    /// </summary>
    public enum JsonSocketNetworkType
    {
        Unknown = 0,

        ProfibusDpV1 = 5,
        DeviceNet = 37,
        EtherCat = 135,
        ProfinetIrt = 137,
        CcLink = 144,
        ModbusTcp = 147,
        // The name the IXTEREN web socket gives the Modbus TCP network.
        TCP = ModbusTcp,
        EtherNetIp = 155,
        ProfinetIrtFiberOptic = 157,
        CcLinkIeField = 158,
        EthernetPowerlink = 159,
        CommonEthernet = 163
    }

    /// <summary>
    /// Both channels report link, speed and duplex as separate booleans. A default instance
    /// therefore reads as no link, no high speed and not full duplex on each channel, with
    /// MacAddress null.
    /// </summary>
    public struct JsonSocketNetworkEthstatus
    {
        public System.Net.NetworkInformation.PhysicalAddress MacAddress;

        /// <summary>
        /// Communication channel 1 has a physical link
        /// </summary>
        public bool Comm1Link;

        /// <summary>
        /// Communication channel 1 has a high speed connection
        /// </summary>
        public bool Comm1HighSpeed;

        /// <summary>
        /// Communication channel 1 has a full duplex connection
        /// </summary>
        public bool Comm1FullDuplex;

        /// <summary>
        /// Communication channel 2 has a physical link
        /// </summary>
        public bool Comm2Link;

        /// <summary>
        /// Communication channel 2 has a high speed connection
        /// </summary>
        public bool Comm2HighSpeed;

        /// <summary>
        /// Communication channel 2 has a full duplex connection
        /// </summary>
        public bool Comm2FullDuplex;
    }

    /// <summary>
    /// Code 0x01 has no member, and 0xff marks an object-specific error that carries no
    /// description. Ok is zero, so any struct holding a result code defaults to success.
    /// </summary>
    public enum JsonSocketResultCode
    {
        Ok = 0x00,                                /**< No Error */
        InvalidMessageFormat = 0x02,              /**< Invalid Message Format */
        UnsupportedObject = 0x03,                 /**< Inalid Class Code */
        UnsupportedInstance = 0x04,               /**< Instance Number Not Found */
        UnsupportedCommand = 0x05,                /**< Service Not Supported for Request Path*/
        InvalidCmdExt0 = 0x06,                    /**< Invalid Request Data(Command-extension 0) */
        InvalidCmdExt1 = 0x07,                    /**< Invalid Request Data(Command-extension 1) */
        AttributeNotSetable = 0x08,               /**< Attribute Not Setable */
        AttributeNotGetable = 0x09,               /**< Attribute Not Getable */
        TooMuchData = 0x0A,                       /**< Too Much Data */
        NotEnoughData = 0x0B,                     /**< Not Enough Data */
        OutOfRange = 0x0C,                        /**< Out of Range */
        InvalidState = 0x0D,                      /**< State already in requested state */
        OutOfResources = 0x0E,                    /**< No resources left to complete action */
        SegmentationFailure = 0x0F,               /**< Segmentation failure */
        SegmentationBufferOverflow = 0x10,        /**< Segmentation buffer overflow */
        ValueTooHigh = 0x11,                      /**< Received response value is above the higher limit */
        ValueTooLow = 0x12,                       /**< Received response value is below the lower limit */
        AttributeControlledFromAnotherChannel =
        0x13,                                     /**< Response value may not be changed by request */
        MessageChannelTooSmall = 0x14,            /**< Message channel buffer is too small */
        GeneralError = 0x15,                      /**< A general error not specified by CIP occurred */
        ProtectedAccess = 0x16,                   /**< Not allowed with actual password */
        NoDataAvailable = 0x17,                   /**< Requested data not yet available */
        ObjectSpecificError = 0xff                /**< An object specific error occurred. object response: no description */
    }
}
