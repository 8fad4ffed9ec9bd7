/*
 * Drives SmcInstance through opening a configuration, defining and running jobs, writing motion
 * and laser settings and outputs, and reading events and errors. Every call returns a result whose
 * Success, numeric Code, CodeName, Fault text and Api are checked depending on how the call was
 * refused. The instance is always opened on the "Hardware" configuration from TempFolder.Config
 * and disposed at the end of each test. Some checks call SCANmotionControl directly to see what
 * reaches a caller's buffer.
 */
using System;
using System.Linq;
using Motion.SmcBackend;
using Xunit;

namespace Tests
{
    /// <summary>The controller jobs of SmcInstance, run on the device stand-in.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// Single-bit refusal codes, compared with the Code of a failed result.
        /// </summary>
        private const uint NotReadyForExecution = 1u << 5;
        private const uint Unplausible = 1u << 6;
        private const uint JobStructureNotValid = 1u << 7;

        private static SmcInstance Open(TempFolder dir)
        {
            // The result's text becomes the assertion message, so a failed open shows why.
            var result = SmcInstance.Open(dir.Config("Hardware"), out var instance);
            Assert.True(result.Success, result.ToString());
            return instance;
        }

        [Fact]
        public void OpenReadsIdentityStateAndPositions()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);

            var id = instance.Identity;
            Assert.NotEmpty(id.Version);
            Assert.Equal(("Hardware", "Galvo2D", "Galvo"), (id.Simulation, id.Kinematic, id.AxisTypes));
            Assert.Equal(new[] { "X", "Y" }, id.Axes);
            Assert.Equal(new[] { "Galvo2D" }, id.Kinematics);
            // The caller's buffer receives the name too.
            Assert.Equal(0u, SCANmotionControl.slsc_cfg_initialize_from_file(out var handle, dir.Config("Simulation")));
            // The builder's capacity is passed as the buffer size the call may fill.
            var name = new System.Text.StringBuilder(32);
            Assert.Equal(0u, SCANmotionControl.slsc_cfg_get_current_kinematic(handle, name, (uint)name.Capacity));
            Assert.Equal("Galvo2D", name.ToString());
            // This handle was opened directly, not through SmcInstance, so it has to be deleted by
            // hand.
            SCANmotionControl.slsc_cfg_delete(handle);

            Assert.True(instance.ReadState(out var state).Success);
            // A freshly opened controller shows a green signal, with execution, planner and loader
            // all idle.
            Assert.Equal((SmcSignal.Green, SmcExec.Idle, SmcProc.Idle, SmcProc.Idle), (state.Signal, state.Exec, state.Planner, state.Loader));
            // ReadState reports one entry per SmcStep, in enum order, each at position zero on
            // both axes.
            Assert.Equal(Enum.GetValues<SmcStep>(), state.Steps.Select(s => s.Step));
            Assert.All(state.Steps, s => Assert.Equal(new[] { 0d, 0d }, s.Actual));
            Assert.Equal(new[] { 0d, 0d }, state.WorkspaceSet);

            // The workspace size of 2 matches the two axes, X and Y.
            Assert.True(instance.WorkspaceSize(out var size).Success);
            Assert.Equal(2, size);
            Assert.True(instance.ReadPositions(SmcStep.Rtc, true, out var positions).Success);
            Assert.Equal(2, positions.Length);
        }

        [Fact]
        public void OpenRefusesWhatIsNotAUsableConfiguration()
        {
            using var dir = new TempFolder();
            // A missing file puts FileNotFound at the start of Fault and leaves the out instance
            // null.
            var missing = SmcInstance.Open(dir.File("none.xml"), out var instance);
            Assert.StartsWith("FileNotFound", missing.Fault);
            Assert.Null(instance);

            // A bare root element is a readable file, but the controller refuses it as
            // XmlLoadError.
            System.IO.File.WriteAllText(dir.File("bare.xml"), "<Configuration />");
            var bare = SmcInstance.Open(dir.File("bare.xml"), out instance);
            Assert.Equal("XmlLoadError", bare.CodeName);
            Assert.Null(instance);

            // OpenSimulation refuses the Hardware configuration and names it in Fault.
            var hardware = SmcInstance.OpenSimulation(dir.Config("Hardware"), out instance);
            Assert.Equal("NotSimulation: Hardware", hardware.Fault);
            Assert.Null(instance);
        }

        [Fact]
        public void DefinedJobRunsToItsLastTarget()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);

            // The first job on a fresh instance gets id 1.
            Assert.True(instance.JobBegin(out var jobId).Success);
            Assert.Equal(1u, jobId);
            Assert.True(instance.JobSetMarkSpeed(200).Success);
            Assert.True(instance.JobJump(10, 5).Success);
            Assert.True(instance.JobArc(15, 10, 20, 5).Success);
            // The rotation and offset apply to the commands after it, here the line to (2, 0).
            Assert.True(instance.JobSetRotAndOffset(Math.PI / 2, 1, 1).Success);
            Assert.True(instance.JobLine(2, 0).Success);
            Assert.True(instance.JobWriteAnalog(2, 0.5).Success);
            // Ending the definition moves execution to ReadyForExecution.
            Assert.True(instance.JobEnd().Success);
            Assert.True(instance.ReadExecState(out var exec).Success);
            Assert.Equal(SmcExec.ReadyForExecution, exec);

            // Execution is expected to be back to Idle as soon as StartExecution returns.
            Assert.True(instance.StartExecution().Success);
            instance.ReadExecState(out exec);
            Assert.Equal(SmcExec.Idle, exec);
            Assert.True(instance.ReadPositions(SmcStep.Workspace, false, out var end).Success);
            // The last line's target, rotated a quarter turn and offset.
            Assert.Equal(1, end[0], 9);
            Assert.Equal(3, end[1], 9);
            Assert.True(instance.ReadOutputs(out var outputs).Success);
            Assert.Equal(0.5, outputs.Analog2);
        }

        [Fact]
        public void ControllerRefusesOutOfOrderCallsAndStops()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);

            // Job commands outside a begin and end are refused as JobStructureNotValid, and
            // starting with no ended job is refused as NotReadyForExecution.
            Assert.Equal(JobStructureNotValid, instance.JobLine(1, 1).Code);
            Assert.Equal(JobStructureNotValid, instance.JobEnd().Code);
            Assert.Equal(NotReadyForExecution, instance.StartExecution().Code);

            // An immediate stop sets a red signal, and while stopped a new job is refused as
            // NotAllowedInExecuting.
            Assert.True(instance.StopImmediately().Success);
            instance.ReadState(out var state);
            Assert.Equal((SmcExec.Stopped, SmcSignal.Red), (state.Exec, state.Signal));
            Assert.Equal("NotAllowedInExecuting", instance.JobBegin(out _).CodeName);

            // ResetAfterStop is what returns the controller to Idle and a green signal.
            Assert.True(instance.ResetAfterStop().Success);
            instance.ReadState(out state);
            Assert.Equal((SmcExec.Idle, SmcSignal.Green), (state.Exec, state.Signal));
            Assert.True(instance.StopControlled().Success);
            instance.ReadExecState(out var exec);
            Assert.Equal(SmcExec.Stopped, exec);

            // After Close the two calls are refused in different forms: JobBegin by its Fault
            // text, StartExecution by its CodeName.
            instance.Close();
            Assert.False(instance.IsOpen);
            Assert.Equal("NotOpen", instance.JobBegin(out _).Fault);
            Assert.Equal("NotAllowedWithoutInitialization", instance.StartExecution().CodeName);
        }

        [Fact]
        public void SettingsAreWrittenOnlyWhereTheyChanged()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);
            // The values read here serve as the record of the last write that WriteMotion compares
            // against.
            Assert.True(instance.ReadMotion(out var before).Success);

            // A refused jump speed that is not sent because it did not change.
            before.JumpSpeed = -1;
            // Against before, only MarkSpeed, LineTolerance, Blend, Order, MarkAccY and MarkJerkY
            // differ. JumpSpeed -1 equals the edited record, so it is not sent.
            var values = new SmcMotionValues
            {
                MarkSpeed = 750, JumpSpeed = -1, MinMarkSpeed = before.MinMarkSpeed, CornerTolerance = before.CornerTolerance, LineTolerance = 0.5,
                Blend = SmcBlend.SwiftBlending, Order = SmcOrder.Order3,
                MarkAccX = before.MarkAccX, MarkJerkX = before.MarkJerkX, MarkAccY = 2, MarkJerkY = 3,
                JumpAccX = before.JumpAccX, JumpJerkX = before.JumpJerkX, JumpAccY = before.JumpAccY, JumpJerkY = before.JumpJerkY,
            };
            Assert.True(instance.WriteMotion(values, before).Success);
            instance.ReadMotion(out var after);
            Assert.Equal((750d, 0.5, SmcBlend.SwiftBlending, SmcOrder.Order3, 2d, 3d),
                (after.MarkSpeed, after.LineTolerance, after.Blend, after.Order, after.MarkAccY, after.MarkJerkY));
            // The jump speed stayed at the controller's own value because -1 was never sent.
            Assert.NotEqual(-1, after.JumpSpeed);
            // Without a record of the last write everything is sent, and the refusal ends it.
            Assert.Equal("slsc_cfg_set_jump_speed", instance.WriteMotion(values, null).Api);

            // The same comparison applies to laser timing: MinOff -1 matches the edited record and
            // is skipped, while PreTrigger is written.
            Assert.True(instance.ReadLaserTiming(out var timing).Success);
            timing.MinOff = -1;
            Assert.True(instance.WriteLaserTiming(new SmcLaserTimingValues { PreTrigger = 2e-6, MinOff = -1, SwitchOffset = timing.SwitchOffset }, timing).Success);
            instance.ReadLaserTiming(out var read);
            Assert.Equal((2e-6, 0d), (read.PreTrigger, read.MinOff));
            // With no record of the last write, MinOff -1 is sent and refused as Unplausible.
            Assert.Equal(Unplausible, instance.WriteLaserTiming(new SmcLaserTimingValues { MinOff = -1 }, null).Code);

            // Limits are read per axis. The unknown axis Z gets an error text in its own entry
            // instead of failing the whole read.
            var limits = instance.ReadAxisDynamicLimits(new[] { "X", "Z" });
            Assert.True(limits[0].Velocity > 0);
            Assert.Empty(limits[0].Error);
            Assert.Contains("UnplausibleOrUnknownParameter", limits[1].Error);
        }

        [Fact]
        public void OutputsAreWrittenMaskedAndReadBack()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);

            // Only the masked bits change. The first write sets 0x000F and the second adds 0x0030,
            // giving 0x003F on Ext1.
            Assert.True(instance.WriteDigital(SmcOutputPort.Ext1, 0x00FF, 0x000F, 0).Success);
            Assert.True(instance.WriteDigital(SmcOutputPort.Ext1, 0xFFFF, 0x0030, 0).Success);
            // Ext2 is written whole from the caller's current word.
            Assert.True(instance.WriteDigital(SmcOutputPort.Ext2, 0xFF00, 0xFF00, 0x0012).Success);
            Assert.True(instance.WriteAnalog(2, 0.75).Success);

            Assert.True(instance.ReadOutputs(out var outputs).Success);
            Assert.Equal(((ushort?)0x003F, (ushort?)0xFF12, (double?)0, (double?)0.75), (outputs.Ext1, outputs.Ext2, outputs.Analog1, outputs.Analog2));
            Assert.True(instance.ReadExt2(out var ext2).Success);
            Assert.Equal(0xFF12, ext2);

            // Nothing drives the inputs here, so they are expected to read zero with an empty
            // error text.
            Assert.True(instance.ReadInputs(out var inputs).Success);
            Assert.Equal(((ushort?)0, (ushort?)0, (double?)0, (double?)0, ""), (inputs.Ext1, inputs.Laser, inputs.Analog0, inputs.Analog1, inputs.Error));
        }

        [Fact]
        public void EventsAreReadOnceAndErrorsListRefusals()
        {
            using var dir = new TempFolder();
            using var instance = Open(dir);

            // The first read returns the events from opening. They are consumed, so the second
            // read is empty.
            Assert.True(instance.ReadNewEvents(out var first).Success);
            Assert.NotEmpty(first);
            instance.ReadNewEvents(out var none);
            Assert.Empty(none);

            // Enabling the laser logs an Info event, and the refused line logs an Error carrying
            // its code.
            instance.EnableLaser();
            instance.JobLine(1, 1);
            instance.ReadNewEvents(out var next);
            Assert.Equal(new[] { "Info", "Error" }, next.Select(e => e.Level));
            Assert.Equal(JobStructureNotValid, next[1].Code);

            // ReadErrors lists only the refusal, and its message names the call that was refused.
            Assert.True(instance.ReadErrors(out var errors).Success);
            var error = Assert.Single(errors);
            Assert.Equal(("Error", (ulong)JobStructureNotValid), (error.Level, error.Code));
            Assert.Contains("slsc_job_line", error.Message);
        }
    }
}
