using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Selvinex.Common;
using Selvinex.Foreign.SimpleJSON;

namespace Selvinex.IO
{
    /// <summary>
    /// Allows to communicate to a SELVINEX specific control using Json.
    /// </summary>
    public class JsonSocket
    {
        internal DebugLogger logger;

        /// <summary>
        /// Attached port.
        /// </summary>
        public GenericEthernet Port { get; private set; }
        /// <summary>
        /// Host IP.
        /// </summary>
        public IPAddress Host { get; private set; }

        public JsonSocket(GenericEthernet port, IPAddress host)
        {
            logger = new DebugLogger(this);

            Port = port;
            Host = host;
        }

        /// <summary>
        /// Called when device was queried for network status.
        /// </summary>
        public event Action<NetworkEthstatusEvent> OnNetworkEthstatus = __ => { };
        /// <summary>
        /// Called when device was queried for module info.
        /// </summary>
        public event Action<ModuleInfoEvent> OnModuleInfo = __ => { };
        /// <summary>
        /// Called when device was queried for ADI info.
        /// </summary>
        public event Action<AdiInfoEvent> OnAdiInfo = __ => { };
        /// <summary>
        /// Called when device was queried for ADI metadata.
        /// </summary>
        public event Action<AdiMetadataEvent> OnAdiMetadata = __ => { };
        /// <summary>
        /// Called when device was queried for ADI data.
        /// </summary>
        public event Action<AdiDataEvent> OnAdiData = __ => { };
        /// <summary>
        /// Called when device was queried for ADI enumeration values.
        /// </summary>
        public event Action<AdiEnumEvent> OnAdiEnum = __ => { };
        /// <summary>
        /// Called when device was strobed with an ADI update query.
        /// </summary>
        public event Action<AdiUpdateEvent> OnAdiUpdate = __ => { };

        /// <summary>
        /// Gets information about network status.
        /// </summary>
        public JsonSocketNetworkEthstatus NetworkEthstatus()
        {   
            JsonSocketNetworkEthstatus result;
            try
            {
                // The fetch, parse and every field read sit inside one try block, so a transport
                // error, malformed JSON or a bad MAC string all surface as a single
                // NetworkEthstatusFailed error that wraps the original exception.
                JSONNode response = JSONNode.Parse(Port.HttpQuery(Host, "network/ethstatus.json"));
                result.MacAddress = PhysicalAddress.Parse(response["mac"]);
                // Each comm entry is read as a three-element array: index 0 is link, 1 is speed
                // and 2 is duplex. Any nonzero value counts as true.
                result.Comm1Link = response["comm1"][0].AsInt != 0;
                result.Comm1HighSpeed = response["comm1"][1].AsInt != 0;
                result.Comm1FullDuplex = response["comm1"][2].AsInt != 0;
                result.Comm2Link = response["comm2"][0].AsInt != 0;
                result.Comm2HighSpeed = response["comm2"][1].AsInt != 0;
                result.Comm2FullDuplex = response["comm2"][2].AsInt != 0;
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.NetworkEthstatusFailed,
                    this, reason);
            }
            // The catch always rethrows, so this line runs only after every field above was
            // assigned. The event is raised outside the try, so an exception thrown by a listener
            // propagates unwrapped rather than as a JsonSocketError.
            OnNetworkEthstatus(new NetworkEthstatusEvent(this, result));
            return result;
        }

