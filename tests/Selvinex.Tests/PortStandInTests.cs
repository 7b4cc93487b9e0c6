using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.Common;
using Selvinex.Flash;
using Selvinex.IO;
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

        // S7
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
                socket.Deinitialize();
            }
        }
    
        // F5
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
                    ushort block = 0;
                    Assert.True(flash.Program(0x3D8008, data, 0, data.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                    Assert.True(flash.GetMemory(0x3D8008, 8, out read).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                    Assert.Equal(data, read);
                    bus.Close();
                }
            }
        }
    }
}
