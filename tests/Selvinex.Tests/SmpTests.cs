using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Selvinex.Common;
using Selvinex.IO;
using Selvinex.SMP;
using Selvinex.SMP.Legacy;
using Selvinex.Stubs;
using Xunit;

namespace Selvinex.Tests
{
    /// <summary>
    /// Starts stubs/smp_module.py on an ephemeral port: module 12 answers as a PTA module, 13 as a
    /// module without GET_CONFIG (the legacy robust kind).
    /// </summary>
    sealed class SmpModuleStandIn : IDisposable
    {
        readonly Process process;
        public int Port { get; }

        /// <summary>Starts stubs/smp_module.py, or another stand-in of stubs/ that prints its port the same way.</summary>
        public SmpModuleStandIn(string name = "smp_module.py", string arguments = "--modules 12:pta,13:robust")
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", name)))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            var script = Path.Combine(dir, "stubs", name);
            process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" --port 0 {arguments}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            Port = int.Parse(process.StandardOutput.ReadLine().Split(' ')[1]);
        }

        public TcpPort NewPort() => new TcpPort(new IPEndPoint(IPAddress.Loopback, Port));

        public ProtocolSocket Open()
        {
            var socket = ProtocolSocket.Create(NewPort());
            socket.Initialize();
            return socket;
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception) { } // it has ended already
            process.WaitForExit();
            process.Dispose();
        }
    }

    public class SmpTests
    {
        [Fact]
        public void SearchFindsTheModulesAndGetConfigGivesTheIdentity()
        {
            using (var module = new SmpModuleStandIn())
            {
                var socket = module.Open();
                Assert.IsType<TcpSocket>(socket);
                Assert.Equal(new byte[] { 12, 13 }, socket.Search());

                var info = Assert.IsType<ModuleInfo>(new ModuleConnection(socket, 12).QueryCommand(SmpCmdCode.GET_CONFIG));
                Assert.Equal("PTA 070", info.TypeName);
                Assert.Equal(300012u, info.OrderNumber);
                Assert.Equal(312, info.FirmwareVersion);
                Assert.Equal(3, info.ProtocolVersion);
                Assert.Equal(104, info.HardwareVersion);
                Assert.Equal("12.03.2026 14:30:05", info.FirmwareTimestamp);
                Assert.Equal("PTA", info.FirmwareIdentifier);
                Assert.Equal("3.12", Smp.FormatVersion(info.FirmwareVersion));
                socket.Deinitialize();
            }
        }

        [Fact]
        public void FramesSurviveNoiseAndFailOnABadChecksum()
        {
            var frame = Smp.SerializeMessage(new RequestMessage(7, SmpCmdCode.GET_STATE, new byte[] { 1, 2 }));
            Assert.Equal(new byte[] { 5, 7, 3, 0x95, 1, 2 }, frame.Take(6).ToArray());
            var stream = new byte[] { 0xAA, 0x05 }.Concat(frame).ToArray();
            Assert.True(Smp.DeserializeMessage(stream, 0, stream.Length, out int offset, out ProtocolMessage message));
            Assert.Equal(2, offset);
            Assert.IsType<RequestMessage>(message);
            Assert.Equal(new byte[] { 1, 2 }, message.Data);

            stream[stream.Length - 1] ^= 0xFF;
            Assert.False(Smp.DeserializeMessage(stream, out message));
            // A cut frame is no frame.
            Assert.False(Smp.DeserializeMessage(frame.Take(frame.Length - 1).ToArray(), out message));
        }

        [Fact]
        public void RepliesAreInterpretedByCommandAndLength()
        {
            Assert.IsType<ErrorNotification>(ResponseMessage.Interpret(1, SmpCmdCode.GET_STATE, new byte[] { 4 }));
            // A one-byte FRAG_ACK is an acknowledgement, not an error.
            Assert.IsNotType<ErrorNotification>(ResponseMessage.Interpret(1, SmpCmdCode.FRAG_ACK, new byte[] { 4 }));
            Assert.IsNotType<ModuleInfo>(ResponseMessage.Interpret(1, SmpCmdCode.GET_CONFIG, new byte[41]));
            var parameter = Assert.IsType<ParameterData>(ResponseMessage.Interpret(1, SmpCmdCode.GET_CONFIG_EXT, new byte[] { 0x24, 0x7D, (byte)SmpDataType.DT_STRING, 2, (byte)'o', (byte)'k' }));
            Assert.Equal(SmpAdiParamCode.MaxVel, parameter.Code);
            Assert.Equal("ok", System.Text.Encoding.ASCII.GetString(parameter.Value));
            // A length byte that does not match the frame makes it no parameter reply.
            Assert.IsNotType<ParameterData>(ResponseMessage.Interpret(1, SmpCmdCode.GET_CONFIG_EXT, new byte[] { 0x24, 0x7D, (byte)SmpDataType.DT_STRING, 3, (byte)'o', (byte)'k' }));

            var request = new RequestMessage(1, SmpCmdCode.CMD_HWTEST, BitConverter.GetBytes((ushort)SmpTestCode.TEST_END));
            Assert.True(request.CanTrigger(ResponseMessage.Interpret(1, SmpCmdCode.CMD_ERROR, new byte[] { 4 })));
            Assert.False(request.CanTrigger(ResponseMessage.Interpret(2, SmpCmdCode.CMD_HWTEST, new byte[0])));
            Assert.False(new RequestMessage(1, SmpCmdCode.GET_STATE).CanTrigger(ResponseMessage.Interpret(1, SmpCmdCode.CMD_ERROR, new byte[] { 4 })));
        }

        [Fact]
        public void ModuleCommandsRunAgainstTheModule()
        {
            using (var module = new SmpModuleStandIn())
            {
                var socket = module.Open();
                var connection = new ModuleConnection(socket, 12);
                Assert.Equal(SmpCmdCode.GET_STATE, connection.PingCommand(500, SmpCmdCode.GET_STATE).Command);

                connection.ExecuteCommand(SmpCmdCode.CMD_FAST_STOP);
                connection.GetState(out var state, out var error);
                Assert.Equal(SmpErrorCode.ERROR_FAST_STOP, error);
                Assert.Throws<ErrorInfo>(() => connection.ExecuteCommand(SmpCmdCode.CMD_REFERENCE));
                connection.ExecuteCommand(SmpCmdCode.CMD_ACK);
                connection.ExecuteCommand(SmpCmdCode.CMD_REFERENCE);
                connection.GetState(out state, out error);
                Assert.Equal(SmpErrorCode.NO_ERROR, error);
                Assert.Throws<ErrorInfo>(() => connection.ExecuteCommand(SmpCmdCode.GET_STATE, new byte[5], 3));

                Assert.Throws<ErrorInfo>(() => connection.ExecuteTest(SmpTestCode.CALIB_CURRENT, 4));
                Assert.Throws<ErrorInfo>(() => connection.ChangeUser(SmpUserType.USER_PROFI, "wrong"));
                connection.ChangeUser(SmpUserType.USER_PROFI, "profi");
                var result = connection.ExecuteTest(SmpTestCode.CALIB_CURRENT, 4);
                Assert.Equal(1990, BitConverter.ToUInt16(result, 0));
                Assert.Equal(2110, BitConverter.ToUInt16(result, 2));
                connection.ExecuteTest(SmpTestCode.TEST_END);
                // Outside the test mode the module answers TEST_END with an error, which ends it too.
                connection.ExecuteTest(SmpTestCode.TEST_END);

                Assert.Throws<ErrorInfo>(() => connection.SetFlashMode("nope"));
                Assert.Empty(connection.SetFlashMode("flash"));
                Assert.Throws<ErrorInfo>(() => new ModuleConnection(socket, 99).QueryCommand(SmpCmdCode.GET_STATE));
                socket.Deinitialize();
            }
        }

        [Fact]
        public void ParametersAreReadAndWrittenIncludingALongOne()
        {
            using (var module = new SmpModuleStandIn())
            {
                var socket = module.Open();
                var connection = new ModuleConnection(socket, 12);
                var velocity = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.MaxVel, SmpDataType.DT_FLOAT));
                connection.ReadParameter(velocity);
                Assert.Equal(100.0, velocity.NumericValue);

                velocity.NumericValue = 250;
                Assert.Throws<ErrorInfo>(() => connection.WriteParameter(velocity));
                connection.ChangeUser(SmpUserType.USER_PROFI, "profi");
                connection.WriteParameter(velocity);
                var check = new ModuleParameter(velocity.Descriptor);
                connection.ReadParameter(check);
                Assert.Equal(250.0, check.NumericValue);

                Assert.Throws<ErrorInfo>(() => connection.ReadParameter(new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.MaxVel, SmpDataType.DT_UINT32))));
                Assert.Throws<ErrorInfo>(() => connection.GetParameterData(SmpAdiParamCode.Ratio0));

                // 200 bytes make a 210-byte frame, which the module sends in pieces.
                var record = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.FlashData, SmpDataType.DT_BINARY));
                connection.ReadParameter(record);
                Assert.Equal(Enumerable.Range(0, 200).Select(i => (byte)i), record.Data);
                record.Data = record.Data.Reverse().ToArray();
                connection.WriteParameter(record);
                Assert.Equal(199, connection.GetParameterData(SmpAdiParamCode.FlashData).Value[0]);
                socket.Deinitialize();
            }
        }

        [Fact]
        public void FragmentsAreJudgedByTheirLengthByte()
        {
            Assert.False(FragmentationSocket.ValidFragment(new byte[] { 1 }, 8));
            Assert.False(FragmentationSocket.ValidFragment(new byte[] { 0, 1, 2 }, 8));
            Assert.True(FragmentationSocket.ValidFragment(new byte[] { 2, 0x80, 0 }, 8));
            Assert.True(FragmentationSocket.ValidFragment(new byte[] { 20, 132, 0, 0, 0, 0, 0, 0 }, 8));
            Assert.False(FragmentationSocket.ValidFragment(new byte[] { 20, 132, 0, 0, 0, 0, 0, 0 }, 16));
            Assert.True(FragmentationSocket.ValidFragment(new byte[] { 3, 134, 0, 0, 0 }, 8));
            Assert.False(FragmentationSocket.ValidFragment(new byte[] { 4, 134, 0, 0, 0 }, 8));
        }

        [Fact]
        public void ThePipeQueriesAndSearchesOnItsWorkerThread()
        {
            using (var module = new SmpModuleStandIn())
            {
                var pipe = new ProtocolPipe(ProtocolSocket.Create(module.NewPort()));
                var searched = new ManualResetEventSlim();
                pipe.Socket.OnSearch += e => { if (e.Members.SequenceEqual(new byte[] { 12, 13 })) searched.Set(); };
                pipe.Launch();
                try
                {
                    Assert.True(SpinWait.SpinUntil(() => pipe.Running, 2000));
                    Assert.IsType<ModuleInfo>(pipe.QueryCommand(new RequestMessage(12, SmpCmdCode.GET_CONFIG)));
                    Assert.Throws<ErrorInfo>(() => pipe.ExecuteCommand(new RequestMessage(13, SmpCmdCode.GET_CONFIG)));
                    Assert.Throws<ErrorInfo>(() => pipe.QueryCommand(new RequestMessage(99, SmpCmdCode.GET_STATE)));
                    // The query goes before the search: the pipe drops work queued until it has handled the search's
                    // event, and this test's OnSearch handler (subscribed first) runs before the pipe's own.
                    Assert.Equal(2, pipe.ExecuteCommand(new RequestMessage(12, SmpCmdCode.GET_STATE, new byte[5])).Data.Length);
                    pipe.InvokeSearch();
                    Assert.True(searched.Wait(5000));
                }
                finally
                {
                    pipe.Terminate(3000);
                }
                Assert.False(pipe.Socket.Port.Active);
            }
        }

        [Fact]
        public void AFragmentedRequestIsAcknowledgedWhileAnotherSlaveAnswers()
        {
            using (var module = new SmpModuleStandIn())
            using (var slave12 = new SmpProfibusModule(module.Port, 12))
            using (var slave13 = new SmpProfibusModule(module.Port, 13))
            {
                var bus = new ProfibusBusPort("Card0");
                bus.Attach(12, 2833, 8, 16, slave12);
                bus.Attach(13, 3776, 8, 16, slave13);
                var socket = ProtocolSocket.Create(bus);
                socket.Initialize();
                new ModuleConnection(socket, 12).ChangeUser(SmpUserType.USER_PROFI, "profi");
                // Module 13 answers while the 14-byte write to module 12 waits for the acknowledgements of its fragments.
                socket.Send(new RequestMessage(13, SmpCmdCode.GET_STATE, new byte[5]));
                var write = BitConverter.GetBytes((ushort)SmpAdiParamCode.FlashData).Concat(new byte[] { (byte)SmpDataType.DT_BINARY, 10 }).Concat(new byte[10]).ToArray();
                socket.Send(new RequestMessage(12, SmpCmdCode.SET_CONFIG_EXT, write));
                var answers = new System.Collections.Generic.List<ResponseMessage>();
                for (var end = DateTime.Now.AddSeconds(2); answers.Count < 2 && DateTime.Now < end;)
                    if (socket.Receive(out var response)) answers.Add(response);
                Assert.Equal(new byte[] { 13, 12 }, answers.Select(i => i.Address).ToArray());
                Assert.Equal(new[] { SmpCmdCode.GET_STATE, SmpCmdCode.SET_CONFIG_EXT }, answers.Select(i => i.Command).ToArray());
                Assert.IsNotType<ErrorNotification>(answers[1]);
                socket.Deinitialize();
            }
        }

        [Fact]
        public void LegacyModulesAreIdentifiedAndCommanded()
        {
            using (var module = new SmpModuleStandIn())
            {
                var socket = module.Open();
                var pta = Assert.IsType<PtaModule>(ProtocolModule.Initialize(12, socket));
                Assert.Equal("PTA 070", pta.Summary.TypeName);
                pta.Ping(500);
                pta.GetState(out var position, out var velocity, out var current, out var state, out var error);
                Assert.Equal(SmpErrorCode.ERROR_FAST_STOP, error);
                pta.Execute(SmpCmdCode.CMD_ACK);
                Assert.Equal(SmpUserType.USER_PROFI, pta.ChangeUser("profi"));
                pta.SetParameter((SmpParamList)0x10, 2.5f);
                Assert.Equal(BitConverter.GetBytes(2.5f), pta.Execute(SmpCmdCode.GET_CONFIG_EXT, new byte[] { 0x10, 0 }).Skip(3));
                pta.CalibrateSensors(out var minimum, out var maximum);
                Assert.Equal(new ushort[] { 1990, 2110 }, new[] { minimum, maximum });
                pta.HardwareTest(SmpTestCode.TEST_END);

                var configuration = pta.Configuration;
                configuration.Device.MaxPos = 42;
                pta.SetConfiguration(configuration);
                pta.RefreshConfiguration();
                Assert.Equal(42, pta.Configuration.Device.MaxPos);
                Assert.True(pta.Configuration.ValidCrc);

                var robust = Assert.IsType<RobustModule>(ProtocolModule.Initialize(13, socket));
                Assert.Equal("PTA 070", robust.Summary.TypeName);
                Assert.Equal(300013u, robust.Summary.OrderNumber);
                Assert.Equal(312, robust.Summary.FirmwareVersion);
                robust.GetParameter(SmpAdiParamCode.MaxVel, out decimal limit);
                Assert.Equal(100m, limit);
                Assert.Equal("Module 13 responds MaxVel with INFO_NO_RIGHTS!", Assert.Throws<ErrorInfo>(() => robust.SetParameter(SmpAdiParamCode.MaxVel, 120m)).Message);
                robust.ChangeUser("profi");
                robust.SetParameter(SmpAdiParamCode.MaxVel, 120m);
                robust.GetParameter(SmpAdiParamCode.MaxVel, out limit);
                Assert.Equal(120m, limit);
                robust.CalibrateSensors(out var a, out var b, out var c);
                Assert.Equal(new ushort[] { 2040, 2050, 2060 }, new[] { a, b, c });
                robust.GetRawCurrent(out var ra, out var rb, out var rc);
                Assert.Equal(new short[] { 11, -12, 13 }, new[] { ra, rb, rc });
                Assert.Throws<ErrorInfo>(() => ProtocolModule.Initialize(99, socket));
                socket.Deinitialize();
            }
        }
        const string SPECIFICATION = @"<meta>
  <table name=""Enum Extern"">
    <row a=""unit"" b=""mm"" /><row b=""m"" /><row b=""max_unit"" />
  </table>
  <table name=""Param Extern"">
    <row a=""0x7D75"" b=""UnitSystem"" e=""enum"" f=""user"" g=""user"" l=""permanent"" m=""device"" n=""none"" o=""none"" p=""no"" r=""unit"" s=""no"" t=""no"" u=""no"" />
    <row a=""0x7D24"" b=""MaxVel"" e=""var32"" f=""user"" g=""profi"" h=""0"" l=""permanent"" m=""motor"" n=""velocity"" o=""velocity"" p=""yes"" s=""no"" t=""no"" u=""no"" />
    <row a=""0x7D38"" b=""Ratio0"" e=""float"" f=""user"" g=""profi"" l=""permanent"" m=""gear"" n=""none"" o=""none"" p=""no"" s=""no"" t=""no"" u=""no"" />
    <row a=""0x7DE1"" b=""MACAddr"" e=""uint64"" f=""user"" g=""root"" l=""permanent"" m=""info"" n=""none"" o=""none"" p=""no"" s=""no"" t=""no"" u=""no"" />
    <row a=""0x7DC0"" b=""ModuleType"" e=""char_array"" f=""user"" g=""root"" l=""sometimes"" m=""info"" n=""none"" o=""none"" p=""no"" s=""no"" t=""no"" u=""no"" />
  </table>
  <table name=""Writing Order""><row a=""0x7D75"" b=""0x7D24"" /></table>
