using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Selvinex.Common;
using Selvinex.Flash;
using Selvinex.IO;
using Selvinex.IXTEREN;
using Selvinex.SDP;
using Selvinex.SMP;
using Selvinex.Stubs;
using Xunit;

namespace Selvinex.Tests
{
    public class PortStandInTests
    {
        /// <summary>Identity (a fragmented reply), user change and a parameter written (a fragmented request) and read back.</summary>
        static void TalkToModule12(ProtocolSocket socket)
        {
            var connection = new ModuleConnection(socket, 12);
            var info = Assert.IsType<ModuleInfo>(connection.QueryCommand(SmpCmdCode.GET_CONFIG));
            Assert.Equal(300012u, info.OrderNumber);
            Assert.Equal("PTA", info.FirmwareIdentifier);
            connection.ChangeUser(SmpUserType.USER_PROFI, "profi");
            var velocity = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.MaxVel, SmpDataType.DT_FLOAT)) { NumericValue = 250 };
            connection.WriteParameter(velocity);
            var check = new ModuleParameter(velocity.Descriptor);
            connection.ReadParameter(check);
            Assert.Equal(250.0, check.NumericValue);
        }

        [Fact]
        public void SmpRunsOverCanAndProfibusStandInPorts()
        {
            using (var module = new SmpModuleStandIn())
            using (var can = new SmpCanModule(module.Port))
            using (var slave12 = new SmpProfibusModule(module.Port, 12))
            using (var slave13 = new SmpProfibusModule(module.Port, 13))
            {
                var socket = ProtocolSocket.Create(new CanBusPort("Bus0", can));
                Assert.IsType<CanSocket>(socket);
                socket.Initialize();
                Assert.Equal(new byte[] { 12, 13 }, socket.Search());
                TalkToModule12(socket);
                socket.Deinitialize();

                var bus = new ProfibusBusPort("Card0");
                bus.Attach(3, 2833, 4, 4, null);
                bus.Attach(12, 2833, 8, 16, slave12);
                bus.Attach(13, 3776, 8, 16, slave13);
                socket = ProtocolSocket.Create(bus);
                Assert.IsType<ProfibusSocket>(socket);
                var positions = new List<float>();
                ((ProfibusSocket)socket).OnPositionChange += e => positions.Add(BitConverter.ToSingle(e.Position, 0));
                socket.Initialize();
                Assert.Equal(new byte[] { 12, 13 }, socket.Search());
                TalkToModule12(socket);
                var connection = new ModuleConnection(socket, 12);
                connection.ExecuteCommand(SmpCmdCode.CMD_REFERENCE);
                connection.ExecuteCommand(SmpCmdCode.MOVE_POS, BitConverter.GetBytes(5.5f));
                connection.ExecuteCommand(SmpCmdCode.CMD_STOP);
                Assert.Equal(5.5f, positions.Last());

                // Over Profibus, two callers, each on a thread of its own, query modules 12 and 13 at once through the pipe;
                // every answer is from the module asked.
                var pipe = new ProtocolPipe(socket);
                pipe.Launch();
                try
                {
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => pipe.Running, 2000));
                    var callers = new byte[] { 12, 13 }.Select(address => System.Threading.Tasks.Task.Factory.StartNew(() => Enumerable.Range(0, 15)
                        .Select(i => pipe.QueryCommand(new RequestMessage(address, SmpCmdCode.GET_STATE, new byte[5])).Address).ToArray(), System.Threading.Tasks.TaskCreationOptions.LongRunning)).ToArray();
                    Assert.Equal(Enumerable.Repeat((byte)12, 15), callers[0].Result);
                    Assert.Equal(Enumerable.Repeat((byte)13, 15), callers[1].Result);
                }
                finally
                {
                    pipe.Terminate(3000);
                }
            }
        }

        [Fact]
        public void FlashingRunsOverCanAndProfibusStandInPorts()
        {
            var data = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            using (var bootloader = new SmpModuleStandIn("bootloader.py", ""))
            {
                using (var device = new BootloaderCan(bootloader.Port, 0x7E0, 0x7E8))
                {
                    var port = new CanBusPort("Bus0", device);
                    port.Open();
                    port.Accept(0x7E8);
                    var flash = new CanFlash(port, 0x7E0, 0x7E8);
                    Assert.True(flash.GetCpuType(out var cpu, out _).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                    Assert.Equal(0x02, cpu);
                    Assert.True(flash.Erase(1u << 9).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                    ushort block = 0;
                    Assert.True(flash.Program(0x3D8000, data, 0, data.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                    port.Close();
                }
                using (var box = new BootloaderBox(bootloader.Port))
                {
                    var bus = new ProfibusBusPort("Card0");
                    bus.Attach(5, 0, 8, 8, box);
                    bus.Open();
                    var flash = new ProfibusFlash(bus, 5);
                    Assert.True(flash.GetMemory(0x3D8000, 8, out var read).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                    Assert.Equal(data, read);
                    // two full blocks and a short one, the first crossing from sector J into sector I
                    var firmware = Enumerable.Range(0, 1200).Select(i => (byte)(i * 7)).ToArray();
                    ushort block = 0;
                    Assert.True(flash.Program(0x3D9F80, firmware, 0, firmware.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                    Assert.True(flash.GetMemory(0x3D9F80, 600, out read).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                    Assert.Equal(firmware, read);
                    bus.Close();
                }
            }
        }

        [Fact]
        public void SdpMemberRunsOverAStandInCyclicPort()
        {
            using (var module = new SmpModuleStandIn())
            using (var device = new SdpModuleMember(module.Port, 12))
            {
                var bus = new ProfibusBusPort("Card0");
                bus.Attach(12, 0xEC0, 24, 18, device);
                bus.Attach(13, 2833, 8, 16, null);
                var socket = new SdpSocket(bus);
                socket.Initialize();
                var member = Assert.Single(socket.Members);
                Assert.Equal(new[] { member }, socket.Search());

                Assert.Throws<SdpMemberError>(() => member.ChangeUser(SmpUserType.USER_PROFI, "wrong"));
                Assert.Equal(SmpUserType.USER_DEFAULT, member.User);
                member.ChangeUser(SmpUserType.USER_PROFI, "profi");
                var current = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.MaxCur, SmpDataType.DT_FLOAT));
                member.ReadParameter(current);
                Assert.Equal(2.5, current.NumericValue);
                current.NumericValue = 3;
                member.WriteParameter(current);
                current.NumericValue = 0;
                member.ReadParameter(current);
                Assert.Equal(3.0, current.NumericValue);
                var type = new ModuleParameter(new ParameterDescriptor(SmpAdiParamCode.ModuleType, SmpDataType.DT_STRING));
                member.ReadParameter(type);
                Assert.Equal("PTA 070", type.TextValue);

                member.WriteOutput(CyclicOutputControl.AllowMoving | CyclicOutputControl.ExecuteReference);
                Assert.True(member.ReadInput(out var input));
                Assert.Equal(CyclicInputStatus.SignalA | CyclicInputStatus.Referenced | CyclicInputStatus.Operational, input.Status);
                member.WriteOutput(new CyclicOutput(CyclicOutputControl.AllowMoving | CyclicOutputControl.MoveToPosition, CyclicOutputDigitals.None, 4.5f, 0, 0, 0, 0));
                Assert.True(member.ReadInput(out input));
                Assert.Equal(CyclicInputStatus.SignalB, input.Status & (CyclicInputStatus.SignalA | CyclicInputStatus.SignalB));
                Assert.Equal(4.5f, input.Position);
                Assert.False(member.ReadInput(out input));
                member.WriteOutput(CyclicOutputControl.None);
                Assert.True(member.ReadInput(out input));
                Assert.Equal(SmpErrorCode.ERROR_FAST_STOP, input.Error);
                Assert.True(input.Status.HasFlag(CyclicInputStatus.Error));
                socket.Deinitialize();
            }
        }

        /// <summary>
        /// The project's in-memory gripper (firmware 2.1.5, type 8) from a parameter set: referenced at
        /// position 12345 (status flags big endian, the position in the gripper's byte order).
        /// </summary>
        static GripperParameters Gripper(bool intel)
        {
            AdiParameter Set(IxterenParameterCode code, JsonSocketDataType type, int quantity, Action<AdiParameter> value)
            {
                var parameter = new AdiParameter(new AdiParameterDescriptor(code, type, quantity), intel, false);
                value(parameter);
                return parameter;
            }
            var position = BitConverter.GetBytes(12345);
            if (!intel) Array.Reverse(position);
            var file = Path.GetTempFileName();
            AdiParameter.SaveRawData(file, intel, false, new[] {
                Set(IxterenParameterCode.sw_version_txt, JsonSocketDataType.CHAR, 22, p => p.SetText("2.1.5")),
                Set(IxterenParameterCode.module_type, JsonSocketDataType.ENUM, 1, p => p.SetValue(8)),
                Set(IxterenParameterCode.serial_no_txt, JsonSocketDataType.CHAR, 16, p => p.SetText("SN-0042")),
                Set(IxterenParameterCode.max_vel, JsonSocketDataType.FLOAT, 1, p => p.SetValue(100)),
                Set(IxterenParameterCode.plc_sync_input, JsonSocketDataType.UINT32, 4, p => p.Data = Bytes.Combine(new byte[] { 0, 0x04, 0, 0 }, position, new byte[8])),
                Set(IxterenParameterCode.plc_sync_output, JsonSocketDataType.UINT32, 4, p => p.Data = new byte[16]) });
            var gripper = VirtualSocket.Load(null, file);
            File.Delete(file);
            gripper.ReadMetadata();
            return new GripperParameters(gripper);
        }

        /// <summary>Metadata, a parameter read and written, status and control, through the socket and seen in the gripper.</summary>
        static void TalkToGripper(IxterenSocket socket, GripperParameters gripper)
        {
            socket.EnsureConnection();
            socket.ReadMetadata();
            Assert.Equal("SN-0042", socket.ReadParameter(IxterenParameterCode.serial_no_txt).GetText());
            socket.WriteParameter(IxterenParameterCode.max_vel, 150.5);
            Assert.Equal(150.5, gripper.Gripper.ReadParameter(IxterenParameterCode.max_vel).GetValue());
            socket.ReadStatus(out var flags, out _, out _, out var position);
            Assert.Equal((IxterenStatusFlags.Referenced, 12345), (flags, position));
            socket.WriteControl(IxterenControlFlags.FastStop | IxterenControlFlags.PosAbsolute, 5000, 10000, 50);
            gripper.Gripper.DecodeControl(gripper.Gripper.ReadParameter(IxterenParameterCode.plc_sync_output).Data, out var control, out var target, out _, out _);
            Assert.Equal((IxterenControlFlags.FastStop | IxterenControlFlags.PosAbsolute, 5000), (control, target));
        }

        [Fact]
        public void GripperRunsOverCanServiceFieldbusAndIolinkStandInPorts()
        {
            var gripper = Gripper(true);
            var can = new CanBusPort("Bus0", new GripperCanService(gripper));
            can.Open();
            can.Accept(ServiceSocket.PARAMETER_CONFIRMATION);
            can.Accept(ServiceSocket.PARAMETER_INFORMATION, ServiceSocket.PARAMETER_VALUE);
            var service = new ServiceSocket(can);
            TalkToGripper(service, gripper);
            service.ChangeUser(IxterenUserLevel.SERVICE, "service");
            Assert.Equal(IxterenUserLevel.SERVICE, (IxterenUserLevel)(int)gripper.Gripper.ReadParameter(IxterenParameterCode.actual_user).GetValue());
            gripper.Write((ushort)IxterenParameterCode.plc_sync_input, Bytes.Combine(new byte[] { 0x80 }, new byte[15]));
            service.SetAuthority();
            Assert.Equal(IxterenControlAuthority.SERVICE, (IxterenControlAuthority)(int)gripper.Gripper.ReadParameter(IxterenParameterCode.ctrl_authority).GetValue());

            gripper = Gripper(true);
            var bus = new ProfibusBusPort("Card0");
            bus.Attach(7, 0, 16, 16, new GripperBusSlave(gripper));
            bus.Open();
            TalkToGripper(new BusSocket(bus, bus.Slaves[0]), gripper);

            gripper = Gripper(false);
            TalkToGripper(new IolinkSocket(new GripperIolinkPort("Port1", gripper)), gripper);
        }
    }
}
