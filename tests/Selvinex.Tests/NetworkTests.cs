using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;
using Xunit;

namespace Selvinex.Tests
{
    /// <summary>
    /// TCP, HTTP/FTP, the module JSON API and the HMS IP-config protocol against stand-ins on this machine.
    /// GenericEthernet fixes ports 80 and 21, so every test class that serves them joins this collection.
    /// </summary>
    [Collection(NetworkTests.FixedPorts)]
    public class NetworkTests
    {
        public const string FixedPorts = "Loopback ports 80 and 21";

        static readonly IPAddress Local = IPAddress.Loopback;

        [Fact]
        public void TcpPortSendsReceivesAndChecksTheConnection()
        {
            var listener = new TcpListener(Local, 0);
            listener.Start();
            var port = new TcpPort((IPEndPoint)listener.LocalEndpoint);
            try
            {
                port.Open();
                using (var peer = listener.AcceptTcpClient())
                {
                    port.Send(new byte[] { 1, 2, 3 });
                    var sent = new byte[3];
                    for (int n = 0; n < 3; n += peer.GetStream().Read(sent, n, 3 - n)) { }
                    Assert.Equal(new byte[] { 1, 2, 3 }, sent);

                    Assert.False(port.Receive(8, out var none));
                    Assert.Null(none);
                    peer.GetStream().Write(Enumerable.Range(0, 20).Select(i => (byte)i).ToArray(), 0, 20);
                    byte[] first = null;
                    for (var end = DateTime.Now.AddSeconds(5); !port.Receive(8, out first) && DateTime.Now < end; Thread.Sleep(1)) { }
                    Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }, first);
                    Assert.True(port.Receive(100, out var rest));
                    Assert.Equal(12, rest.Length);

                    port.Check(100, out var alive);
                    Assert.True(alive);
                }
                port.Check(500, out var closed);
                Assert.False(closed);
                Assert.False(port.Active);
            }
            finally
            {
                port.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void HttpQueryReturnsTheBodyAndWrapsFailures()
        {
            using (StandIn.Web())
            {
                var port = new GenericEthernet();
                string sent = null, received = null;
                port.OnHttpRequest += e => sent = e.Text;
                port.OnHttpResponse += e => received = e.Text;

                var text = port.HttpQuery(Local, "\\adi\\info.json");
                Assert.Contains("\"numadis\": 4", text);
                Assert.Equal("/adi/info.json", sent);
                Assert.Equal(text, received);

                var error = Assert.Throws<ErrorInfo>(() => port.HttpQuery(Local, "no/such/page.json"));
                Assert.IsType<WebException>(error.InnerException);
            }
        }

        [Fact]
        public void FtpMakesListsUploadsDownloadsAndRemoves()
        {
            var root = Path.Combine(Path.GetTempPath(), "selvinex-ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                using (StandIn.Ftp(root))
                {
                    var port = new GenericEthernet();
                    var progress = new List<int>();
                    port.OnFtpUploadProgress += e => progress.Add(e.Progress);
                    var data = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray();

                    port.FtpMakeDirectory(Local, "jobs");
                    port.FtpUploadFile(Local, "\\jobs\\part.bin", data);
                    Assert.Equal(new[] { 0, 40, 81, 100 }, progress);
                    Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "jobs", "part.bin")));
                    Assert.Contains(port.FtpListDirectory(Local, "jobs"), line => line.EndsWith(" part.bin"));
                    Assert.Equal(data, port.FtpDownloadFile(Local, "jobs/part.bin"));

                    port.FtpDeleteFile(Local, "jobs/part.bin");
                    Assert.Empty(port.FtpListDirectory(Local, "jobs"));
                    Assert.Throws<ErrorInfo>(() => port.FtpDownloadFile(Local, "jobs/part.bin"));
                    port.FtpRemoveDirectory(Local, "jobs");
                    Assert.False(Directory.Exists(Path.Combine(root, "jobs")));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void JsonSocketReadsModuleNetworkAndAdiTable()
        {
            using (StandIn.Web("--uptime 7000000000"))
            {
                var json = new JsonSocket(new GenericEthernet(), Local);

                var module = json.ModuleInfo();
                Assert.Equal("GW-EIP-2", module.ModuleName);
                Assert.Equal(new Version(1, 37, 2), module.FirmwareVersion);
                Assert.InRange(module.UptimeMilliseconds, 7000000000L, 7000000000L + 60000);
                Assert.Equal(JsonSocketNetworkType.EtherNetIp, module.NetworkType);

                var status = json.NetworkEthstatus();
                Assert.Equal(PhysicalAddress.Parse("02-30-11-0A-0B-0C"), status.MacAddress);
                Assert.True(status.Comm1Link && status.Comm1FullDuplex);
                Assert.False(status.Comm2Link);

                var info = json.AdiInfo();
                Assert.True(info.IntelFormat);
                Assert.Equal(4, info.AdiCount);

                var all = json.AdiMetadata(JsonSocketQueryMethod.Offset, 0, info.AdiCount);
                Assert.Equal(new[] { 1, 2, 3, 5 }, all.Select(m => m.InstanceNumber));
                Assert.Equal(BitConverter.GetBytes(100000), all[0].MaximumValue);
                Assert.Equal(new[] { JsonSocketDataType.UINT16, JsonSocketDataType.UINT16 }, all[2].ElementTypes);
                Assert.Equal(new[] { "Lower", "Upper" }, all[2].ElementNames);
                Assert.Null(all[1].ElementNames);

                // Instance 4 is missing: its slot stays default, and its data slot carries the module's code.
                var byInstance = json.AdiMetadata(JsonSocketQueryMethod.Instance, 3, 3);
                Assert.Equal(new[] { 3, 0, 5 }, byInstance.Select(m => m.InstanceNumber));
                var values = json.AdiData(JsonSocketQueryMethod.Instance, 3, 2);
                Assert.Equal(BitConverter.GetBytes(10).Take(2).Concat(BitConverter.GetBytes(900).Take(2)), values[0].ValueData);
                Assert.Equal(JsonSocketResultCode.UnsupportedInstance, values[1].ResultCode);
                Assert.Null(values[1].ValueData);

                var items = json.AdiEnum(2);
                Assert.Equal(new[] { "Idle", "Grip", "Release" }, items.Select(i => i.Name));
                Assert.Equal(2, items[2].Value);
            }
        }

        [Fact]
        public void JsonSocketUpdateWritesAndReportsRefusals()
        {
            using (StandIn.Web())
            {
                var json = new JsonSocket(new GenericEthernet(), Local);
                var updates = new List<int>();
                json.OnAdiUpdate += e => updates.Add(e.Element);

                json.AdiUpdate(3, 1, new byte[] { 0x20, 0x03 });
                json.AdiUpdate(1, BitConverter.GetBytes(4711));
                var values = json.AdiData(JsonSocketQueryMethod.Offset, 0, 3);
                Assert.Equal(BitConverter.GetBytes(4711), values[0].ValueData);
                Assert.Equal(new byte[] { 10, 0, 0x20, 0x03 }, values[2].ValueData);
                Assert.Equal(new[] { 1, -1 }, updates);

                Assert.Throws<ErrorInfo>(() => json.AdiUpdate(5, Encoding.ASCII.GetBytes("changed")));
                Assert.Throws<ErrorInfo>(() => json.AdiUpdate(1, BitConverter.GetBytes(-1)));
                Assert.Equal(2, updates.Count);
                Assert.Equal(BitConverter.GetBytes(4711), json.AdiData(JsonSocketQueryMethod.Instance, 1, 1)[0].ValueData);
            }
        }

        [Fact]
        public void HmsHicpFindsReadsConfiguresAndWinksAModule()
        {
            using (var link = new HicpLink())
            using (var responder = link.StartModule("--mac 02-00-00-00-00-05 --ip 192.168.1.50 --mask 255.255.255.0 --hostname plc-a"))
            {
                var mac = PhysicalAddress.Parse("02-00-00-00-00-05");
                link.Enter();
                try
                {
                    var module = Assert.Single(HmsHicp.FindModules());
                    Assert.Equal(mac, module.MacAddress);
                    Assert.Equal("Gateway EIP", module.ModuleName);
                    Assert.Equal("3.02.1", module.ModuleVersion);
                    Assert.Equal(IPAddress.Parse("192.168.1.50"), module.DeviceConfiguration.IpAddress);
                    Assert.Equal(IPAddress.Parse("255.255.255.0"), module.DeviceConfiguration.SubnetMask);
                    Assert.Equal("plc-a", module.DeviceConfiguration.HostName);

                    var wanted = new HmsHicpDeviceConfiguration(IPAddress.Parse("10.1.2.3"), IPAddress.Parse("255.0.0.0"), IPAddress.Parse("10.0.0.1"));
                    wanted.HostName = "plc-b";
                    Assert.True(HmsHicp.SetConfiguration(mac, wanted, out _));

                    Assert.True(HmsHicp.TryGetInfo(IPAddress.Parse("10.1.2.3"), out var found));
                    Assert.True(HmsHicp.TryGetInfo(mac, out var same));
                    Assert.Equal("plc-b", same.DeviceConfiguration.HostName);
                    HmsHicp.SendWink(found);
                }
                finally
                {
                    link.Leave();
                }
                Assert.True(responder.WaitFor("wink", 1000));
            }
        }

        /// <summary>
        /// A Python stand-in from stubs/ as a child process; lines of its output are collected.
        /// </summary>
        internal sealed class StandIn : IDisposable
        {
            // Debian's python3 holds python3-pyftpdlib; the stubs need only the standard library.
            internal static readonly string Python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            static readonly string Stubs = FindStubs();
            const string End = "\0";

            readonly Process process;
            readonly BlockingCollection<string> lines = new BlockingCollection<string>();

            StandIn(string file, string arguments)
            {
                process = new Process
                {
                    StartInfo = new ProcessStartInfo(file, arguments)
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Stubs }
                };
                process.OutputDataReceived += (s, e) => lines.Add(e.Data ?? End);
                process.ErrorDataReceived += (s, e) => lines.Add(e.Data ?? End);
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public static StandIn Web(string arguments = "") =>
                Start(Python, "module_web.py --port 80 " + arguments, "ready");

            public static StandIn Ftp(string root) =>
                Start(Python, "ftp_server.py --port 21 --root " + root, "ready");

            /// <summary>
            /// Waits for the ready line; a stand-in that ends first (its port held by another run) is started again.
            /// </summary>
            public static StandIn Start(string file, string arguments, string ready)
            {
                for (var deadline = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
                {
                    var standIn = new StandIn(file, arguments);
                    if (standIn.WaitFor(ready, 10000))
                        return standIn;
                    standIn.Dispose();
                    if (DateTime.Now > deadline)
                        throw new TimeoutException(file + " " + arguments);
                }
            }

            public bool WaitFor(string text, int milliseconds)
            {
                var end = DateTime.Now.AddMilliseconds(milliseconds);
                while (lines.TryTake(out var line, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)) && line != End)
                    if (line.StartsWith(text))
                        return true;
                return false;
            }

            public void Dispose()
            {
                try { process.Kill(); }
                catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception) { } // it has ended already
                process.WaitForExit();
                process.Dispose();
            }

            static string FindStubs()
            {
                for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                        return Path.Combine(dir.FullName, "stubs");
                throw new DirectoryNotFoundException("stubs");
            }
        }

