using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.IXTEREN;
using Xunit;
using P = Selvinex.IXTEREN.IxterenParameterCode;
using T = Selvinex.IO.JsonSocketDataType;

namespace Selvinex.Tests
{
    public class IxterenTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixteren-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        static AdiParameter Par(P code, T type, int quantity, bool intel)
            => new AdiParameter(new AdiParameterDescriptor(code, type, quantity), intel, false);

        /// <summary>
        /// A status frame: flags always big endian, the position in the module's byte order.
        /// </summary>
        static byte[] Status(IxterenStatusFlags flags, int position, bool intel)
        {
            var number = BitConverter.GetBytes(position);
            if (!intel) Array.Reverse(number);
            return Bytes.Combine(BitConverter.GetBytes((uint)flags).Reverse().ToArray(), number, new byte[8]);
        }

        /// <summary>
        /// Writes the parameter set of a firmware 2.1.5 module of gripper type 8 (.prmx) through AdiParameter.SaveRawData.
        /// </summary>
        string SaveModule(bool intel, IxterenStatusFlags flags, int position)
        {
            var version = Par(P.sw_version_txt, T.CHAR, 22, intel); version.SetText("2.1.5");
            var type = Par(P.module_type, T.ENUM, 1, intel); type.SetValue(8);
            var compat = Par(P.compat_mode, T.BOOL, 1, intel); compat.SetValue(0);
            var serial = Par(P.serial_no_txt, T.CHAR, 16, intel); serial.SetText("SN-0042");
            var velocity = Par(P.max_vel, T.FLOAT, 1, intel); velocity.SetValue(100);
            var status = Par(P.plc_sync_input, T.UINT32, 4, intel); status.Data = Status(flags, position, intel);
            var file = Path.Combine(dir, "module." + AdiParameter.FILE_EXTENSION);
            AdiParameter.SaveRawData(file, intel, false, new[] { version, type, compat, serial, velocity, status });
            return file;
        }

        [Fact]
        public void VirtualSocketFromAParameterSetReadsWritesLogsInAndDecodesStatus()
        {
            var socket = VirtualSocket.Load(null, SaveModule(true, IxterenStatusFlags.Referenced | IxterenStatusFlags.ReadyForOp, 12345));
            socket.ReadMetadata();

            Assert.False(socket.IsLegacy);
            Assert.Equal("SN-0042", socket.ReadParameter(P.serial_no_txt).GetText());
            Assert.Equal("100 mm/s", socket.ReadParameter(P.max_vel).GetText(true));

            socket.ChangeUser(IxterenUserLevel.SERVICE, "service");
            socket.WriteParameter(P.max_vel, 150.5);
            Assert.Equal(150.5, socket.ReadParameter(P.max_vel).GetValue());

            socket.ReadStatus(out var flags, out var warning, out var error, out var position);
            Assert.Equal(IxterenStatusFlags.Referenced | IxterenStatusFlags.ReadyForOp, flags);
            Assert.Equal(12345, position);

            socket.WriteControl(IxterenControlFlags.FastStop | IxterenControlFlags.PosAbsolute, 5000, 10000, 50);
            socket.DecodeControl(socket.ReadParameter(P.plc_sync_output).Data, out var control, out var target, out var velocity, out var force);
            Assert.Equal((IxterenControlFlags.FastStop | IxterenControlFlags.PosAbsolute, 5000, 10000, 50), (control, target, velocity, force));

            // The in-memory gripper serves the fieldbus: another authority is refused outside the error state.
            Assert.Contains("error state", Assert.Throws<ErrorInfo>(() => socket.SetAuthority(IxterenControlAuthority.ETHERNET)).InnerException.Message);
            socket.WriteParameter(P.plc_sync_input, Status(IxterenStatusFlags.Error, 0, true));
            socket.SetAuthority();
            Assert.Equal(IxterenControlAuthority.FIELDBUS, (IxterenControlAuthority)(int)socket.ReadParameter(P.ctrl_authority).GetValue());
        }

        [Fact]
        public void VirtualSocketRefusesUnknownCodesAndReportsValuesBeyondTheCatalogueLimits()
        {
            var socket = VirtualSocket.Load(null, SaveModule(true, IxterenStatusFlags.None, 0));

            // Before the catalogue is read no parameter is known.
            Assert.False(socket.HasParameter(P.max_vel));
            socket.ReadMetadata();
            Assert.False(socket.HasParameter(P.set_acc));

            socket.WriteParameter(P.max_vel, 500);
            var error = Assert.Throws<ErrorInfo>(() => socket.ReadParameter(P.max_vel));
            var invalid = (ErrorInfo)error.InnerException.InnerException;
            Assert.Contains(invalid.Notices, i => i.Contains("500") && i.Contains("200"));

            // The user the module reports is not the one asked for.
            Assert.Throws<ErrorInfo>(() => socket.ChangeUser(IxterenUserLevel.ROOT, "service"));
        }