</meta>";

        [Fact]
        public void SpecificationMakesAConfigurationThatConvertsUnitsAndRoundTripsThroughAFile()
        {
            var specification = new ConfigurationSpecification(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(SPECIFICATION)));
            // The row with an unknown runtime keyword is dropped.
            Assert.Equal(new[] { SmpAdiParamCode.UnitSystem, SmpAdiParamCode.MaxVel, SmpAdiParamCode.Ratio0, SmpAdiParamCode.MACAddr }, specification.Descriptors.Select(i => i.Code).ToArray());
            Assert.Equal(new[] { "mm", "m" }, specification.Descriptors[0].Enumeration.Select(i => i.Nickname).ToArray());
            Assert.Equal(SmpParamUnitFormat.Velocity, specification.Descriptors[1].Floating);
            Assert.Equal(new[] { SmpAdiParamCode.UnitSystem }, specification.WritingOrderStart);

            var configuration = new ModuleConfiguration(specification);
            var velocity = configuration.GetParameterByCode(SmpAdiParamCode.MaxVel);
            var ratio = Assert.IsType<GearRatio>(configuration.GetParameterByCode(SmpAdiParamCode.Ratio0));
            configuration.GetParameterByCode(SmpAdiParamCode.MACAddr).Data = BitConverter.GetBytes(0x0102030405060708UL);
            configuration.UnitSystem.Type = SmpUnitType.UNIT_MM;
            velocity.NumericValue = 1500;
            configuration.UnitSystem.Type = SmpUnitType.UNIT_M;
            Assert.Equal(1.5, velocity.NumericValue, 5);
            Assert.Equal(Localizer.GetString(Localizer.TEXT_UNIT_METRE_PER_SECOND), configuration.UnitSystem.VelocityUnit);

            ratio.NumericValue = 2;
            ratio.NumericValue = 4;
            Assert.Equal(0.75, velocity.NumericValue, 5);
            // Without a configuration a ratio change has nothing to rescale.
            var single = new GearRatio(ratio.Descriptor, null) { Data = BitConverter.GetBytes(2f) };
            single.NumericValue = 4;
            Assert.Equal(4, single.NumericValue);

            var file = Path.GetTempFileName();
            try
            {
                ModuleConfiguration.SaveParameters(file, configuration.GetParameters(), SmpSwType.PTA, 312, 104);
                var loaded = ModuleConfiguration.LoadParameters(specification, file, out var header, out var flash, out var checksum);
                Assert.Equal(SmpSwType.PTA, header.FirmwareType);
                Assert.Equal(header.Checksum, checksum);
                // Unit system and gear ratios come first, so the values after them are read in their terms.
                Assert.Equal(new[] { SmpAdiParamCode.Ratio0, SmpAdiParamCode.UnitSystem, SmpAdiParamCode.MaxVel, SmpAdiParamCode.MACAddr }, loaded.Select(i => i.Descriptor.Code).ToArray());
                Assert.Equal(0.75, loaded[2].NumericValue, 5);
                Assert.Equal(BitConverter.GetBytes(0x0102030405060708UL), loaded[3].Data);
                var target = new ModuleConfiguration(specification);
                Assert.Equal(4, target.AcceptParameterValues(file));
                Assert.Equal(SmpUnitType.UNIT_M, target.UnitSystem.Type);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void PtaRecordKeepsItsChecksumsAndListsItsSettings()
        {
            var configuration = PtaConfiguration.Create(new byte[PtaConfiguration.DATA_LENGTH]);
            configuration.Device.UnitSystem = SmpUnitType.UNIT_MICRO_M_INTEGER;
            configuration.Device.Rs232Baud = 0x2D00;
            configuration.Device.MaxPos = 100;
            Assert.True(configuration.IntegerUnits);
            Assert.Equal(Localizer.GetString(Localizer.TEXT_UNIT_MICRO_METRE), configuration.RangeUnit);
            Assert.False(configuration.ValidCrc);
            configuration.AdjustChecksums(312);
            Assert.True(configuration.ValidCrc);

            // The id is masked out of the inner checksum but not out of the outer one.
            var inner = configuration.DataCrc16;
            configuration.Device.Id = 5;
            Assert.False(configuration.ValidCrc);
            configuration.AdjustChecksums(312);
            Assert.Equal(inner, configuration.DataCrc16);

            var copy = PtaConfiguration.Create(configuration.ToBytes());
            Assert.Equal(configuration.ToBytes(), copy.ToBytes());
            Assert.True(copy.ValidCrc);
            var settings = copy.GenerateParameterList();
            var baud = settings.First(i => i.Parameter == SmpLegacyParameter.Rs232Baud);
            Assert.Equal("115200", baud.Value);
            Assert.Equal(Localizer.GetString(Localizer.TEXT_UNIT_BAUD), baud.Unit);
            Assert.Equal("5", settings.First(i => i.Parameter == SmpLegacyParameter.Id).Value);
        }

        [Fact]
        public void LegacyConfigurationFilesRoundTripAndDatesReadAsWritten()
        {
            var catalogue = new RobustConfiguration();
            var velocity = catalogue.CloneParameter(SmpAdiParamCode.MaxVel);
            ((INumericValue)velocity).Number = 12.5m;
            var unit = catalogue.CloneParameter(SmpAdiParamCode.UnitSystem);
            ((INumericValue)unit).Number = (decimal)SmpUnitType.UNIT_INCH;
            var date = (ParameterUInt32Date)catalogue.CloneParameter(SmpAdiParamCode.DateSWMain);
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                date.Text = "12.03.2026";
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(new DateTime(2026, 3, 12), date.Date);
            Assert.Equal("12.03.2026", date.Text);

            var file = Path.GetTempFileName();
            try
            {
                ConfigurationFile.Save(file, SmpSwType.ERS, ConfigurationFile.FORMAT_VERSION, 312, 104, new[] { velocity, unit, date }, "secret");
                Assert.Contains("0x7DDA = ", File.ReadAllText(file));
                ConfigurationFile.Load(file, out var header, out var parameters, out var flash, out var checksum);
                Assert.Equal(SmpSwType.ERS, header.Release);
                Assert.Equal(header.Checksum, checksum);
                Assert.Equal(3, parameters.Length);
                Assert.Equal(12.5m, ((INumericValue)parameters.First(i => i.Code == SmpAdiParamCode.MaxVel)).Number);
                Assert.Equal(SmpUnitType.UNIT_INCH, (SmpUnitType)(int)((INumericValue)parameters.First(i => i.Code == SmpAdiParamCode.UnitSystem)).Number);
                Assert.Equal("12.03.2026", parameters.First(i => i.Code == SmpAdiParamCode.DateSWMain).Text);
            }
            finally { File.Delete(file); }
            Assert.Throws<NotSupportedException>(() => catalogue.CloneParameter((SmpAdiParamCode)1));
        }
    }
}