        /// <summary>
        /// Two network namespaces of this test run joined by a veth link: the test thread enters the
        /// first, the stand-in module runs in the second, so broadcasts reach nothing else.
        /// </summary>
        sealed class HicpLink : IDisposable
        {
            [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
            [DllImport("libc", SetLastError = true)] static extern int setns(int fd, int type);
            [DllImport("libc")] static extern int close(int fd);
            const int CLONE_NEWNET = 0x40000000;

            readonly string host, module, name;
            int home = -1;

            public HicpLink()
            {
                var id = Process.GetCurrentProcess().Id;
                host = "selvinex-" + id + "-h";
                module = "selvinex-" + id + "-m";
                name = "hicp" + id;
                try { Create(); }
                catch { Dispose(); throw; }
            }

            void Create()
            {
                Ip("netns add " + host);
                Ip("netns add " + module);
                // Mono takes a link's state from /sys, which shows this machine's own links, so a link under
                // the same name stands here, up and without addresses.
                Ip($"link add {name} type veth peer name {name}p");
                foreach (var end in new[] { name, name + "p" })
                    Ip($"link set {end} addrgenmode none up");
                Ip($"link add {name} netns {host} type veth peer name {name}m netns {module}");
                Ip($"-n {host} addr add 10.250.0.1/24 dev {name}");
                Ip($"-n {host} link set {name} up");
                Ip($"-n {module} addr add 10.250.0.2/24 dev {name}m");
                Ip($"-n {module} link set {name}m up");
                Ip($"-n {module} route add default dev {name}m");
            }

            public StandIn StartModule(string arguments) =>
                StandIn.Start("ip", $"netns exec {module} {StandIn.Python} hicp_module.py {arguments}", "ready");

            /// <summary>
            /// Moves the calling thread into the test side; HmsHicp works on the calling thread alone.
            /// </summary>
            public void Enter()
            {
                home = open("/proc/thread-self/ns/net", 0);
                var fd = open("/run/netns/" + host, 0);
                var entered = setns(fd, CLONE_NEWNET);
                close(fd);
                Assert.Equal(0, entered);
            }

            public void Leave()
            {
                Assert.Equal(0, setns(home, CLONE_NEWNET));
                close(home);
            }

            public void Dispose()
            {
                Ip("netns del " + module, false);
                Ip("netns del " + host, false);
                Ip("link del " + name, false);
            }

            static void Ip(string arguments, bool check = true)
            {
                using (var ip = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false, RedirectStandardError = true }))
                {
                    var error = ip.StandardError.ReadToEnd();
                    ip.WaitForExit();
                    if (check && ip.ExitCode != 0)
                        throw new InvalidOperationException("ip " + arguments + ": " + error);
                }
            }
        }
    }
}