        [Fact]
        public void MotorolaModuleDecodesStatusAndEncodesControlBigEndian()
        {
            var socket = VirtualSocket.Load(null, SaveModule(false, IxterenStatusFlags.PosReached, -2));
            socket.ReadMetadata();

            Assert.False(socket.HasIntelLittleEndian);
            socket.ReadStatus(out var flags, out _, out _, out var position);
            Assert.Equal(IxterenStatusFlags.PosReached, flags);
            Assert.Equal(-2, position);
            Assert.Equal(new byte[] { 0x01, 0, 0, 0, 0, 0, 0x01, 0x02, 0, 0, 0, 0x03, 0xFF, 0xFF, 0xFF, 0xFC },
                socket.EncodeControl(IxterenControlFlags.FastStop, 258, 3, -4));
        }

        [Fact]
        public void ParameterSetSavesAndLoadsRawDataAndConvertsByteOrder()
        {
            var limit = Par(P.max_pos, T.UINT16, 2, true); limit.SetText("10;700");
            var serial = Par(P.serial_no_txt, T.CHAR, 8, true); serial.SetText("AB12");
            var empty = Par(P.order_no_txt, T.CHAR, 8, true);
            var file = Path.Combine(dir, "set.prmx");
            AdiParameter.SaveRawData(file, true, true, new[] { limit, serial, empty });

            var data = AdiParameter.LoadRawData(file, out var intel, out var first);
            Assert.Equal((true, true), (intel, first));
            Assert.Equal(new[] { P.max_pos, P.serial_no_txt, P.order_no_txt }, data.Select(i => i.Key).ToArray());
            Assert.Equal(new byte[] { 10, 0, 0xBC, 0x02 }, data[0].Value);
            Assert.Null(data[2].Value);

            // A module of the other byte order takes the numbers turned round, the text unchanged.
            var motorola = Par(P.max_pos, T.UINT16, 2, false);
            motorola.ImportRawData(data[0].Value, intel);
            Assert.Equal("10;700", motorola.GetText());
            var text = Par(P.serial_no_txt, T.CHAR, 8, false);
            text.ImportRawData(data[1].Value, intel);
            Assert.Equal("AB12", text.GetText());

            // Without the root attributes both flags stay unknown.
            File.WriteAllText(file, "<prmx><x0630>00-00-C8-42</x0630></prmx>");
            data = AdiParameter.LoadRawData(file, out intel, out first);
            Assert.Equal(((bool?)null, (bool?)null), (intel, first));
            Assert.Equal(P.max_vel, data.Single().Key);
        }

