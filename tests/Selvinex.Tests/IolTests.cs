using System;
using Selvinex.Common;
using Selvinex.IOL;
using Selvinex.SMP;
using Selvinex.Stubs;
using Xunit;

namespace Selvinex.Tests
{
    public class IolTests
    {
        static IolGripper Open(IolinkGripperPort port)
        {
            port.Open();
            return new IolGripper(port);
        }

        static double Numeric(IolParameter parameter) => ((IolParameterNumeric)parameter).Numeric;

        [Fact]
        public void GripperParametersAreReadAndWritten()
        {
            var gripper = Open(new IolinkGripperPort("SIM1"));
            Assert.Equal("Selvinex", gripper.ReadParameter(IolIsduCode.VendorName).Value);
            Assert.Equal("10", gripper.ReadParameter(IolIsduCode.MaximalStroke).Value);
            Assert.Equal((double)IolDeviceStatus.Ok, Numeric(gripper.ReadParameter(IolIsduCode.DeviceStatus)));

            gripper.WriteParameter(IolIsduCode.ApplicationSpecificTag, "cell 4");
            gripper.WriteParameter(IolIsduCode.Worpiece2DesiredForce, ((int)IolGripForce.Soft50).ToString());
            gripper.WriteParameter(IolIsduCode.Worpiece2DesiredPosition, "4.25");
            gripper.Parameters.ForEach(i => i.Data = null);
            Assert.Equal("cell 4", gripper.ReadParameter(IolIsduCode.ApplicationSpecificTag).Value);
            Assert.Equal((double)IolGripForce.Soft50, Numeric(gripper.ReadParameter(IolIsduCode.Worpiece2DesiredForce)));
            Assert.Equal(4.25f, ((IolParameterFloat32)gripper.ReadParameter(IolIsduCode.Worpiece2DesiredPosition)).Origin);
        }

        [Fact]
        public void ParameterAccessErrorsSurfaceAsErrorInfo()
        {
            var gripper = Open(new IolinkGripperPort("SIM2"));
            // a code outside the catalogue, a read-only parameter, a locked device
            Assert.IsType<ErrorInfo>(Assert.Throws<ErrorInfo>(() => gripper.ReadParameter(IolIsduCode.SystemCommand)).InnerException);
            Assert.IsType<IO.CommunicationPortError>(Assert.Throws<ErrorInfo>(() => gripper.WriteParameter(IolIsduCode.VendorName, "other")).InnerException);
            gripper.WriteParameter(IolIsduCode.DeviceAccessLocks, ((int)IolWriteLock.ParameterWriteAccess).ToString());
            Assert.Throws<ErrorInfo>(() => gripper.WriteParameter(IolIsduCode.ApplicationSpecificTag, "locked"));
            gripper.WriteParameter(IolIsduCode.DeviceAccessLocks, "0");
            gripper.WriteParameter(IolIsduCode.ApplicationSpecificTag, "open");
        }

        [Fact]
        public void GripperFollowsCommandsAndReportsState()
        {
            var gripper = Open(new IolinkGripperPort("SIM3") { Part = 4f });
            gripper.PerformAcknowledge();
            Assert.Equal(IolCyclicState.Operational, gripper.Input.State);

            gripper.PerformReferencing();
            Assert.True(gripper.Input.IsReferenced);
            Assert.Equal(IolinkGripperPort.STROKE, gripper.Input.Position);

            gripper.PerformPositioning(6, false);
            gripper.PerformPositioning(-1, true);
            Assert.Equal(5f, gripper.Input.Position);
            Assert.Equal("5", gripper.ReadParameter(IolIsduCode.CurrentPosition).Value);

            gripper.WriteParameter(IolIsduCode.Worpiece3DesiredPosition, "4.1");
            gripper.WriteParameter(IolIsduCode.Worpiece3Tolerance, "0.2");
            gripper.PerformGripping(IolGripMode.Inwards, IolGripForce.Soft50);
            Assert.True(gripper.Input.MoveBlocked);
            Assert.True(gripper.Input.Workpiece3);
            Assert.False(gripper.Input.Workpiece1);
            Assert.Equal(4f, gripper.Input.Position);
            Assert.Equal("1", gripper.ReadParameter(IolIsduCode.CycleCounter).Value);

            gripper.PerformStrokeMove();
            Assert.True(gripper.Input.EndStop);
            Assert.Equal(IolinkGripperPort.STROKE, gripper.Input.Position);

            // nothing to grip outwards: the jaws block on the end stop without success
            Assert.Throws<ErrorInfo>(() => gripper.PerformGripping(IolGripMode.Outwards, IolGripForce.Fast100));
            gripper.PerformFastStop();
        }

        [Fact]
        public void DeviceErrorIsKeptUntilAcknowledged()
        {
            var gripper = Open(new IolinkGripperPort("SIM4"));
            var error = Assert.Throws<ErrorInfo>(() => gripper.PerformPositioning(5, false));
            Assert.Equal(SmpErrorCode.INFO_NOT_REFERENCED, gripper.Error);
            Assert.True(gripper.UpdatedErrorCode);
            Assert.Equal(IolCyclicState.Error, gripper.Input.State);
            Assert.Contains(SmpErrorCode.INFO_NOT_REFERENCED.ToString(), error.InnerException.Message);

            // further error frames keep the code; an operational frame after acknowledge clears it
            gripper.GetInput(out _);
            Assert.Equal(SmpErrorCode.INFO_NOT_REFERENCED, gripper.Error);
            gripper.UpdatedErrorCode = false;
            gripper.PerformAcknowledge();
            Assert.Equal(SmpErrorCode.NO_ERROR, gripper.Error);
            Assert.True(gripper.UpdatedErrorCode);
            Assert.Equal((double)SmpErrorCode.INFO_NOT_REFERENCED, Numeric(gripper.ReadParameter(IolIsduCode.LastError)));
        }

        [Fact]
        public void MaintenanceStateStopsMoves()
        {
            var gripper = Open(new IolinkGripperPort("SIM5"));
            gripper.WriteParameter(IolIsduCode.MaintananceCounterInterval, "0");
            Assert.Throws<ErrorInfo>(() => gripper.PerformStrokeMove());
            Assert.Equal(IolCyclicState.MaintenanceRequired, gripper.Input.State);
            Assert.Equal((double)IolDeviceStatus.MaintenancePending, Numeric(gripper.ReadParameter(IolIsduCode.DeviceStatus)));
        }
    }
}