        /// <summary>
        /// Gets information about the module.
        /// </summary>
        public JsonSocketModuleInfo ModuleInfo()
        {
            JsonSocketModuleInfo result;
            try
            {
                // Any failure here, including a firmware text that Version cannot parse, is
                // reported as ModuleInfoFailed.
                JSONNode response = JSONNode.Parse(Port.HttpQuery(Host, "module/info.json"));
                result.ModuleName = response["modulename"];
                result.SerialNumber = response["serial"];
                result.FirmwareVersion = new Version(response["fwvertext"]);
                result.UptimeMilliseconds = ((long)response["uptime"][0].AsInt << 32) | (uint)response["uptime"][1].AsInt;
                result.CpuLoad = response["cpuload"].AsInt;
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.ModuleInfoFailed,
                    this, reason);
            }
            // Listeners are notified only after a successful parse and before the caller receives
            // the result.
            OnModuleInfo(new ModuleInfoEvent(this, result));
            return result;
        }

        /// <summary>
        /// Gets informatio about the ADI implementation.
        /// </summary>
        public JsonSocketAdiInfo AdiInfo()
        {
            JsonSocketAdiInfo result;
            try
            {
                JSONNode response = JSONNode.Parse(Port.HttpQuery(Host, "adi/info.json"));
                result.ApiVersion = response["webversion"].AsInt;
                // A dataformat of 0 sets IntelFormat to true. Every other value, including a
                // missing field that reads as 0 through AsInt, needs care: a missing field also
                // yields true.
                result.IntelFormat = response["dataformat"].AsInt == 0;
                result.AdiCount = response["numadis"].AsInt;
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.AdiInfoFailed,
                    this, reason);
            }
            // Raised only on success, outside the try, so listener exceptions are not wrapped.
            OnAdiInfo(new AdiInfoEvent(this, result));
            return result;
        }

        /// <summary>
        /// Gets metadata for the ADI instance(s).
        /// </summary>
        /// <param name="method">Determines whether start is an index or an instance number.</param>
        /// <param name="start">ADI start index or instance number.</param>
        /// <param name="count">Number of sequential instances to query.</param>
        public JsonSocketAdiMetadata[] AdiMetadata(JsonSocketQueryMethod method, int start, int count)
        {
            // The array is sized from the requested count, not from the reply. Slots the device
            // does not fill keep their default values, with zero numbers and null arrays.
            JsonSocketAdiMetadata[] result =
                new JsonSocketAdiMetadata[count];
            try
            {
                // Example: Instance, start 5, count 3 produces
                // "adi/metadata2.json?inst=5&count=3". Any other method sends "offset=5" instead
                // of "inst=5".
                JSONNode response = JSONNode.Parse(Port.HttpQuery(
                    Host, string.Format("adi/metadata2.json?{0}={1}&count={2}",
                    method == JsonSocketQueryMethod.Instance ? "inst" : "offset",
                    start, count)));
                for (int i = 0; i < response.Count; ++i)
                {
                    // Null entries in the reply are skipped, so the matching slot stays at its
                    // default value.
                    if (response[i] != null)
                    {
                        // instance number, name and element count are mandatory
                        // remaining fields are optional
                        result[i].InstanceNumber = response[i]["instance"].AsInt;
                        result[i].InstanceName = response[i]["name"];
                        result[i].NumberOfElements = response[i]["numelements"].AsInt;
                        // The type array length follows the reply's datatype list and is not
                        // checked against numelements.
                        result[i].ElementTypes = new JsonSocketDataType[response[i]["datatype"].Count];
                        for (int j = 0; j < result[i].ElementTypes.Length; ++j)
                        {
                            result[i].ElementTypes[j] = (JsonSocketDataType)response[i]["datatype"][j].AsInt;
                        }
                        // The descriptor list is sized the same way as the type list, from the
                        // reply's own count.
                        result[i].ElementDescriptors = new int[response[i]["descriptor"].Count];
                        for (int j = 0; j < result[i].ElementDescriptors.Length; ++j)
                        {
                            result[i].ElementDescriptors[j] = response[i]["descriptor"][j].AsInt;
                        }
                        // all other values are optional, either due to availability or data type restrictions
                        if (response[i]["elementname"] != null)
                        {
                            // When elementname is absent, ElementNames stays null, so callers must
                            // check for null before indexing.
                            result[i].ElementNames = new string[response[i]["elementname"].Count];
                            for (int j = 0; j < result[i].ElementNames.Length; ++j)
                            {
                                result[i].ElementNames[j] = response[i]["elementname"][j];
                            }
                        }
                        if (response[i]["numsubelements"] != null)
                        {
                            // When numsubelements is absent, ElementQuantities stays null.
                            result[i].ElementQuantities = new int[response[i]["numsubelements"].Count];
                            for (int j = 0; j < result[i].ElementQuantities.Length; ++j)
                            {
                                result[i].ElementQuantities[j] = response[i]["numsubelements"][j].AsInt;
                            }
                        }
                        if (response[i]["min"] != null)
                        {
                            // Min, max and default stay null when absent. When present, they hold
                            // the raw bytes decoded by Bytes.FromString from the reply string.
                            result[i].MinimumValue = Bytes.FromString(response[i]["min"]);
                        }
                        if (response[i]["max"] != null)
                        {
                            result[i].MaximumValue = Bytes.FromString(response[i]["max"]);
                        }
                        if (response[i]["default"] != null)
                        {
                            result[i].DefaultValue = Bytes.FromString(response[i]["default"]);
                        }
                    }
                }
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.AdiMetadataFailed,
                    this, reason);
            }
            // The event carries the same array instance that is returned, so a listener that
            // changes it also changes what the caller sees.
            OnAdiMetadata(new AdiMetadataEvent(this, method, start, count, result));
            return result;
        }

        /// <summary>
        /// Gets ADI value data.
        /// </summary>
        /// <param name="method">Determines whether start is an index or an instance number.</param>
        /// <param name="start">ADI start index or instance number.</param>
        /// <param name="count">Number of sequential instances to query.</param>
        public JsonSocketAdiData[] AdiData(JsonSocketQueryMethod method, int start, int count)
        {
            // As with metadata, the array is sized from count and unfilled slots keep their
            // default values.
            JsonSocketAdiData[] result =
                new JsonSocketAdiData[count];
            try
            {
                // Example: Offset, start 0, count 4 produces "adi/data.json?offset=0&count=4".
                JSONNode response = JSONNode.Parse(Port.HttpQuery(
                    Host, string.Format("adi/data.json?{0}={1}&count={2}",
                    method == JsonSocketQueryMethod.Instance ? "inst" : "offset",
                    start, count)));
                for (int i = 0; i < response.Count; ++i)
                {
                    if (response[i] != null)
                    {
                        // An entry carrying an error sets only ResultCode and leaves ValueData
                        // null. A plain value entry sets only ValueData and leaves ResultCode at
                        // its default.
                        if (response[i]["error"] != null)
                        {
                            result[i].ResultCode =
                                (JsonSocketResultCode)response[i]["error"].AsInt;
                        }
                        else
                        {
                            // The entry itself is the value string, which is turned into raw
                            // bytes.
                            result[i].ValueData = Bytes.FromString(response[i]);
                        }
                    }
                }
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.AdiDataFailed,
                    this, reason);
            }
            // Raised only after the whole reply was processed without an exception.
            OnAdiData(new AdiDataEvent(this, method, start, count, result));
            return result;
        }

        /// <summary>
        /// Gets enumeration class named value pairs.
        /// </summary>
        /// <param name="instance">ADI instance number.</param>
        public NamedValue<int>[] AdiEnum(int instance)
        {
            NamedValue<int>[] result;
            try
            {
                JSONNode response = JSONNode.Parse(Port.HttpQuery(
                    Host, string.Format("adi/enum.json?inst={0}",
                    instance)));
                // Unlike the other array queries, this result is sized from the reply, so an empty
                // reply yields an empty array.
                result = new NamedValue<int>[response.Count];
                for (int i = 0; i < response.Count; ++i)
                {
                    // A null entry leaves a null slot in the result, so consumers must tolerate
                    // null elements.
                    if (response[i] != null)
                    {
                        result[i] = new NamedValue<int>(response[i]["value"].AsInt, response[i]["string"]);
                    }
                }
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.AdiEnumFailed,
                    this, reason);
            }
            // The instance that was queried is passed along so listeners can match the pairs to
            // their ADI.
            OnAdiEnum(new AdiEnumEvent(this, instance, result));
            return result;
        }

        /// <summary>
        /// Updates an ADI instance.
        /// </summary>
        /// <param name="instance">ADI instance number.</param>
        /// <param name="element">ADI instance element index if not -1.</param>
        /// <param name="data">New ADI instance element or instance data value.</param>
        public void AdiUpdate(int instance, int element, byte[] data)
        {
            try
            {
                // The value is sent as uppercase hex without separators. Example: data {0x01,
                // 0xAB} gives "01-AB" from BitConverter, which becomes "01AB". With instance 7 and
                // element 2, the path is "adi/update.json?inst=7&value=01AB&elem=2". Any negative
                // element omits "&elem" and updates the whole instance.
                JSONNode response =
                    JSONNode.Parse(Port.HttpQuery(
                        Host, string.Format("adi/update.json?inst={0}&value={1}{2}",
                        instance, BitConverter.ToString(data).Replace("-", string.Empty),
                        element >= 0 ? string.Format("&elem={0}", element) : string.Empty)));
                // Called inside the try, so a non-OK device result is also reported as
                // AdiUpdateFailed, with the localized ErrorInfo as the inner exception. A null
                // data array fails in BitConverter and is wrapped the same way.
                AssertResultCode((JsonSocketResultCode)response["result"].AsInt);
            }
            catch (Exception reason)
            {
                throw new JsonSocketError(
                    JsonSocketErrorCode.AdiUpdateFailed,
                    this, reason);
            }
            // Raised only after the device confirmed OK. The event holds the caller's data array,
            // not a copy.
            OnAdiUpdate(new AdiUpdateEvent(this, instance, element, data));
        }

        /// <summary>
        /// Updates an ADI instance.
        /// </summary>
        /// <param name="instance">ADI instance number.</param>
        /// <param name="data">New ADI instance value.</param>
        public void AdiUpdate(int instance, byte[] data)
        {
            // -1 selects the whole-instance form, because AdiUpdate omits the element parameter
            // for any negative index.
            AdiUpdate(instance, -1, data);
        }

        /// <summary>
        /// Attaches one handler to all seven events. Subscribing the same listener twice delivers
        /// each event twice.
        /// </summary>
        public virtual void Subscribe(IListener listener)
        {
            OnNetworkEthstatus += listener.OnEvent;
            OnModuleInfo += listener.OnEvent;
            OnAdiInfo += listener.OnEvent;
            OnAdiMetadata += listener.OnEvent;
            OnAdiData += listener.OnEvent;
            OnAdiEnum += listener.OnEvent;
            OnAdiUpdate += listener.OnEvent;
        }

        /// <summary>
        /// Each removal detaches one occurrence of the handler, so one call undoes one Subscribe.
        /// Removing a listener that was never added has no effect.
        /// </summary>
        public virtual void Unsubscribe(IListener listener)
        {
            OnNetworkEthstatus -= listener.OnEvent;
            OnModuleInfo -= listener.OnEvent;
            OnAdiInfo -= listener.OnEvent;
            OnAdiMetadata -= listener.OnEvent;
            OnAdiData -= listener.OnEvent;
            OnAdiEnum -= listener.OnEvent;
            OnAdiUpdate -= listener.OnEvent;
        }

        /// <summary>
        /// Asserts result code, making sure there is "OK" if not, exception is thrown.
        /// </summary>
        public static void AssertResultCode(JsonSocketResultCode code)
        {
            // Any code other than OK throws, with the message looked up through the Localizer for
            // that code.
            if (code != JsonSocketResultCode.OK)
                throw new ErrorInfo(Localizer.GetString(code));
        }

        /// <summary>
        /// Determines whether data type is `endian-dependent`, i.e. byte-order sensitive.
        /// </summary>
        /// <param name="type">Data type to check.</param>
        /// <returns>True if data type is endian-dependent, false otherwise.</returns>
        public static bool IsEndianDependent(JsonSocketDataType type)
        {
            // The non-short-circuit | evaluates every comparison, which gives the same result as
            // || here because each operand is a plain comparison. Types not listed, including
            // single-byte ones, are treated as byte-order independent.
            return type == JsonSocketDataType.SINT16 |
                type == JsonSocketDataType.UINT16 |
                type == JsonSocketDataType.SINT32 |
                type == JsonSocketDataType.UINT32 |
                type == JsonSocketDataType.SINT64 |
                type == JsonSocketDataType.UINT64 |
                type == JsonSocketDataType.FLOAT;
        }

        /// <summary>
        /// Event raised after a network status query.
        /// </summary>
        public class NetworkEthstatusEvent : TimeEvent
        {
            /// <summary>
            /// Query result.
            /// </summary>
            public JsonSocketNetworkEthstatus Result { get; private set; }

            /// <summary>
            /// The event holds the result struct exactly as it was returned.
            /// </summary>
            internal NetworkEthstatusEvent(JsonSocket socket, JsonSocketNetworkEthstatus result)
                : base(socket)
            {
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after a module info query.
        /// </summary>
        public class ModuleInfoEvent : TimeEvent
        {
            /// <summary>
            /// Query result.
            /// </summary>
            public JsonSocketModuleInfo Result { get; private set; }

            internal ModuleInfoEvent(JsonSocket socket, JsonSocketModuleInfo result)
                : base(socket)
            {
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after an ADI info query.
        /// </summary>
        public class AdiInfoEvent : TimeEvent
        {
            /// <summary>
            /// Query result.
            /// </summary>
            public JsonSocketAdiInfo Result { get; private set; }

            internal AdiInfoEvent(JsonSocket socket, JsonSocketAdiInfo result)
                : base(socket)
            {
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after an ADI metadata query.
        /// </summary>
        public class AdiMetadataEvent : TimeEvent
        {
            /// <summary>
            /// Determines whether start is an index or an instance number.
            /// </summary>
            public JsonSocketQueryMethod Method { get; private set; }
            /// <summary>
            /// Start index or instance number.
            /// </summary>
            public int Start { get; private set; }
            /// <summary>
            /// Instance count.
            /// </summary>
            public int Count { get; private set; }
            /// <summary>
            /// Query result.
            /// </summary>
            public JsonSocketAdiMetadata[] Result { get; private set; }

            /// <summary>
            /// Method, start and count are stored as they were requested, so listeners can see
            /// which range was asked for even where the reply left slots empty.
            /// </summary>
            internal AdiMetadataEvent(JsonSocket socket, JsonSocketQueryMethod method,
                int start, int count, JsonSocketAdiMetadata[] result)
                : base(socket)
            {
                Method = method;
                Start = start;
                Count = count;
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after an ADI data query.
        /// </summary>
        public class AdiDataEvent : TimeEvent
        {
            /// <summary>
            /// Determines whether start is an index or an instance number.
            /// </summary>
            public JsonSocketQueryMethod Method { get; private set; }
            /// <summary>
            /// Start index or instance number.
            /// </summary>
            public int Start { get; private set; }
            /// <summary>
            /// Instance count.
            /// </summary>
            public int Count { get; private set; }
            /// <summary>
            /// Query result.
            /// </summary>
            public JsonSocketAdiData[] Result { get; private set; }

            /// <summary>
            /// The request range is stored in the same way as for metadata, alongside the result
            /// array itself.
            /// </summary>
            internal AdiDataEvent(JsonSocket socket, JsonSocketQueryMethod method,
                int start, int count, JsonSocketAdiData[] result)
                : base(socket)
            {
                Method = method;
                Start = start;
                Count = count;
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after an ADI enumeration query.
        /// </summary>
        public class AdiEnumEvent : TimeEvent
        {
            /// <summary>
            /// ADI instance number.
            /// </summary>
            public int Instance { get; private set; }
            /// <summary>
            /// Query result.
            /// </summary>
            public NamedValue<int>[] Result { get; private set; }

            internal AdiEnumEvent(JsonSocket socket, int instance, NamedValue<int>[] result)
                : base(socket)
            {
                Instance = instance;
                Result = result;
            }
        }

        /// <summary>
        /// Event raised after an ADI update.
        /// </summary>
        public class AdiUpdateEvent : TimeEvent
        {
            /// <summary>
            /// ADI instance number.
            /// </summary>
            public int Instance { get; private set; }
            /// <summary>
            /// Instance data element index.
            /// If set to -1, whole instance value was updated.
            /// </summary>
            public int Element { get; private set; }
            /// <summary>
            /// Instance data, either whole value or its element data only.
            /// </summary>
            public byte[] Data { get; private set; }

            /// <summary>
            /// Element keeps the caller's value, so -1 here means the whole instance was written.
            /// </summary>
            internal AdiUpdateEvent(JsonSocket socket, int instance, int element, byte[] data)
                : base(socket)
            {
                Instance = instance;
                Element = element;
                Data = data;
            }
        }
    }
}
