/*
 * Queries a fieldbus communication module with HTTP requests sent over a GenericEthernet port to a
 * fixed host, and parses each JSON reply with SimpleJSON into result values. Every query method
 * wraps any transport or parsing failure in a localized ErrorInfo that keeps the original
 * exception as its cause. The matching event, carrying the result and the request arguments, is
 * raised only after success. Listeners attach to all seven events at once through Subscribe and
 * detach through Unsubscribe, and AdiUpdate writes one parameter value after checking the module's
 * result code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;


using Selvinex.Common;

using Selvinex.Foreign.SimpleJSON;

namespace Selvinex.IO
{
    public class JsonSocket
    {
        internal DebugLogger logger;

        public GenericEthernet Port
        {
            get;
            private set;
        }

        public IPAddress Host
        {
            get;
            private set;
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<NetworkEthstatusEvent> OnNetworkEthstatus = (a) => { };
        public event Action<ModuleInfoEvent> OnModuleInfo = (a) => { };
        public event Action<AdiInfoEvent> OnAdiInfo = (a) => { };
        public event Action<AdiMetadataEvent> OnAdiMetadata = (a) => { };
        public event Action<AdiDataEvent> OnAdiData = (a) => { };
        public event Action<AdiEnumEvent> OnAdiEnum = (a) => { };
        public event Action<AdiUpdateEvent> OnAdiUpdate = (a) => { };

        /// <summary>
        /// The event classes below only hand a query's result to listeners, plus the request
        /// arguments for ADI queries. Each is built by JsonSocket itself through an internal
        /// constructor.
        /// </summary>
        public class NetworkEthstatusEvent : TimeEvent
        {
            public JsonSocketNetworkEthstatus Result
            {
                get;
                private set;
            }

            internal NetworkEthstatusEvent(JsonSocket socket, JsonSocketNetworkEthstatus result)
                : base(socket)
            {
                this.Result = result;
            }
        }

        public class ModuleInfoEvent : TimeEvent
        {
            public JsonSocketModuleInfo Result
            {
                get;
                private set;
            }

            internal ModuleInfoEvent(JsonSocket socket, JsonSocketModuleInfo result)
                : base(socket)
            {
                this.Result = result;
            }
        }

        public class AdiInfoEvent : TimeEvent
        {
            public JsonSocketAdiInfo Result
            {
                get;
                private set;
            }

            internal AdiInfoEvent(JsonSocket socket, JsonSocketAdiInfo result)
                : base(socket)
            {
                this.Result = result;
            }
        }

        /// <summary>
        /// Method, start and count are kept so a listener can tell which slice of the table Result
        /// covers. Result has count slots even if the reply held fewer entries.
        /// </summary>
        public class AdiMetadataEvent : TimeEvent
        {
            public JsonSocketQueryMethod Method
            {
                get;
                private set;
            }

            public int Start
            {
                get;
                private set;
            }

            public int Count
            {
                get;
                private set;
            }

            public JsonSocketAdiMetadata[] Result
            {
                get;
                private set;
            }

            internal AdiMetadataEvent(JsonSocket socket, JsonSocketQueryMethod method, int start, int count, JsonSocketAdiMetadata[] result)
                : base(socket)
            {
                this.Method = method;
                this.Start = start;
                this.Count = count;

                this.Result = result;
            }
        }

        public class AdiDataEvent : TimeEvent
        {
            public JsonSocketQueryMethod Method
            {
                get;
                private set;
            }

            public int Start
            {
                get;
                private set;
            }

            public int Count
            {
                get;
                private set;
            }

            public JsonSocketAdiData[] Result
            {
                get;
                private set;
            }

            internal AdiDataEvent(JsonSocket socket, JsonSocketQueryMethod method, int start, int count, JsonSocketAdiData[] result)
                : base(socket)
            {
                this.Method = method;
                this.Start = start;
                this.Count = count;

                this.Result = result;
            }
        }

        public class AdiEnumEvent : TimeEvent
        {
            public int Instance
            {
                get;
                private set;
            }

            public NamedValue<int>[] Result
            {
                get;
                private set;
            }

            internal AdiEnumEvent(JsonSocket socket, int instance, NamedValue<int>[] result)
                : base(socket)
            {
                this.Instance = instance;
                this.Result = result;
            }
        }

        public class AdiUpdateEvent : TimeEvent
        {
            public int Instance
            {
                get;
                private set;
            }

            public int Element
            {
                get;
                private set;
            }

            public byte[] Data
            {
                get;
                private set;
            }

            internal AdiUpdateEvent(JsonSocket socket, int instance, int element, byte[] data)
                : base(socket)
            {
                this.Instance = instance;
                this.Element = element;
                this.Data = data;
            }
        }
        
        /// <summary>
        /// Stores the port and host only; no request is sent until a query method is called.
        /// </summary>
        public JsonSocket(GenericEthernet port, IPAddress host)
        {
            this.logger = new DebugLogger(this);

            this.Port = port;
            this.Host = host;
        }

        /// <summary>
        /// Reads the MAC address and the link state of both ports. PhysicalAddress.Parse throws on
        /// malformed mac text, and that exception is wrapped below.
        /// </summary>
        public JsonSocketNetworkEthstatus NetworkEthstatus()
        {
            // The compiler accepts field-by-field assignment to an unassigned local only for a
            // struct, so every field must be set before result is used.
            JsonSocketNetworkEthstatus result;

            try
            {
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, "network/ethstatus.json"));

                result.MacAddress = PhysicalAddress.Parse((string)node["mac"]);

                // Each comm entry is an array read as link, high speed and full duplex, with any
                // non-zero value meaning true.
                result.Comm1Link = node["comm1"][0].AsInt != 0;
                result.Comm1HighSpeed = node["comm1"][1].AsInt != 0;
                result.Comm1FullDuplex = node["comm1"][2].AsInt != 0;
                result.Comm2Link = node["comm2"][0].AsInt != 0;
                result.Comm2HighSpeed = node["comm2"][1].AsInt != 0;
                result.Comm2FullDuplex = node["comm2"][2].AsInt != 0;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive the status of the Ethernet connection!", "Fehler beim Abfragen vom Status der Ethernet-Verbindung!")), ex);
            }

            // The event is raised outside the try, so an exception thrown by a listener reaches
            // the caller unwrapped.
            this.OnNetworkEthstatus(new NetworkEthstatusEvent(this, result));
            
            return result;
        }

        public JsonSocketModuleInfo ModuleInfo()
        {
            JsonSocketModuleInfo result;

            try
            {
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, "module/info.json"));

                result.ModuleName = (string)node["modulename"];
                result.SerialNumber = (string)node["serial"];

                // Falls back to version 0.0 when the check finds no fwvertext entry. Text that
                // Version cannot parse throws and is wrapped below.
                result.FirmwareVersion = node["fwvertext"] != null ? new Version((string)node["fwvertext"]) : new Version();

                result.UptimeMilliseconds = ((long)node["uptime"][0].AsInt << 32) | (uint)node["uptime"][1].AsInt;

                // A missing networktype becomes network type 0.
                result.NetworkType = (JsonSocketNetworkType)(node["networktype"] != null ? node["networktype"].AsInt : 0);

                result.CpuLoad = node["cpuload"].AsInt;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive the common information about the communication module!", "Fehler beim Abfragen der allgemeinen Informationen über das Kommunikationsmodul!")), ex);
            }

            this.OnModuleInfo(new ModuleInfoEvent(this, result));
            
            return result;
        }

        public JsonSocketAdiInfo AdiInfo()
        {
            JsonSocketAdiInfo result;

            try
            {
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, "adi/info.json"));

                result.ApiVersion = node["webversion"].AsInt;
                // A dataformat of 0 sets IntelFormat, and any other value clears it.
                result.IntelFormat = node["dataformat"].AsInt == 0;
                result.AdiCount = node["numadis"].AsInt;
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive the common information about the ADI table!", "Fehler beim Abfragen der allgemeinen Informationen über die ADI-Tabelle!")), ex);
            }

            this.OnAdiInfo(new AdiInfoEvent(this, result));
            
            return result;
        }

        public JsonSocketAdiMetadata[] AdiMetadata(JsonSocketQueryMethod method, int start, int count)
        {
            // The array is sized by the requested count, so slots the reply does not fill keep
            // default values. A reply with more than count entries indexes past the end and fails
            // as an ErrorInfo.
            JsonSocketAdiMetadata[] result = new JsonSocketAdiMetadata[count];

            try
            {
                // Example: method Instance, start 5 and count 3 request
                // adi/metadata2.json?inst=5&count=3. Any other method sends offset=5 instead.
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, string.Format("adi/metadata2.json?{0}={1}&count={2}", method == JsonSocketQueryMethod.Instance ? "inst" : "offset", start, count)));

                for (int i = 0; i < node.Count; i++)
                {
                    // Null entries are skipped and leave their slot at its default.
                    if (node[i] != null)
                    {
                        result[i].InstanceNumber = node[i]["instance"].AsInt;
                        result[i].InstanceName = (string)node[i]["name"];

                        result[i].NumberOfElements = node[i]["numelements"].AsInt;

                        // The type and descriptor arrays are sized from the reply's own array
                        // lengths, which are not checked against NumberOfElements.
                        result[i].ElementTypes = new JsonSocketDataType[node[i]["datatype"].Count];

                        for (int j = 0; j < result[i].ElementTypes.Length; j++)
                        {
                            result[i].ElementTypes[j] = (JsonSocketDataType)node[i]["datatype"][j].AsInt;
                        }

                        result[i].ElementDescriptors = new int[node[i]["descriptor"].Count];

                        for (int j = 0; j < result[i].ElementDescriptors.Length; j++)
                        {
                            result[i].ElementDescriptors[j] = node[i]["descriptor"][j].AsInt;
                        }

                        // The optional keys below leave their field at its default when absent.
                        // Min, max and default are converted to bytes by Bytes.FromString.
                        if (node[i]["elementname"] != null)
                        {
                            result[i].ElementNames = new string[node[i]["elementname"].Count];

                            for (int j = 0; j < result[i].ElementNames.Length; j++)
                            {
                                result[i].ElementNames[j] = node[i]["elementname"][j];
                            }
                        }

                        if (node[i]["numsubelements"] != null)
                        {
                            result[i].ElementQuantities = new int[node[i]["numsubelements"].Count];

                            for (int j = 0; j < result[i].ElementQuantities.Length; j++)
                            {
                                result[i].ElementQuantities[j] = node[i]["numsubelements"][j].AsInt;
                            }
                        }

                        if (node[i]["min"] != null)
                        {
                            result[i].MinimumValue = Bytes.FromString(node[i]["min"]);
                        }

                        if (node[i]["max"] != null)
                        {
                            result[i].MaximumValue = Bytes.FromString(node[i]["max"]);
                        }

                        if (node[i]["default"] != null)
                        {
                            result[i].DefaultValue = Bytes.FromString(node[i]["default"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive metadata of the ADI parameters!", "Fehler beim Abfragen von Metadaten der ADI-Parameter!")), ex);
            }

            this.OnAdiMetadata(new AdiMetadataEvent(this, method, start, count, result));
            
            return result;
        }

        public JsonSocketAdiData[] AdiData(JsonSocketQueryMethod method, int start, int count)
        {
            JsonSocketAdiData[] result = new JsonSocketAdiData[count];

            try
            {
                // Built like the metadata query; for example, an offset query from 0 for 10
                // entries requests adi/data.json?offset=0&count=10.
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, string.Format("adi/data.json?{0}={1}&count={2}", method == JsonSocketQueryMethod.Instance ? "inst" : "offset", start, count)));

                for (int i = 0; i < node.Count; i++)
                {
                    if (node[i] != null)
                    {
                        // An entry holding an error object records only its result code. Otherwise
                        // the entry itself is the value string converted to bytes, so each slot
                        // carries either a code or data.
                        if (node[i]["error"] != null)
                        {
                            result[i].ResultCode = (JsonSocketResultCode)node[i]["error"].AsInt;
                        }
                        else
                        {
                            result[i].ValueData = Bytes.FromString(node[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive data of the ADI parameters!", "Fehler beim Abfragen von Daten der ADI-Parameter!")), ex);
            }

            this.OnAdiData(new AdiDataEvent(this, method, start, count, result));
            
            return result;
        }

        public NamedValue<int>[] AdiEnum(int instance)
        {
            // A list is used rather than a fixed array because entries without text are left out.
            var result = new List<NamedValue<int>>();

            try
            {
                JSONNode node = JSONNode.Parse(this.Port.HttpQuery(this.Host, string.Format("adi/enum.json?inst={0}", instance)));

                for (int i = 0; i < node.Count; i++)
                {
                    if (node[i] != null)
                    {
                        // Entries whose string is missing or empty are skipped, so the result can
                        // be shorter than the reply.
                        if (!string.IsNullOrEmpty(node[i]["string"]))
                        {
                            result.Add(new NamedValue<int>(node[i]["value"].AsInt, (string)node[i]["string"]));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to receive the enumeration items of the ADI parameter {0}!", "Fehler beim Abfragen der Aufzählungselementen des ADI-Parameters {0}!"), instance), ex);
            }

            // ToArray is called twice, so listeners and the caller receive separate arrays with
            // the same items.
            this.OnAdiEnum(new AdiEnumEvent(this, instance, result.ToArray()));

            return result.ToArray();
        }

        public void AdiUpdate(int instance, int element, byte[] data)
        {
            try
            {
                // Example: instance 7, element 2 and data {0x01, 0xA2} request
                // adi/update.json?inst=7&value=01A2&elem=2. BitConverter's hyphens are removed,
                // and a negative element omits elem. A non-success result code throws inside the
                // try and is wrapped like a transport failure.
                AssertResultCode((JsonSocketResultCode)JSONNode.Parse(this.Port.HttpQuery(this.Host, string.Format("adi/update.json?inst={0}&value={1}{2}", instance, BitConverter.ToString(data).Replace("-", string.Empty), element >= 0 ? string.Format("&elem={0}", element) : string.Empty)))["result"].AsInt);
            }
            catch (Exception ex)
            {
                throw new ErrorInfo(Localizer.GetString(("Failed to set the value of an ADI parameter!", "Fehler beim Setzen des Wertes eines ADI-Parameters!")), ex);
            }

            // Raised only when the module reported success.
            this.OnAdiUpdate(new AdiUpdateEvent(this, instance, element, data));
        }

        /// <summary>
        /// Passes -1 so the request carries no elem argument.
        /// </summary>
        public void AdiUpdate(int instance, byte[] data)
        {
            AdiUpdate(instance, -1, data);
        }
        
        /// <summary>
        /// Hooks the same listener method to all seven events. Subscribing twice adds it twice, and
        /// each Unsubscribe removes one of those copies.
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
        /// Any code other than Ok throws an ErrorInfo whose message Localizer derives from the
        /// code itself.
        /// </summary>
        public static void AssertResultCode(JsonSocketResultCode code)
        {
            if (code != JsonSocketResultCode.Ok)
            {
                throw new ErrorInfo(Localizer.GetString(code));
            }
        }

        /// <summary>
        /// True only for the listed 16-, 32- and 64-bit integer types and FLOAT; every other type
        /// returns false.
        /// </summary>
        public static bool IsEndianDependent(JsonSocketDataType type)
        {
            switch (type)
            {
                case JsonSocketDataType.SINT16:
                case JsonSocketDataType.UINT16:
                case JsonSocketDataType.SINT32:
                case JsonSocketDataType.UINT32:
                case JsonSocketDataType.SINT64:
                case JsonSocketDataType.UINT64:
                case JsonSocketDataType.FLOAT:

                    return true;

                default:
                    return false;
            }
        }
    }
}