        [Fact]
        public void HexTextWithSpacesOrLeadingZerosFillsEachValueToItsWidth()
        {
            var descriptor = new AdiParameterDescriptor(P.command_code, T.UINT8, 3);
            descriptor.Elements[0].Format = AdiParameterFormat.HEX;
            var command = new AdiParameter(descriptor, true, false);
            command.SetText("0x0A; 0x0B;0x000C");
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C }, command.Data);
        }

        [Fact]
        public void IssuesOfALimitedValueAreListedBesideAnOctetElement()
        {
            var descriptor = new AdiParameterDescriptor(P.build_info, T.OCTET, 4);
            descriptor.Elements = new[] { descriptor.Elements[0], new AdiParameterElement(T.UINT8) { Maximum = 10 } };
            var parameter = new AdiParameter(descriptor, true, false, new byte[] { 1, 2, 3, 4, 20 });
            Assert.Equal(AdiParameterValidity.OutOfRange, parameter.GetValidity());
            Assert.Contains("20", Assert.Single(parameter.GetIssues()));
        }

        [Fact]
        public void DbcFileGivesMessagesSignalsValueTablesAndTypes()
        {
            var file = Path.Combine(dir, "gripper.dbc");
            File.WriteAllText(file, string.Join("\n",
                "VERSION \"\"",
                "",
                "BO_ 512 GripperStatus: 8 Gripper",
                " SG_ State : 32|8@1+ (1,0) [0|255] \"\" Plc",
                " SG_ Position : 0|32@1- (0.001,0) [-100|100] \"mm\" Plc",
                "BO_ 513 GripperControl: 4 Plc",
                " SG_ Force : 0|8@1+ (1,0) [0|100] \"%\" Gripper",
                "VAL_ 512 State 0 \"Idle\" 1 \"Gripping\" ;",
                "BO_ 100 TooLow: 8 Gripper",
                " SG_ Lost : 0|8@1+ (1,0) [0|1] \"\" Plc",
                "SIG_VALTYPE_ 512 Position : 1;"), Encoding.ASCII);

            var messages = DbcSignal.Load(file);

            Assert.Equal(new[] { "GripperStatus", "GripperControl" }, messages.Select(i => i.Name));
            var status = messages[0];
            Assert.Equal(new[] { "Position", "State" }, status.Values.Select(i => i.Name));
            var position = status.Values[0];
            Assert.Equal((true, 0.001, -100.0, "mm", DbcSignalDataType.Float), (position.Sign, position.Scale, position.Minimum, position.Unit, position.Type));
            Assert.Equal(new[] { "0x00 Idle", "0x01 Gripping" }, status.Values[1].Keys.Select(i => i.Value));
            Assert.Equal(("%", "Gripper", DbcSignalDataType.Integer), (messages[1].Values[0].Unit, messages[1].Values[0].Recipient, messages[1].Values[0].Type));
        }
    }

    /// <summary>
    /// The gripper over Ethernet against stubs/module_web.py --gripper (web API on 127.0.0.1:80) and stubs/ftp_server.py.
    /// </summary>
    [Collection(NetworkTests.FixedPorts)]
    public class IxterenWebTests
    {
        static WebSocket Connect()
        {
            var socket = new WebSocket(WebSocket.RetrieveModuleInfo(IPAddress.Loopback, 1000));
            socket.EnsureConnection();
            socket.ReadMetadata();
            return socket;
        }

        [Fact]
        public void GripperOverEthernetIdentifiesLogsInTakesAuthorityMovesGripsAndKeepsFiles()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixteren-ftp-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                using (NetworkTests.StandIn.Web("--gripper --workpiece 20"))
                using (NetworkTests.StandIn.Ftp(root))
                {
                    var socket = Connect();
                    Assert.Equal(("GRIPPER", "2.1.5"), (socket.Info.ModuleName, socket.Info.ModuleVersion));
                    Assert.False(socket.IsLegacy);
                    Assert.Equal("SN-0042", socket.ReadConfiguration().Single(i => i.Descriptor.Code == P.serial_no_txt).GetText());

                    socket.ChangeUser(IxterenUserLevel.SERVICE, "service");
                    socket.WriteParameter(P.max_vel, 150);
                    Assert.Equal(150, socket.ReadParameter(P.max_vel).GetValue());

                    socket.SetAuthority();
                    socket.SetOperational();
                    socket.ExecuteReferencing(false, 2000);
                    socket.ExecutePositioning(30, 50, false, false, 2000);
                    Assert.Equal(30, socket.ReadParameter(P.actual_pos).GetValue());
                    socket.ExecuteGripping(50, true, 2000);
                    socket.ReadStatus(out var flags, out _, out _, out var position);
                    Assert.Equal(IxterenStatusFlags.WpGripped | IxterenStatusFlags.GpeActivated, flags & (IxterenStatusFlags.WpGripped | IxterenStatusFlags.GpeActivated));
                    Assert.Equal(20000, position);

                    var data = Encoding.ASCII.GetBytes("grip program");
                    socket.UploadFile("program.txt", data);
                    Assert.Contains(socket.ListDirectory(), i => i.EndsWith(" program.txt"));
                    Assert.Equal(data, socket.DownloadFile("program.txt"));
                    socket.DeleteFile("program.txt");
                    Assert.Throws<ErrorInfo>(() => socket.DownloadFile("program.txt"));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void GripperRefusesWritesWithoutRightsOrAuthorityAndReportsMotionEnds()
        {
            using (NetworkTests.StandIn.Web("--gripper --workpiece 20"))
            {
                var socket = Connect();
                var warnings = new List<object>();
                socket.OnUserWarning += e => warnings.Add(e.Required);
                socket.OnAuthorityWarning += e => warnings.Add(e.Reported);

                // The signed limits of a SINT8 parameter come from the module's metadata.
                Assert.Equal(-20, socket.CreateParameter(P.mot_tp_volt_off).Descriptor.Elements[0].Minimum);

                socket.ReadParameter(P.actual_user);
                socket.ReadParameter(P.ctrl_authority);
                var error = Assert.Throws<ErrorInfo>(() => socket.WriteParameter(P.max_vel, 150));
                Assert.Equal(4, ((ErrorInfo)error.InnerException).Notices.Length);
                Assert.Throws<ErrorInfo>(() => socket.WriteControl(IxterenControlFlags.FastStop));
                Assert.Equal(new object[] { IxterenUserLevel.SERVICE, IxterenControlAuthority.FIELDBUS, IxterenControlAuthority.FIELDBUS }, warnings);
                Assert.Throws<ErrorInfo>(() => socket.ChangeUser(IxterenUserLevel.ROOT, "wrong"));

                socket.SetAuthority();
                socket.SetOperational();
                // Not referenced yet, then beyond the stroke: the module answers "not feasible".
                Assert.Throws<ErrorInfo>(() => socket.ExecutePositioning(30, 50, false, false, 1000));
                socket.ExecuteReferencing(false, 1000);
                Assert.Throws<ErrorInfo>(() => socket.ExecutePositioning(100, 50, false, false, 1000));
                Assert.Throws<ErrorInfo>(() => socket.SetAuthority(IxterenControlAuthority.FIELDBUS));

                socket.ExecuteBlocking(-30, false, 1000, out var workpiece);
                Assert.False(workpiece);
                socket.ExecuteJogging(false, 10, false, 1000);
                Assert.Equal(0, socket.ReadParameter(P.actual_pos).GetValue());

                socket.ExecuteShutdownAndGoReboot();
                Assert.Equal(IxterenControlAuthority.FIELDBUS, (IxterenControlAuthority)(int)socket.ReadParameter(P.ctrl_authority).GetValue());
            }
        }
    }
}
