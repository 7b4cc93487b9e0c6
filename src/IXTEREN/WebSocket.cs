/*
 * Drives one module through a JSON socket that shares the Ethernet port with the base class.
 * EnsureConnectionCustom checks the address, pings, compares the module's MAC with the expected
 * one and, on TCP networks, caches ADI metadata. ReadParameterCustom and ReadConfiguration use
 * that cache to turn instance numbers into offsets. Parameter reads also trigger one extra read at
 * most once per second while the status parameter is not being read. File and directory methods
 * wrap FTP calls in localized errors, and the static RetrieveModuleInfo builds module details from
 * a bare IP address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

using Selvinex.Common;
using Selvinex.IO;

namespace Selvinex.IXTEREN
{
	public class WebSocket : IxterenSocket
	{
		/// <summary>
		/// Used for every query; its Host is also the address that is pinged and used for FTP.
		/// </summary>
		public JsonSocket Json { get; private set; }

		public HmsHicpModuleInfo Info { get; private set; }

		public override bool HasLengthAtFirstByte => false;

		/// <summary>
		/// Metadata cache in module offset order. It starts empty, so lookups return -1 and reads
		/// query by instance number until the cache is loaded.
		/// </summary>
		JsonSocketAdiMetadata[] metadata = new JsonSocketAdiMetadata[0];

		/// <summary>
		/// Deadline for the extra read in ReadParameterCustom; MinValue makes the first read of any
		/// other parameter perform it at once.
		/// </summary>
		DateTime nextStatusPing = DateTime.MinValue;
		/// <summary>
		/// The JSON socket reuses the given port and targets the IP from the module's device
		/// configuration.
		/// </summary>
		public WebSocket(GenericEthernet port, HmsHicpModuleInfo info) : base(port)
		{
			Info = info;
			Json = new JsonSocket(port, info.DeviceConfiguration.IpAddress);
		}

		public WebSocket(HmsHicpModuleInfo info) : this(new GenericEthernet(), info)
		{ }

		/// <summary>
		/// Asks the module for its byte order on every call, using the IntelFormat flag.
		/// </summary>
		protected override IxterenSocketEndianness RetrieveEndianness()
		{
			return Json.AdiInfo().IntelFormat ? IxterenSocketEndianness.IntelLittleEndian : IxterenSocketEndianness.MotorolaBigEdnian;
		}

		protected override void EnsureConnectionCustom()
		{
			// Rejects an address whose four bytes are all zero before any network traffic is sent.
			if (Bytes.Identical(Json.Host.GetAddressBytes(), new byte[4]))
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("The IP address {0} is invalid!", "Die IP-Adresse {0} ist ungültig!"), Json.Host));
			}

			// Waits up to 2000 ms for a ping reply and throws if none arrives.
			PingHost(2000);

			// A different MAC at this address means another module answered, so the connection is
			// refused.
			if (!Bytes.Identical(Json.NetworkEthstatus().MacAddress.GetAddressBytes(), Info.MacAddress.GetAddressBytes()))
			{
				throw new ErrorInfo(
					Localizer.GetString((LocalizerText)new ValueTuple<string, string>("Another MAC address is established!", "Eine andere MAC-Adresse ist festgestellt!")),
					Localizer.GetString((LocalizerText)new ValueTuple<string, string>("Do some modules have the same IP address?", "Haben einige Module dieselbe IP-Adresse?")));
			}

			// Only TCP modules fill the cache here; other modules keep the previous cache or the
			// empty one.
			if (Json.ModuleInfo().NetworkType == JsonSocketNetworkType.TCP)
			{
				metadata = Json.AdiMetadata(JsonSocketQueryMethod.Offset, 0, Json.AdiInfo().AdiCount);
			}
		}

		/// <summary>
		/// Rebuilds descriptors from the module's metadata and refreshes the cache as a side
		/// effect. Access levels and units are then overlaid from matching by code. Descriptors
		/// with no match are added unchanged, and entries in matching that the module does not
		/// report are dropped.
		/// </summary>
		protected override List<AdiParameterDescriptor> ReadMetadataCustom(List<AdiParameterDescriptor> matching)
		{
			List<AdiParameterDescriptor> result = new List<AdiParameterDescriptor>();

			JsonSocketAdiInfo info = Json.AdiInfo();

			foreach (var adi in metadata = Json.AdiMetadata(JsonSocketQueryMethod.Offset, 0, info.AdiCount))
			{
				// Enum names are fetched only for a parameter with exactly one ENUM element; all
				// others get an empty list.
				AdiParameterDescriptor descriptor =
					AdiParameterDescriptor.CreateFromJson(adi, info.IntelFormat, adi.ElementTypes.Length == 1 && adi.ElementTypes[0] == JsonSocketDataType.ENUM ? Json.AdiEnum(adi.InstanceNumber) : new NamedValue<int>[0]);

				int index = matching.FindIndex(i => i.Code == descriptor.Code);

				if (index >= 0)
				{
					// A level from matching replaces the module's only when neither side is
					// NO_ACCESS. So a module NO_ACCESS stays NO_ACCESS, and a matching NO_ACCESS
					// leaves the module's level in place.
					if (descriptor.Read != IxterenUserLevel.NO_ACCESS && matching[index].Read != IxterenUserLevel.NO_ACCESS)
					{
						descriptor.Read = matching[index].Read;
					}

					if (descriptor.Write != IxterenUserLevel.NO_ACCESS && matching[index].Write != IxterenUserLevel.NO_ACCESS)
					{
						descriptor.Write = matching[index].Write;
					}

					// Units are copied only over the overlap: 3 module elements against 2 in
					// matching copies elements 0 and 1, and the same limit applies to the unit
					// counts.
					for (int i = 0; i < Math.Min(descriptor.Elements.Length, matching[index].Elements.Length); i++)
					{
						for (int j = 0; j < Math.Min(descriptor.Elements[i].Units.Length, matching[index].Elements[i].Units.Length); j++)
						{
							descriptor.Elements[i].Units[j] = matching[index].Elements[i].Units[j];
						}
					}
				}

				result.Add(descriptor);
			}

			return result;
		}

		protected override void ReadParameterCustom(AdiParameter parameter)
		{
			// A cached entry lets the read use its offset; otherwise the module is queried by
			// instance number.
			int index = Array.FindIndex(metadata, i => i.InstanceNumber == (int)parameter.Descriptor.Code);

			JsonSocketAdiData value = index >= 0 ? Json.AdiData(JsonSocketQueryMethod.Offset, index, 1)[0] : Json.AdiData(JsonSocketQueryMethod.Instance, (int)parameter.Descriptor.Code, 1)[0];

			// Reading the status parameter postpones the extra read by one second; any other read
			// after the deadline performs it.
			if (parameter.Descriptor.Code == IxterenParameterCode.plc_sync_input)
			{
				nextStatusPing = DateTime.Now.AddSeconds(1);
			}
			else if (nextStatusPing < DateTime.Now)
			{
				index = Array.FindIndex(metadata, i => i.InstanceNumber == 64);

				// On failure the deadline is not moved, so the next read tries again, and the
				// exception is discarded.
				try
				{
					if (index >= 0) Json.AdiData(JsonSocketQueryMethod.Offset, index, 1);
					else Json.AdiData(JsonSocketQueryMethod.Instance, 64, 1);

					nextStatusPing = DateTime.Now.AddSeconds(1);
				}
				catch (Exception) { }
			}

			// The result code is checked only after the extra read, so that read still happens
			// when this one failed.
			JsonSocket.AssertResultCode(value.ResultCode);

			parameter.Data = value.ValueData;
		}

		protected override void WriteParameterCustom(AdiParameter parameter)
		{
			// Writes always address the instance number, never the cached offset.
			Json.AdiUpdate((int)parameter.Descriptor.Code, parameter.Data);
		}

		protected override byte[] ReadStatusCustom()
		{
			// Status bytes are the raw value of plc_sync_input.
			return ReadParameter(IxterenParameterCode.plc_sync_input).Data;
		}

		protected override void WriteControlCustom(byte[] data)
		{
			// Control bytes are written as the value of plc_sync_output.
			WriteParameter(IxterenParameterCode.plc_sync_output, data);
		}

		/// <summary>
		/// Repeats pings until timeout milliseconds have passed, and each ping waits at most 500
		/// ms. With 2000 this allows about four slow attempts, or more if failures return quickly.
		/// The do-while always makes at least one attempt.
		/// </summary>
		public void PingHost(double timeout)
		{
			DateTime deadline = DateTime.Now.AddMilliseconds(timeout);

			do
			{
				if (new Ping().Send(Json.Host, Math.Min((int)timeout, 500)).Status == IPStatus.Success)
				{
					return;
				}
			}
			while (deadline > DateTime.Now);

			throw new ErrorInfo(Localizer.GetString(
				(LocalizerText)new ValueTuple<string, string>("No ping response from IP address {0}!", "Keine Ping-Antwort von der IP-Adresse {0}!"), Json.Host));
		}

		/// <summary>
		/// Refreshes descriptors, creates parameters, then reads all ADI values in one request from
		/// offset 0, so packages[i] belongs to metadata[i]. Parameters with no metadata entry, or
		/// with a result code other than Ok, keep the data CreateParameters gave them.
		/// </summary>
		public AdiParameter[] ReadConfiguration()
		{
			ReadMetadata();

			AdiParameter[] parameters = CreateParameters();

			// Reloaded here so the offsets match the bulk read below.
			metadata = Json.AdiMetadata(JsonSocketQueryMethod.Offset, 0, Json.AdiInfo().AdiCount);

			JsonSocketAdiData[] packages = Json.AdiData(JsonSocketQueryMethod.Offset, 0, metadata.Length);

			for (int i = 0; i < parameters.Length; i++)
			{
				int index = Array.FindIndex(metadata, j => j.InstanceNumber == (int)parameters[i].Descriptor.Code);

				if (index >= 0 && packages[index].ResultCode == JsonSocketResultCode.Ok)
				{
					parameters[i].Data = packages[index].ValueData;
				}
			}

			return parameters;
		}

		/// <summary>
		/// Every FTP method wraps any failure in a localized ErrorInfo and keeps the original
		/// exception as its inner exception. Upload and download messages name only the file, not
		/// its path.
		/// </summary>
		public void UploadFile(string path, byte[] data)
		{
			try
			{
				Json.Port.FtpUploadFile(Json.Host, path, data);
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to upload the file '{0}' over FTP!", "Die Datei '{0}' über FTP zu uploaden ist fehlgeschlagen!"), Path.GetFileName(path)), ex);
			}
		}

		public byte[] DownloadFile(string path)
		{
			try
			{
				return Json.Port.FtpDownloadFile(Json.Host, path);
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to download the file '{0}' over FTP!", "Die Datei '{0}' über FTP zu downloaden ist fehlgeschlagen!"), Path.GetFileName(path)), ex);
			}
		}

		public void DeleteFile(string path)
		{
			try
			{
				Json.Port.FtpDeleteFile(Json.Host, path);
			}
			catch (Exception ex)
			{
				// Unlike upload and download, the delete message shows the full path.
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to delete the file '{0}' over FTP!", "Die Datei '{0}' über FTP zu löschen ist fehlgeschlagen!"), path), ex);
			}
		}

		public string[] ListDirectory(string directory)
		{
			try
			{
				return Json.Port.FtpListDirectory(Json.Host, directory);
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to list the directory '{0}' over FTP!", "Das Verzeichnis '{0}' über FTP aufzulisten ist fehlgeschlagen!"), directory), ex);
			}
		}

		public string[] ListDirectory()
		{
			return ListDirectory(string.Empty);
		}

		public void MakeDirectory(string directory)
		{
			try
			{
				Json.Port.FtpMakeDirectory(Json.Host, directory);
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to create the directory '{0}' over FTP!", "Das Verzeichnis '{0}' über FTP zu erstellen ist fehlgeschlagen!"), directory), ex);
			}
		}

		public void RemoveDirectory(string directory)
		{
			try
			{
				Json.Port.FtpRemoveDirectory(Json.Host, directory);
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to delete the directory '{0}' over FTP!", "Das Verzeichnis '{0}' über FTP zu löschen ist fehlgeschlagen!"), directory), ex);
			}
		}

		/// <summary>
		/// Pings first, then finds the local adapter, the MAC and the module details. Every
		/// failure, including this method's own ping errors, ends up as the inner exception of one
		/// "Failed to communicate" ErrorInfo.
		/// </summary>
		public static HmsHicpModuleInfo RetrieveModuleInfo(IPAddress ip, int timeout)
		{
			try
			{
				IPStatus ping = new Ping().Send(ip, timeout).Status;

				if (ping != IPStatus.Success)
				{
					// A failed ping status is reported by its WebSocketPingResult text when that
					// enum defines the same number, otherwise by its numeric code.
					if (Enum.IsDefined(typeof(WebSocketPingResult), (WebSocketPingResult)ping))
					{
						throw new ErrorInfo(Localizer.GetString((WebSocketPingResult)ping));
					}
					else
					{
						throw new ErrorInfo(Localizer.GetString(
							(LocalizerText)new ValueTuple<string, string>("The ICMP echo request finished with error code {0}!", "Die ICMP-Echoanfrage endet mit dem Fehlercode {0}!"), (int)ping));
					}
				}

				HmsHicpModuleInfo result = new HmsHicpModuleInfo();

				// Picks the adapter with an IPv4 address whose first three bytes match ip. The
				// last match wins, and with no match EthernetInterface stays unset.
				foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
				{
					foreach (var info in card.GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
					{
						if (Bytes.Identical(info.Address.GetAddressBytes(), ip.GetAddressBytes(), 3))
						{
							result.EthernetInterface = card;
						}
					}
				}

				// A temporary socket on a new port, separate from any WebSocket instance.
				JsonSocket json = new JsonSocket(new GenericEthernet(), ip);

				result.MacAddress = json.NetworkEthstatus().MacAddress;

				JsonSocketModuleInfo module = json.ModuleInfo();

				result.ModuleName = module.ModuleName;
				result.ModuleVersion = module.FirmwareVersion.ToString();
				result.DeviceConfiguration = new HmsHicpDeviceConfiguration(ip, new IPAddress(new byte[] { 255, 255, 255, 0 }));

				return result;
			}
			catch (Exception ex)
			{
				throw new ErrorInfo(Localizer.GetString(
					(LocalizerText)new ValueTuple<string, string>("Failed to communicate with IP address {0}!", "Mit der IP-Adresse {0} zu kommunizieren ist fehlgeschlagen!"), ip), ex);
			}
		}
	}
}
