using System;
using System.Collections.Generic;
using System.Linq;
using Selvinex.Common;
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
    }
}
