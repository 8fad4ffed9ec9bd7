/*
 * Wraps one configuration handle of the SCANmotionControl native library behind methods that
 * return SmcResult values instead of throwing. The static Open or OpenSimulation runs Initialize,
 * which points the process current directory at the configuration file's folder for the native
 * initialize call. Each then disables the laser and reads identity, and Open also caches per-step
 * position sizes. Most instance methods take _gate, copy the handle and make their vendor calls
 * under it; job-building methods instead read the handle with Volatile.Read and return a NotOpen
 * fault when it is zero. Every vendor call other than initialize and the version query goes
 * through Call, and methods that read several values chain the results with Keep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Diagnostics.CallTrace;

namespace Motion.SmcBackend
{
    /// <summary>
    /// One live instance of the Scanmotioncontrol vendor library, reached through its
    /// configuration handle. Every vendor call goes through <see cref="Call"/>, which turns
    /// load faults into fault values and traces the outcome.
    /// </summary>
    public sealed class SmcInstance : IDisposable
    {
        /// <summary>
        /// Length in 32-bit words of the buffer that ReadHeadStatus allocates and also passes to
        /// the vendor as the block size.
        /// </summary>
        public const int HeadStatusWords = 256;

        /// <summary>
        /// Serialises handle use: gated methods copy _handle and make their vendor calls while
        /// holding it, and Close zeroes it under the same lock, so a gated call never runs against
        /// a handle that Close has already deleted. Job-building methods read the handle without
        /// taking it.
        /// </summary>
        readonly object _gate = new object();
        /// <summary>
        /// Zero means not open, either never initialised or already closed; IsOpen and every
        /// NotOpen check test for zero.
        /// </summary>
        uint _handle;
        /// <summary>
        /// Index of the next vendor event that ReadNewEvents has not yet handed back; it is only
        /// read and written under _gate.
        /// </summary>
        int _eventCursor;
        /// <summary>
        /// Per-step cache of position vector lengths, indexed by the SmcStep value cast to int, so
        /// each SmcStep value must lie below the member count; zero means not yet known.
        /// </summary>
        readonly uint[] _stepSizes = new uint[AllSteps.Length];

        /// <summary>
        /// Only Initialize calls this, and only with a non-zero handle.
        /// </summary>
        SmcInstance(uint handle) { _handle = handle; }

        /// <summary>
        /// Set by ReadIdentity during Open and OpenSimulation; an instance returned before that
        /// point keeps the empty default.
        /// </summary>
        public SmcIdentity Identity { get; private set; } = new SmcIdentity();

        /// <summary>
        /// Read under _gate so it agrees with the Close that zeroes the handle under the same lock.
        /// </summary>
        public bool IsOpen { get { lock (_gate) return _handle != 0; } }

        /// <summary>
        /// Every SmcStep member in the order Enum.GetValues returns them, sorted by underlying
        /// value; ReadState and FillStepSizes walk this order.
        /// </summary>
        static readonly SmcStep[] AllSteps = (SmcStep[])Enum.GetValues(typeof(SmcStep));

        /// <summary>
        /// Static, so it covers every instance: one instance's directory swap cannot interleave
        /// with another's.
        /// </summary>
        static readonly object InitializeGate = new object();

        /// <summary>
        /// Calls the vendor directly rather than through Call, because it needs the returned
        /// version struct, not a status code. It returns Major.Minor.Revision joined with dots. A
        /// load fault gives null plus a fault result, and any other exception propagates.
        /// </summary>
        public static string LibraryVersion(out SmcResult result)
        {
            try
            {
                var v = SCANmotionControl.slsc_cfg_get_scanmotioncontrol_version();
                result = SmcResult.Of(string.Empty);
                return v.Major + "." + v.Minor + "." + v.Revision;
            }
            catch (Exception ex) when (IsLoadFault(ex))
            {
                result = SmcResult.Faulted("slsc_cfg_get_scanmotioncontrol_version", Describe(ex));
                return null;
            }
        }

        /// <summary>
        /// Order matters: Initialize creates the instance, DisableLaser is the first vendor call,
        /// and identity and step sizes are read only if it succeeds. When DisableLaser fails, its
        /// result is returned while instance stays set and open, so the caller owns closing it.
        /// </summary>
        public static SmcResult Open(string xmlPath, out SmcInstance instance)
        {
            var opened = Initialize(xmlPath, out instance);
            // Initialize sets instance whenever the handle is non-zero, whatever the code, so a
            // non-success result can come back together with a live instance the caller must
            // close.
            if (!opened.Success || instance == null) return opened;
            // Laser off before anything else.
            var gated = instance.DisableLaser();
            if (!gated.Success) return gated;
            instance.Identity = instance.ReadIdentity();
            // Only Open warms the size cache; an OpenSimulation instance fills it lazily on its
            // first position read.
            instance.FillStepSizes();
            return opened;
        }

        /// <summary>
        /// Starts like Open, then keeps the instance only when ReadIdentity reports the simulation
        /// setting as exactly Simulation; any other setting closes the instance and returns a fault
        /// naming the setting found.
        /// </summary>
        public static SmcResult OpenSimulation(string xmlPath, out SmcInstance instance)
        {
            var opened = Initialize(xmlPath, out instance);
            if (!opened.Success || instance == null) return opened;
            instance.DisableLaser();
            instance.Identity = instance.ReadIdentity();

            // This app must never think it is simulating a controller it is not talking to,
            // so an instance whose setting is not the simulator is closed again.
            if (!string.Equals(instance.Identity.Simulation, "Simulation", StringComparison.Ordinal))
            {
                // Captured before Close, so the fault text can still name the mode that was read.
                var mode = instance.Identity.Simulation;
                instance.Close();
                // Cleared so the caller never gets a closed instance alongside the fault.
                instance = null;
                return SmcResult.Faulted("slsc_cfg_get_simulation_setting", "NotSimulation: " + mode);
            }
            return opened;
        }

        /// <summary>
        /// Checks the path, then calls the vendor initialize inside ApiTrace.Critical and
        /// InitializeGate, with the current directory set to the file's folder and restored in
        /// finally even if the native call throws. Load faults become a fault result with no
        /// instance; any other exception escapes. A non-zero handle produces an instance whatever
        /// code comes back, so interpreting the code is left to the caller.
        /// </summary>
        static SmcResult Initialize(string xmlPath, out SmcInstance instance)
        {
            instance = null;
            uint handle = 0;
            // Null, whitespace or a missing file fails before any vendor call; the path is
            // appended to the fault text, which ends empty for null.
            if (string.IsNullOrWhiteSpace(xmlPath) || !System.IO.File.Exists(xmlPath))
                return SmcResult.Faulted("slsc_cfg_initialize_from_file", "FileNotFound: " + xmlPath);
            uint code;
            // Start mark that ApiTrace.Call later receives for this call's trace line.
            var begin = ApiTrace.Begin();
            SmcResult result;
            using (ApiTrace.Critical())
            {
                try
                {
                    if (ApiTrace.Enabled) ApiTrace.Step("slsc_cfg_initialize_from_file", "begin  " + Path.GetFullPath(xmlPath));
                    // Serialised process-wide, not on the handle: the current directory set for
                    // the vendor's open path is process-wide state.
                    lock (InitializeGate)
                    {
                        var previous = Environment.CurrentDirectory;
                        try
                        {
                            // The target directory comes from the full path, so a relative xmlPath
                            // resolves against the directory that was current before the switch.
                            Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetFullPath(xmlPath));
                            code = SCANmotionControl.slsc_cfg_initialize_from_file(out handle, Path.GetFullPath(xmlPath));
                        }
                        finally { Environment.CurrentDirectory = previous; }
                    }
                }
                catch (Exception ex) when (IsLoadFault(ex))
                {
                    // The handle is still zero here, so no instance is made. The trace line shows
                    // the path exactly as it was passed in.
                    var fault = SmcResult.Faulted("slsc_cfg_initialize_from_file", Describe(ex));
                    if (ApiTrace.Enabled) ApiTrace.Call(begin, "slsc_cfg_initialize_from_file", "(\"" + xmlPath + "\") " + TraceText(fault));
                    return fault;
                }
            }
            // Built from the vendor code with an empty api name, unlike the results from Call,
            // which carry the api name.
            result = SmcResult.Of(string.Empty, code);
            if (ApiTrace.Enabled) ApiTrace.Call(begin, "slsc_cfg_initialize_from_file", "(\"" + Path.GetFullPath(xmlPath) + "\") " + TraceText(result) + "  handle=" + handle);

            // A zero handle leaves instance null even when the code looks fine; Open and
            // OpenSimulation return that result straight back to their caller.
            if (handle != 0) instance = new SmcInstance(handle);
            return result;
        }

        /// <summary>
        /// Idempotent: once the handle is zero, it returns the one-argument Of result without
        /// calling the vendor. The handle and size cache are cleared before slsc_cfg_delete, so the
        /// instance counts as closed even if the delete reports a failure, and later gated calls
        /// see zero.
        /// </summary>
        public SmcResult Close()
        {
            lock (_gate)
            {
                if (_handle == 0) return SmcResult.Of(string.Empty);
                var handle = _handle;
                _handle = 0;
                Array.Clear(_stepSizes, 0, _stepSizes.Length);
                return Call("slsc_cfg_delete", () => SCANmotionControl.slsc_cfg_delete(handle));
            }
        }

        /// <summary>
        /// Close's result is dropped here, so a delete failure is not visible through a using
        /// block.
        /// </summary>
        public void Dispose() { Close(); }

        /// <summary>
        /// There is no NotOpen check on the gated methods, so after Close the zero handle is passed
        /// to the vendor and the vendor's own code comes back.
        /// </summary>
        public SmcResult EnableLaser()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_enable_laser", () => SCANmotionControl.slsc_ctrl_enable_laser(handle));
            }
        }

        /// <summary>
        /// Open also uses this as its first vendor call after initialising.
        /// </summary>
        public SmcResult DisableLaser()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_disable_laser", () => SCANmotionControl.slsc_ctrl_disable_laser(handle));
            }
        }

        // Snapshot of the parts a status view is built from. Everything is read under the
        // one gate, so a result is a consistent instant rather than racing queries.
        public SmcResult ReadState(out SmcState state)
        {
            // Handed to the caller before any read, so a partly failed read still returns an
            // object; fields whose read failed keep their defaults.
            var snapshot = new SmcState { ReadAtUtc = DateTime.UtcNow };
            state = snapshot;

            lock (_gate)
            {
                var handle = _handle;
                // Starting result for the Keep chain: every read still runs, but the first failure
                // is what gets returned.
                var result = SmcResult.Of(string.Empty);

                {
                    // Placeholder for the out argument; it reaches the snapshot only when the call
                    // succeeds.
                    slsc_OperationStatus signal = slsc_OperationStatus.slsc_OperationStatus_Green;
                    var value = Call("slsc_cfg_get_operation_status", () => SCANmotionControl.slsc_cfg_get_operation_status(handle, out signal));
                    // The cast carries the vendor enum's numeric value across unchanged.
                    if (value.Success) snapshot.Signal = (SmcSignal)signal;
                    result = Keep(result, value);
                }

                {
                    // The state object is created here and filled by the vendor; finally disposes
                    // it after its fields are copied, whether the call succeeded, failed or threw.
                    slsc_SystemState system = new slsc_SystemState();
                    try
                    {
                        var value = Call("slsc_ctrl_get_system_state", () => SCANmotionControl.slsc_ctrl_get_system_state(handle, system));
                        if (value.Success)
                        {
                            snapshot.Exec = (SmcExec)system.ExecState;
                            snapshot.Planner = (SmcProc)system.PlannerState;
                            snapshot.Loader = (SmcProc)system.LoaderState;
                        }
                        result = Keep(result, value);
                    }
                    finally { system?.Dispose(); }
                }

                // Capacity is the step count, the largest number of entries the list can reach.
                var steps = new List<SmcStepValues>(AllSteps.Length);
                foreach (var step in AllSteps)
                {
                    // Set and actual positions are both read even if the first read fails;
                    // ReadPositionsLocked returns an empty array on failure or zero size, so set
                    // and real are never null.
                    result = Keep(result, ReadPositionsLocked(handle, step, actual: false, out var set));
                    result = Keep(result, ReadPositionsLocked(handle, step, actual: true, out var real));

                    // A step with no values on either side is left out.
                    if (set.Length == 0 && real.Length == 0) continue;

                    steps.Add(new SmcStepValues(step, set, real));
                    // The workspace step is also copied into its own snapshot fields; when it had
                    // no values on either side, the continue above skips this line and those
                    // fields keep their defaults.
                    if (step == SmcStep.Workspace) { snapshot.WorkspaceSet = set; snapshot.WorkspaceActual = real; }
                }
                snapshot.Steps = steps;
                return result;
            }
        }

        /// <summary>
        /// Single-step form of the position read that takes _gate itself; it gives an empty array
        /// when the size is zero or any call fails.
        /// </summary>
        public SmcResult ReadPositions(SmcStep step, bool actual, out double[] values)
        {
            lock (_gate) return ReadPositionsLocked(_handle, step, actual, out values);
        }

        // The extended head status block for one axis, handed back raw.
        public SmcResult ReadHeadStatus(string axis, out uint[] block)
        {
            // Allocated outside the lock and handed out before the call, so on failure block is a
            // zeroed array of HeadStatusWords entries, not null.
            var words = new uint[HeadStatusWords];
            block = words;
            lock (_gate)
            {
                var handle = _handle;
                // A null axis is sent as an empty string.
                return Call("slsc_ctrl_get_extended_head_status_block",
                    () => SCANmotionControl.slsc_ctrl_get_extended_head_status_block(handle, axis ?? string.Empty, words, HeadStatusWords));
            }
        }

        /// <summary>
        /// Job-building methods read the handle with Volatile.Read instead of taking _gate, so they
        /// never wait behind gated reads. A zero handle returns NotOpen without a vendor call.
        /// jobId stays 0 when the call is not made; otherwise it is whatever the vendor wrote.
        /// </summary>
        public SmcResult JobBegin(out uint jobId)
        {
            var handle = Volatile.Read(ref _handle); uint id = 0;
            var r = handle == 0 ? NotOpen("slsc_job_begin")
                : Call("slsc_job_begin", () => SCANmotionControl.slsc_job_begin(handle, out id));
            jobId = id; return r;
        }

        public SmcResult JobEnd()
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_end")
                : Call("slsc_job_end", () => SCANmotionControl.slsc_job_end(handle));
        }

        public SmcResult JobJump(double x, double y)
        {
            var handle = Volatile.Read(ref _handle);
            // The target is sent as a two-element array, x then y, built before the handle check.
            double[] target = new[] { x, y };
            return handle == 0 ? NotOpen("slsc_job_jump")
                : Call("slsc_job_jump", () => SCANmotionControl.slsc_job_jump(handle, target));
        }

        public SmcResult JobLine(double x, double y)
        {
            var handle = Volatile.Read(ref _handle);
            double[] target = new[] { x, y };
            return handle == 0 ? NotOpen("slsc_job_line")
                : Call("slsc_job_line", () => SCANmotionControl.slsc_job_line(handle, target));
        }

        /// <summary>
        /// Asks the vendor every time instead of using the step size cache, and returns the count
        /// even when the call fails.
        /// </summary>
        public SmcResult WorkspaceSize(out int size)
        {
            lock (_gate)
            {
                var handle = _handle;
                uint count = 0;
                var result = Call("slsc_cfg_get_positions_size",
                    () => SCANmotionControl.slsc_cfg_get_positions_size(handle, slsc_TransformationStep.slsc_TransformationStep_Workspace, out count));
                size = (int)count;
                return result;
            }
        }

        /// <summary>
        /// A failed read reports SmcExec.Unknown rather than the Idle placeholder, so an unread
        /// state cannot be mistaken for an idle controller.
        /// </summary>
        public SmcResult ReadExecState(out SmcExec exec)
        {
            lock (_gate)
            {
                var handle = _handle;
                slsc_ExecState state = slsc_ExecState.slsc_ExecState_Idle;
                var result = Call("slsc_ctrl_get_exec_state", () => SCANmotionControl.slsc_ctrl_get_exec_state(handle, out state));
                exec = result.Success ? (SmcExec)state : SmcExec.Unknown;
                return result;
            }
        }

        /// <summary>
        /// Like the other gated control methods, this copies the handle under _gate and returns the
        /// vendor code through Call.
        /// </summary>
        public SmcResult StartExecution()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_start_execution", () => SCANmotionControl.slsc_ctrl_start_execution(handle));
            }
        }

        /// <summary>
        /// Maps to slsc_ctrl_stop_controlled, while StopImmediately below maps to slsc_ctrl_stop.
        /// </summary>
        public SmcResult StopControlled()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_stop_controlled", () => SCANmotionControl.slsc_ctrl_stop_controlled(handle));
            }
        }

        public SmcResult StopImmediately()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_stop", () => SCANmotionControl.slsc_ctrl_stop(handle));
            }
        }

        public SmcResult ResetAfterStop()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_cfg_reset_after_stop", () => SCANmotionControl.slsc_cfg_reset_after_stop(handle));
            }
        }

        /// <summary>
        /// Checks run in order: NotOpen first, then the ASCII rule, so a closed instance reports
        /// NotOpen even for a bad path.
        /// </summary>
        public SmcResult JobPlaybackModule(string asciiPath)
        {
            var handle = Volatile.Read(ref _handle);
            if (handle == 0) return NotOpen("slsc_job_playback_module");
            if (!IsAsciiPath(asciiPath)) return SmcResult.Faulted("slsc_job_playback_module", "NonAsciiPath");
            return Call("slsc_job_playback_module", () => SCANmotionControl.slsc_job_playback_module(handle, asciiPath));
        }

        // A non-ASCII path is refused up front so it never reaches the playback call.
        public static bool IsAsciiPath(string path)
        {
            // A null or empty path counts as non-ASCII, so JobPlaybackModule refuses it with
            // NonAsciiPath.
            if (string.IsNullOrEmpty(path)) return false;
            // Any UTF-16 code unit of 128 or above fails; for example, jobs/ü.asc fails at ü,
            // which is 252.
            foreach (var c in path) if (c >= 128) return false;
            return true;
        }

        public SmcResult JobWaitLaserOn(double seconds)
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_wait_with_laser_on")
                : Call("slsc_job_wait_with_laser_on", () => SCANmotionControl.slsc_job_wait_with_laser_on(handle, seconds));
        }

        /// <summary>
        /// The fourth vendor argument is always 0.0 here.
        /// </summary>
        public SmcResult JobSetLaserPulses(double halfPeriod, double pulseLength)
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_set_laser_pulses")
                : Call("slsc_job_set_laser_pulses", () => SCANmotionControl.slsc_job_set_laser_pulses(handle, halfPeriod, pulseLength, 0.0));
        }

        public SmcResult JobWriteAnalog(int channel, double value)
        {
            // Channel 2 selects output 2; every other value, including 0 and negative numbers,
            // selects output 1.
            var output = channel == 2 ? slsc_AnalogOutput.slsc_AnalogOutput_2 : slsc_AnalogOutput.slsc_AnalogOutput_1;
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_write_analog_x")
                : Call("slsc_job_write_analog_x", () => SCANmotionControl.slsc_job_write_analog_x(handle, output, value, 0.0));
        }

        /// <summary>
        /// The laser-off wait, paired with JobWaitLaserOn above.
        /// </summary>
        public SmcResult JobWait(double seconds)
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_wait_with_laser_off")
                : Call("slsc_job_wait_with_laser_off", () => SCANmotionControl.slsc_job_wait_with_laser_off(handle, seconds));
        }

        /// <summary>
        /// Null or empty signals fail before any vendor call. Each uint is cast straight to the
        /// vendor signal enum, so values taken from RecordableSignals map back to their own
        /// members. The settings object is disposed in finally once the call returns or throws.
        /// </summary>
        public SmcResult JobStartRawRecord(uint[] signals, double periodSeconds, bool ringBuffer)
        {
            var handle = Volatile.Read(ref _handle);
            if (handle == 0) return NotOpen("slsc_job_start_raw_record");
            if (signals == null || signals.Length == 0) return SmcResult.Faulted("slsc_job_start_raw_record", "NoSignals");
            var vendor = new slsc_RawRtcSignal[signals.Length];
            for (var i = 0; i < signals.Length; i++) vendor[i] = (slsc_RawRtcSignal)signals[i];
            var settings = new slsc_RecordingSettings { SamplingPeriod = periodSeconds, RingBufferModeEnabled = ringBuffer };
            try { return Call("slsc_job_start_raw_record", () => SCANmotionControl.slsc_job_start_raw_record(handle, settings, vendor, (uint)vendor.Length)); }
            finally { settings.Dispose(); }
        }

        /// <summary>
        /// The vendor writes the module id into created.Box.Id through the out argument and
        /// receives the start point from created.Start. pin is set after the call even when the
        /// result is a failure; only a closed instance leaves it null.
        /// </summary>
        internal SmcResult JobBeginModule(double startX, double startY, string asciiPath, out SmcModulePin pin)
        {
            pin = null;
            var handle = Volatile.Read(ref _handle);
            if (handle == 0) return NotOpen("slsc_job_begin_module");
            var created = new SmcModulePin(startX, startY);
            var result = Call("slsc_job_begin_module", () => SCANmotionControl.slsc_job_begin_module(handle, out created.Box.Id, created.Start, asciiPath));
            pin = created;
            return result;
        }

        /// <summary>
        /// Reads the one MotionMicroSteps characteristic for a job; steps is returned even when the
        /// call fails.
        /// </summary>
        internal SmcResult ReadMotionMicroSteps(uint jobId, out double steps)
        {
            lock (_gate)
            {
                var handle = _handle;
                double value = 0;
                var result = Call("slsc_ctrl_get_job_characteristic",
                    () => SCANmotionControl.slsc_ctrl_get_job_characteristic(handle, jobId, slsc_JobCharacteristic.slsc_JobCharacteristic_MotionMicroSteps, out value));
                steps = value;
                return result;
            }
        }

        public SmcResult JobStopRecord()
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_stop_record")
                : Call("slsc_job_stop_record", () => SCANmotionControl.slsc_job_stop_record(handle));
        }

        // The vendor's recordable set, as its enum.
        public static IReadOnlyList<uint> RecordableSignals
        {
            get
            {
                var list = new List<uint>();
                foreach (slsc_RawRtcSignal value in Enum.GetValues(typeof(slsc_RawRtcSignal))) list.Add((uint)value);
                list.Sort();
                return list;
            }
        }

        /// <summary>
        /// packageSizeExponent is passed to the vendor unchanged; this method puts no range on it.
        /// </summary>
        public SmcResult EnableDataStream(uint packageSizeExponent)
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_enable_data_stream", () => SCANmotionControl.slsc_ctrl_enable_data_stream(handle, packageSizeExponent));
            }
        }

        public SmcResult DisableDataStream()
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_disable_data_stream", () => SCANmotionControl.slsc_ctrl_disable_data_stream(handle));
            }
        }

        public SmcResult ReadMotion(out SmcMotionValues values)
        {
            // Handed to the caller before any read, so a failed read leaves the object in place
            // rather than null.
            var v = new SmcMotionValues();
            values = v;
            lock (_gate)
            {
                var handle = _handle;
                double value = 0;
                var result = SmcResult.Of(string.Empty);
                // Every getter runs even after an earlier failure; Keep makes the returned result
                // the first failure in the chain.
                result = Keep(result, Call("slsc_cfg_get_mark_speed", () => SCANmotionControl.slsc_cfg_get_mark_speed(handle, out value))); v.MarkSpeed = value;
                result = Keep(result, Call("slsc_cfg_get_jump_speed", () => SCANmotionControl.slsc_cfg_get_jump_speed(handle, out value))); v.JumpSpeed = value;
                result = Keep(result, Call("slsc_cfg_get_min_mark_speed", () => SCANmotionControl.slsc_cfg_get_min_mark_speed(handle, out value))); v.MinMarkSpeed = value;
                result = Keep(result, Call("slsc_cfg_get_corner_tolerance", () => SCANmotionControl.slsc_cfg_get_corner_tolerance(handle, out value))); v.CornerTolerance = value;
                result = Keep(result, Call("slsc_cfg_get_line_tolerance", () => SCANmotionControl.slsc_cfg_get_line_tolerance(handle, out value))); v.LineTolerance = value;
                slsc_BlendModes blend = slsc_BlendModes.slsc_BlendModes_Deactivated;
                result = Keep(result, Call("slsc_cfg_get_blend_mode", () => SCANmotionControl.slsc_cfg_get_blend_mode(handle, out blend))); v.Blend = (SmcBlend)blend;
                slsc_TrajectoryOrder order = slsc_TrajectoryOrder.slsc_Order2;
                // Any order other than slsc_Order3 maps to Order2.
                result = Keep(result, Call("slsc_cfg_get_trajectory_order", () => SCANmotionControl.slsc_cfg_get_trajectory_order(handle, out order))); v.Order = order == slsc_TrajectoryOrder.slsc_Order3 ? SmcOrder.Order3 : SmcOrder.Order2;
                double acc = 0, jerk = 0;
                // Mark and jump dynamics are read per Cartesian axis, X then Y, with each call
                // returning acceleration and jerk together.
                result = Keep(result, Call("slsc_cfg_get_calculation_dynamics_mark", () => SCANmotionControl.slsc_cfg_get_calculation_dynamics_mark(handle, slsc_PlanningDoF.slsc_CartesianX, out acc, out jerk))); v.MarkAccX = acc; v.MarkJerkX = jerk;
                result = Keep(result, Call("slsc_cfg_get_calculation_dynamics_mark", () => SCANmotionControl.slsc_cfg_get_calculation_dynamics_mark(handle, slsc_PlanningDoF.slsc_CartesianY, out acc, out jerk))); v.MarkAccY = acc; v.MarkJerkY = jerk;
                result = Keep(result, Call("slsc_cfg_get_calculation_dynamics_jump", () => SCANmotionControl.slsc_cfg_get_calculation_dynamics_jump(handle, slsc_PlanningDoF.slsc_CartesianX, out acc, out jerk))); v.JumpAccX = acc; v.JumpJerkX = jerk;
                result = Keep(result, Call("slsc_cfg_get_calculation_dynamics_jump", () => SCANmotionControl.slsc_cfg_get_calculation_dynamics_jump(handle, slsc_PlanningDoF.slsc_CartesianY, out acc, out jerk))); v.JumpAccY = acc; v.JumpJerkY = jerk;
                return result;
            }
        }

        // Compared per element against the caller's record of the last state this app wrote;
        // only changed values are sent, and the first refusal ends the sequence.
        public SmcResult WriteMotion(SmcMotionValues values, SmcMotionValues previous)
        {
            // A null values object is refused before the lock is taken or any vendor call is made.
            if (values == null) return SmcResult.Faulted("slsc_cfg_set_*", "NoValues");
            // Without a previous record, the speeds, tolerances and accelerations are NaN and the
            // enums are -1. Same is false whenever either side is NaN, so a full write is
            // attempted.
            var before = previous ?? new SmcMotionValues
            {
                MarkSpeed = double.NaN, JumpSpeed = double.NaN, MinMarkSpeed = double.NaN,
                CornerTolerance = double.NaN, LineTolerance = double.NaN,
                Blend = (SmcBlend)(-1), Order = (SmcOrder)(-1),
                MarkAccX = double.NaN, JumpAccX = double.NaN, MarkAccY = double.NaN, JumpAccY = double.NaN,
            };
            lock (_gate)
            {
                var handle = _handle;
                var result = SmcResult.Of(string.Empty);
                // Example: if only JumpSpeed and LineTolerance differ from before, two setters
                // run; if the jump speed call fails, LineTolerance is never sent and the jump
                // speed failure is returned.
                if (!Same(values.MarkSpeed, before.MarkSpeed)) result = Call("slsc_cfg_set_mark_speed", () => SCANmotionControl.slsc_cfg_set_mark_speed(handle, values.MarkSpeed));
                if (result.Success && !Same(values.JumpSpeed, before.JumpSpeed)) result = Call("slsc_cfg_set_jump_speed", () => SCANmotionControl.slsc_cfg_set_jump_speed(handle, values.JumpSpeed));
                if (result.Success && !Same(values.MinMarkSpeed, before.MinMarkSpeed)) result = Call("slsc_cfg_set_min_mark_speed", () => SCANmotionControl.slsc_cfg_set_min_mark_speed(handle, values.MinMarkSpeed));
                if (result.Success && !Same(values.CornerTolerance, before.CornerTolerance)) result = Call("slsc_cfg_set_corner_tolerance", () => SCANmotionControl.slsc_cfg_set_corner_tolerance(handle, values.CornerTolerance));
                if (result.Success && !Same(values.LineTolerance, before.LineTolerance)) result = Call("slsc_cfg_set_line_tolerance", () => SCANmotionControl.slsc_cfg_set_line_tolerance(handle, values.LineTolerance));
                // Enum fields compare by value with no tolerance, and the SmcBlend value is cast
                // straight to the vendor blend enum.
                if (result.Success && values.Blend != before.Blend) result = Call("slsc_cfg_set_blend_mode", () => SCANmotionControl.slsc_cfg_set_blend_mode(handle, (slsc_BlendModes)values.Blend));
                if (result.Success && values.Order != before.Order) result = Call("slsc_cfg_set_trajectory_order", () => SCANmotionControl.slsc_cfg_set_trajectory_order(handle, values.Order == SmcOrder.Order3 ? slsc_TrajectoryOrder.slsc_Order3 : slsc_TrajectoryOrder.slsc_Order2));
                // Acceleration and jerk share one vendor call per axis, so a change in either one
                // resends both.
                if (result.Success && (!Same(values.MarkAccX, before.MarkAccX) || !Same(values.MarkJerkX, before.MarkJerkX))) result = Call("slsc_cfg_set_calculation_dynamics_mark", () => SCANmotionControl.slsc_cfg_set_calculation_dynamics_mark(handle, slsc_PlanningDoF.slsc_CartesianX, values.MarkAccX, values.MarkJerkX));
                if (result.Success && (!Same(values.MarkAccY, before.MarkAccY) || !Same(values.MarkJerkY, before.MarkJerkY))) result = Call("slsc_cfg_set_calculation_dynamics_mark", () => SCANmotionControl.slsc_cfg_set_calculation_dynamics_mark(handle, slsc_PlanningDoF.slsc_CartesianY, values.MarkAccY, values.MarkJerkY));
                if (result.Success && (!Same(values.JumpAccX, before.JumpAccX) || !Same(values.JumpJerkX, before.JumpJerkX))) result = Call("slsc_cfg_set_calculation_dynamics_jump", () => SCANmotionControl.slsc_cfg_set_calculation_dynamics_jump(handle, slsc_PlanningDoF.slsc_CartesianX, values.JumpAccX, values.JumpJerkX));
                if (result.Success && (!Same(values.JumpAccY, before.JumpAccY) || !Same(values.JumpJerkY, before.JumpJerkY))) result = Call("slsc_cfg_set_calculation_dynamics_jump", () => SCANmotionControl.slsc_cfg_set_calculation_dynamics_jump(handle, slsc_PlanningDoF.slsc_CartesianY, values.JumpAccY, values.JumpJerkY));
                return result;
            }
        }

        // One fault per axis the vendor cannot answer for, never a raise.
        public IReadOnlyList<SmcAxisLimitValues> ReadAxisDynamicLimits(IEnumerable<string> axes)
        {
            // Null axes gives an empty list with no vendor call. Otherwise each axis gets one
            // entry, in input order; a failed axis carries the result's text as its error, and a
            // successful one carries null.
            var list = new List<SmcAxisLimitValues>();
            if (axes == null) return list;
            lock (_gate)
            {
                var handle = _handle;
                // The sequence is enumerated inside the lock, so a lazily evaluated axes source
                // runs while _gate is held.
                foreach (var axis in axes)
                {
                    double velocity = 0, acceleration = 0, jerk = 0;
                    var value = Call("slsc_cfg_get_axis_dynamic_limits", () => SCANmotionControl.slsc_cfg_get_axis_dynamic_limits(handle, axis, out velocity, out acceleration, out jerk));
                    list.Add(new SmcAxisLimitValues(axis, velocity, acceleration, jerk, value.Success ? null : value.ToString()));
                }
            }
            return list;
        }

        public SmcResult ReadLaserTiming(out SmcLaserTimingValues values)
        {
            var v = new SmcLaserTimingValues();
            values = v;
            lock (_gate)
            {
                var handle = _handle;
                double seconds = 0;
                // The first read seeds result directly instead of starting from the one-argument
                // Of result; Keep then holds on to the first failure.
                var result = Call("slsc_cfg_get_laser_pre_trigger_time", () => SCANmotionControl.slsc_cfg_get_laser_pre_trigger_time(handle, out seconds)); v.PreTrigger = seconds;
                result = Keep(result, Call("slsc_cfg_get_laser_min_off_time", () => SCANmotionControl.slsc_cfg_get_laser_min_off_time(handle, out seconds))); v.MinOff = seconds;
                result = Keep(result, Call("slsc_cfg_get_laser_switch_offset_time", () => SCANmotionControl.slsc_cfg_get_laser_switch_offset_time(handle, out seconds))); v.SwitchOffset = seconds;
                return result;
            }
        }

        /// <summary>
        /// Uses the same change-only scheme as WriteMotion, stopping at the first refusal. With no
        /// previous record, all three NaN placeholders make every setter run.
        /// </summary>
        public SmcResult WriteLaserTiming(SmcLaserTimingValues values, SmcLaserTimingValues previous)
        {
            if (values == null) return SmcResult.Faulted("slsc_cfg_set_laser_*", "NoValues");
            var before = previous ?? new SmcLaserTimingValues
            {
                PreTrigger = double.NaN, MinOff = double.NaN, SwitchOffset = double.NaN,
            };
            lock (_gate)
            {
                var handle = _handle;
                var result = SmcResult.Of(string.Empty);
                if (!Same(values.PreTrigger, before.PreTrigger)) result = Call("slsc_cfg_set_laser_pre_trigger_time", () => SCANmotionControl.slsc_cfg_set_laser_pre_trigger_time(handle, values.PreTrigger));
                if (result.Success && !Same(values.MinOff, before.MinOff)) result = Call("slsc_cfg_set_laser_min_off_time", () => SCANmotionControl.slsc_cfg_set_laser_min_off_time(handle, values.MinOff));
                if (result.Success && !Same(values.SwitchOffset, before.SwitchOffset)) result = Call("slsc_cfg_set_laser_switch_offset_time", () => SCANmotionControl.slsc_cfg_set_laser_switch_offset_time(handle, values.SwitchOffset));
                return result;
            }
        }

        /// <summary>
        /// The gated controller-level pulse setting; unlike JobSetLaserPulses, it has no fixed
        /// trailing 0.0 argument.
        /// </summary>
        public SmcResult SetLaserPulses(double halfPeriod, double pulseLength)
        {
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_set_laser_pulses", () => SCANmotionControl.slsc_ctrl_set_laser_pulses(handle, halfPeriod, pulseLength));
            }
        }

        // Missing signals fault one at a time instead of losing the snapshot.
        public SmcResult ReadOutputs(out SmcOutputValues snapshot)
        {
            // The snapshot is always built; signals whose read failed stay null.
            lock (_gate)
            {
                var handle = _handle;
                var result = SmcResult.Of(string.Empty);
                double value = 0;
                // Nullable, so an unread signal can be told apart from one that read as zero.
                ushort? ext1 = null;
                ushort? ext2 = null;
                double? analogOne = null;
                double? analogTwo = null;

                // All four reads share value, but each one is stored only when its own call
                // succeeded, so a value left over from an earlier read never lands in the wrong
                // field.
                var call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_DigitalOutput_Ext1, out value));
                // Digital ports arrive as doubles and are rounded and clamped to a 16-bit word by
                // ToWord.
                if (call.Success) ext1 = ToWord(value);
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_DigitalOutput_Ext2, out value));
                if (call.Success) ext2 = ToWord(value);
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_AnalogOutput_1, out value));
                if (call.Success) analogOne = value;
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_AnalogOutput_2, out value));
                if (call.Success) analogTwo = value;
                result = Keep(result, call);

                // The error text is set only when some read failed, and it is the first failure's
                // text.
                snapshot = new SmcOutputValues(ext1, ext2, analogOne, analogTwo, result.Success ? null : result.ToString());
                return result;
            }
        }

        /// <summary>
        /// Same scheme as ReadOutputs, applied to digital input Ext1, the laser digital input and
        /// analog inputs 0 and 1.
        /// </summary>
        public SmcResult ReadInputs(out SmcInputValues snapshot)
        {
            lock (_gate)
            {
                var handle = _handle;
                var result = SmcResult.Of(string.Empty);
                double value = 0;
                ushort? ext1 = null;
                ushort? laser = null;
                double? analog0 = null;
                double? analog1 = null;

                var call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_DigitalInput_Ext1, out value));
                if (call.Success) ext1 = ToWord(value);
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_DigitalInput_Laser, out value));
                if (call.Success) laser = ToWord(value);
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_AnalogInput_0, out value));
                if (call.Success) analog0 = value;
                result = Keep(result, call);

                call = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_AnalogInput_1, out value));
                if (call.Success) analog1 = value;
                result = Keep(result, call);

                snapshot = new SmcInputValues(ext1, laser, analog0, analog1, result.Success ? null : result.ToString());
                return result;
            }
        }

        // Masked write, under the driver gate. Ext1 is the controller's own masked port write;
        // the other ports are written whole, with the caller supplying the current word so
        // only the masked bits change.
        public SmcResult WriteDigital(SmcOutputPort port, ushort value, ushort mask, ushort current)
        {
            lock (_gate)
            {
                var handle = _handle;
                // On the Ext1 path, value and mask go to the vendor as they are, and current is
                // not used.
                if (port == SmcOutputPort.Ext1)
                    return Call("slsc_ctrl_write_digital_mask_x", () => SCANmotionControl.slsc_ctrl_write_digital_mask_x(handle, slsc_DigitalOutput.slsc_DigitalOutput_Ext1, value, mask));

                // Any port other than Ext1 or Ext2 writes the laser pin.
                var channel = port == SmcOutputPort.Ext2 ? slsc_DigitalOutput.slsc_DigitalOutput_Ext2 : slsc_DigitalOutput.slsc_DigitalOutput_LaserPin;
                // Example: current 0xF0F0, mask 0x00FF and value 0x1234 give (0xF0F0 & 0xFF00) |
                // (0x1234 & 0x00FF) = 0xF000 | 0x0034 = 0xF034.
                var word = (ushort)((current & ~mask) | (value & mask));
                return Call("slsc_ctrl_write_digital_x", () => SCANmotionControl.slsc_ctrl_write_digital_x(handle, channel, word));
            }
        }

        // The Ext2 word the controller holds right now.
        public SmcResult ReadExt2(out ushort value)
        {
            // A failed read gives 0, which looks the same as a real all-clear word, so only the
            // result tells them apart. This is the word WriteDigital's current argument needs for
            // Ext2.
            lock (_gate)
            {
                var handle = _handle;
                double d = 0;
                var result = Call("slsc_ctrl_read_signal", () => SCANmotionControl.slsc_ctrl_read_signal(handle, slsc_MeasurementSignal.slsc_MeasurementSignal_DigitalOutput_Ext2, out d));
                value = result.Success ? ToWord(d) : (ushort)0;
                return result;
            }
        }

        // Raw analog output write. Channel 2 = AnalogOutput2, any other channel AnalogOutput1.
        public SmcResult WriteAnalog(int channel, double value)
        {
            var output = channel == 2 ? slsc_AnalogOutput.slsc_AnalogOutput_2 : slsc_AnalogOutput.slsc_AnalogOutput_1;
            lock (_gate)
            {
                var handle = _handle;
                return Call("slsc_ctrl_write_analog_x", () => SCANmotionControl.slsc_ctrl_write_analog_x(handle, output, value));
            }
        }

        /// <summary>
        /// Every slsc_JobCharacteristic member, fixed when the type loads; ReadJobCharacteristics
        /// reads the keys in this order.
        /// </summary>
        static readonly slsc_JobCharacteristic[] CharacteristicKeys = (slsc_JobCharacteristic[])Enum.GetValues(typeof(slsc_JobCharacteristic));

        // One read per known key; a key that faults keeps its name and reports its code
        // instead of a value, so the list has a fixed shape.
        public IReadOnlyList<SmcCharacteristic> ReadJobCharacteristics(uint jobId)
        {
            var list = new List<SmcCharacteristic>(CharacteristicKeys.Length);
            lock (_gate)
            {
                var handle = _handle;
                foreach (var key in CharacteristicKeys)
                {
                    double value = 0;
                    var result = Call("slsc_ctrl_get_job_characteristic", () => SCANmotionControl.slsc_ctrl_get_job_characteristic(handle, jobId, key, out value));
                    // Names lose the slsc_JobCharacteristic_ prefix, so
                    // slsc_JobCharacteristic_MotionMicroSteps becomes MotionMicroSteps; a failed
                    // key has a null value and its CodeName.
                    list.Add(new SmcCharacteristic(Strip(key.ToString(), "slsc_JobCharacteristic_"), result.Success ? (double?)value : null, result.Success ? null : result.CodeName));
                }
            }
            return list;
        }

        /// <summary>
        /// A null name from the vendor comes back as an empty string, whether or not the call
        /// succeeded.
        /// </summary>
        public SmcResult SimulationFileName(uint jobId, out string fileName)
        {
            lock (_gate)
            {
                var handle = _handle;
                string name = null;
                var result = Call("slsc_ctrl_get_simulation_filename", () => SCANmotionControl.slsc_ctrl_get_simulation_filename(handle, jobId, out name));
                fileName = name ?? string.Empty;
                return result;
            }
        }

        // One fault on the count poll returns the empty list; a per-entry fault ends the walk there.
        public SmcResult ReadErrors(out IReadOnlyList<SmcEvent> errors)
        {
            // There is no cursor, unlike ReadNewEvents: each call reads every error again from
            // index 0. errors is bound to the list up front, so an early return hands back
            // whatever was gathered.
            var list = new List<SmcEvent>();
            errors = list;
            lock (_gate)
            {
                var handle = _handle;
                uint count = 0;
                var result = Call("slsc_ctrl_get_error_count", () => SCANmotionControl.slsc_ctrl_get_error_count(handle, out count));
                if (!result.Success) return result;
                for (uint i = 0; i < count; i++)
                {
                    ulong code = 0;
                    string message = null;
                    result = Call("slsc_ctrl_get_error", () => SCANmotionControl.slsc_ctrl_get_error(handle, i, out code, out message));
                    if (!result.Success) return result;
                    // The vendor supplies no level for errors, so each entry is tagged Error.
                    list.Add(new SmcEvent("Error", code, message));
                }
                return result;
            }
        }

        public SmcResult JobSetJumpSpeed(double mmPerSec)
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_set_jump_speed")
                : Call("slsc_job_set_jump_speed", () => SCANmotionControl.slsc_job_set_jump_speed(handle, mmPerSec));
        }

        /// <summary>
        /// One call carries the (x, y) target together with the seconds value.
        /// </summary>
        public SmcResult JobJumpMinTime(double x, double y, double seconds)
        {
            var handle = Volatile.Read(ref _handle);
            double[] target = new[] { x, y };
            return handle == 0 ? NotOpen("slsc_job_jump_min_time")
                : Call("slsc_job_jump_min_time", () => SCANmotionControl.slsc_job_jump_min_time(handle, target, seconds));
        }

        /// <summary>
        /// The angle goes to the vendor unchanged, and the offset travels as an (x, y) array.
        /// </summary>
        public SmcResult JobSetRotAndOffset(double angleRad, double offsetX, double offsetY)
        {
            var handle = Volatile.Read(ref _handle);
            double[] offset = new[] { offsetX, offsetY };
            return handle == 0 ? NotOpen("slsc_job_set_rot_and_offset_2d")
                : Call("slsc_job_set_rot_and_offset_2d", () => SCANmotionControl.slsc_job_set_rot_and_offset_2d(handle, angleRad, offset));
        }

        /// <summary>
        /// Two points go to the vendor, the mid point and then the target, each as an (x, y) pair.
        /// </summary>
        public SmcResult JobArc(double midX, double midY, double x, double y)
        {
            var handle = Volatile.Read(ref _handle);
            double[] mid = new[] { midX, midY };
            double[] target = new[] { x, y };
            return handle == 0 ? NotOpen("slsc_job_arc")
                : Call("slsc_job_arc", () => SCANmotionControl.slsc_job_arc(handle, mid, target));
        }

        public SmcResult JobSetMarkSpeed(double mmPerSec)
        {
            var handle = Volatile.Read(ref _handle);
            return handle == 0 ? NotOpen("slsc_job_set_mark_speed")
                : Call("slsc_job_set_mark_speed", () => SCANmotionControl.slsc_job_set_mark_speed(handle, mmPerSec));
        }

        /// <summary>
        /// Shared fault for every ungated job method that finds the handle zero.
        /// </summary>
        static SmcResult NotOpen(string api) { return SmcResult.Faulted(api, NotOpenFault); }
        const string NotOpenFault = "NotOpen";

        // Events since the driver's own cursor.
        public SmcResult ReadNewEvents(out IReadOnlyList<SmcEvent> events)
        {
            // Fetches from _eventCursor up to the vendor's current count, all under _gate, so two
            // readers cannot both hand back the same event.
            var list = new List<SmcEvent>();
            events = list;
            lock (_gate)
            {
                var handle = _handle;
                uint total = 0;
                var result = Call("slsc_ctrl_get_event_count", () => SCANmotionControl.slsc_ctrl_get_event_count(handle, out total));
                if (!result.Success) return result;
                // A count below the cursor means the store was cleared, and the fetch starts over.
                if (total < _eventCursor) _eventCursor = 0;
                for (uint i = (uint)_eventCursor; i < total; i++)
                {
                    slsc_EventLevel level = slsc_EventLevel.slsc_EventLevel_Info;
                    ulong code = 0;
                    string message = null;
                    result = Call("slsc_ctrl_get_event", () => SCANmotionControl.slsc_ctrl_get_event(handle, i, out level, out code, out message));
                    // The events already handed back are not fetched again.
                    if (!result.Success) { _eventCursor = (int)i; return result; }
                    list.Add(new SmcEvent(LevelName(level), code, message));
                    // Each fetched event is also traced with its level, its code in hex and its
                    // message.
                    if (ApiTrace.Enabled) ApiTrace.Note("slsc event " + LevelName(level) + " 0x" + code.ToString("X") + " " + message);
                }
                // Reached only after every fetch succeeded, so the next call starts at total.
                _eventCursor = (int)total;
                return result;
            }
        }

        /// <summary>
        /// Each identity field is set only when its own query succeeds, so a failed query leaves
        /// SmcIdentity's default in place. The version uses the static query, dropping its result
        /// and turning its null into an empty string.
        /// </summary>
        SmcIdentity ReadIdentity()
        {
            var id = new SmcIdentity();
            // Read before taking _gate, because LibraryVersion needs no handle.
            id.Version = LibraryVersion(out _) ?? string.Empty;
            lock (_gate)
            {
                var handle = _handle;

                slsc_SimulationSetting sim = slsc_SimulationSetting.slsc_SimulationSetting_Simulation;
                // Strip removes the enum prefix, so slsc_SimulationSetting_Simulation is stored as
                // Simulation, the text OpenSimulation compares against.
                if (Call("slsc_cfg_get_simulation_setting", () => SCANmotionControl.slsc_cfg_get_simulation_setting(handle, out sim)).Success)
                    id.Simulation = Strip(sim.ToString(), "slsc_SimulationSetting_");

                string names = null;
                if (Call("slsc_cfg_get_current_kinematic", () => SCANmotionControl.slsc_cfg_get_current_kinematic(handle, out names)).Success)
                    id.Kinematic = names ?? string.Empty;

                // names is reset before each reuse, so a query that leaves it untouched cannot
                // pass on the previous list.
                names = null;
                if (Call("slsc_cfg_get_current_axis_names", () => SCANmotionControl.slsc_cfg_get_current_axis_names(handle, out names)).Success)
                    id.Axes = SplitNames(names);

                // Stored as the enum's text with the slsc_AxisType_ prefix removed.
                slsc_AxisType types = slsc_AxisType.slsc_AxisType_Galvo;
                if (Call("slsc_cfg_get_current_controlled_axes_types", () => SCANmotionControl.slsc_cfg_get_current_controlled_axes_types(handle, out types)).Success)
                    id.AxisTypes = Strip(types.ToString(), "slsc_AxisType_");

                names = null;
                if (Call("slsc_cfg_get_kinematic_names", () => SCANmotionControl.slsc_cfg_get_kinematic_names(handle, out names)).Success)
                    id.Kinematics = SplitNames(names);
            }
            return id;
        }

        /// <summary>
        /// Warms the size cache for every step and discards the results; a failed step stays 0, so
        /// StepSizeLocked asks again on the next position read.
        /// </summary>
        void FillStepSizes()
        {
            lock (_gate)
            {
                var handle = _handle;
                foreach (var step in AllSteps) StepSizeLocked(handle, step, out _);
            }
        }

        // Caller holds _gate. Cached per step once the vendor has answered.
        SmcResult StepSizeLocked(uint handle, SmcStep step, out uint size)
        {
            // A cached size above zero returns at once with no vendor call. A vendor answer of 0
            // is never cached, so that step is asked again on every read.
            size = _stepSizes[(int)step];
            if (size > 0) return SmcResult.Of(string.Empty);
            uint asked = 0;
            var result = Call("slsc_cfg_get_positions_size", () => SCANmotionControl.slsc_cfg_get_positions_size(handle, (slsc_TransformationStep)step, out asked));
            size = asked;
            if (result.Success) _stepSizes[(int)step] = asked;
            return result;
        }

        // Caller holds _gate. `actual` selects the measured positions instead of the set ones.
        SmcResult ReadPositionsLocked(uint handle, SmcStep step, bool actual, out double[] values)
        {
            // Starts as the shared empty array, so failure or zero size returns it rather than
            // null.
            values = Array.Empty<double>();
            uint size;
            var result = StepSizeLocked(handle, step, out size);
            if (!result.Success || size == 0) return result;
            // The buffer length is the cached size, so a size of 3 gives a three-element buffer;
            // only the array is passed, not a separate length.
            var buffer = new double[size];
            var type = actual ? slsc_PositionType.slsc_PositionType_Actual : slsc_PositionType.slsc_PositionType_Set;
            result = Call("slsc_ctrl_get_positions", () => SCANmotionControl.slsc_ctrl_get_positions(handle, type, (slsc_TransformationStep)step, buffer));
            // values is replaced only on success, so a failed read never exposes a partly written
            // buffer.
            if (result.Success) values = buffer;
            return result;
        }

        /// <summary>
        /// Splits on commas, then trims spaces, square brackets and double quotes from each piece
        /// and drops pieces left empty. Example: ["X", "Y"] splits into ["X" and "Y"], which trim
        /// to X and Y; null or empty text gives an empty list.
        /// </summary>
        internal static IReadOnlyList<string> SplitNames(string text)
        {
            return (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim().Trim('[', ']').Trim().Trim('"'))
                .Where(s => s.Length > 0)
                .ToArray();
        }

        // Every SCANmotionControl.* call goes through here; load faults become fault values.
        static SmcResult Call(string api, Func<uint> call)
        {
            // Only the exception types IsLoadFault accepts become fault results; any other
            // exception from the vendor call escapes to the caller. The trace line is written
            // after the result is built, on success and failure alike, subject to the failure-only
            // set.
            var begin = ApiTrace.Begin();
            SmcResult result;
            // The api name rides inside the result, and Trace uses it for the failure-only check.
            try { result = SmcResult.Of(api, call()); }
            catch (Exception ex) when (IsLoadFault(ex)) { result = SmcResult.Faulted(api, Describe(ex)); }
            if (ApiTrace.Enabled) Trace(begin, result);
            return result;
        }

        // Calls traced on failure only.
        static readonly HashSet<string> TraceFailuresOnly = new HashSet<string>(StringComparer.Ordinal)
        {
            "slsc_ctrl_get_exec_state", "slsc_ctrl_get_system_state",
            "slsc_ctrl_get_positions", "slsc_cfg_get_positions_size",
            "slsc_ctrl_get_event_count", "slsc_ctrl_get_event",
            "slsc_ctrl_get_error_count", "slsc_ctrl_get_error",
            "slsc_ctrl_read_signal", "slsc_ctrl_get_extended_head_status_block", "slsc_cfg_get_operation_status",
            "slsc_job_jump", "slsc_job_line", "slsc_job_arc", "slsc_job_jump_min_time",
        };

        /// <summary>
        /// Calls in TraceFailuresOnly log nothing on success; every other call, and any failure, is
        /// logged.
        /// </summary>
        static void Trace(long begin, SmcResult result)
        {
            if (result.Success && TraceFailuresOnly.Contains(result.Api)) return;
            ApiTrace.Call(begin, result.Api, TraceText(result));
        }

        static string TraceText(SmcResult result)
        {
            // A fault gives "-> fault " followed by its text; code 0 gives "-> 0"; code 5 gives
            // "-> 0x00000005" followed by the code name in parentheses.
            if (result.Fault != null) return "-> fault " + result.Fault;
            return result.Code == 0 ? "-> 0" : "-> 0x" + result.Code.ToString("X8") + " (" + result.CodeName + ")";
        }

        /// <summary>
        /// Once first has failed it sticks; otherwise next replaces it. Example: chaining a
        /// success, failure A and failure B yields A.
        /// </summary>
        static SmcResult Keep(SmcResult first, SmcResult next) { return first.Success ? next : first; }

        static bool Same(double a, double b)
        {
            // The tolerance is 1e-12 scaled by the size of a, with 1e-12 as the floor when that
            // size is under 1. Any NaN makes the values differ, which forces a write. Example:
            // 1000 and 1000 + 5e-10 differ by less than 1e-9, so they count as the same.
            return !double.IsNaN(a) && !double.IsNaN(b) && Math.Abs(a - b) <= 1e-12 * Math.Max(1.0, Math.Abs(a));
        }

        static ushort ToWord(double value)
        {
            // Math.Round rounds to even by default, so 2.5 becomes 2 and 3.5 becomes 4; negatives
            // clamp to 0 and anything above 65535 clamps to 65535.
            var rounded = Math.Round(value);
            if (rounded < 0) return 0;
            return rounded > ushort.MaxValue ? ushort.MaxValue : (ushort)rounded;
        }

        // Only the load-time faults belong to the wrapper.
        static bool IsLoadFault(Exception ex)
        {
            // SEHException, which the runtime raises when a native structured exception reaches
            // managed code, is in the list too, so it becomes a fault result rather than a throw.
            return ex is DllNotFoundException || ex is BadImageFormatException || ex is TypeInitializationException
                || ex is EntryPointNotFoundException || ex is System.IO.FileNotFoundException
                || ex is System.IO.FileLoadException || ex is System.Runtime.InteropServices.SEHException;
        }

        static string Describe(Exception ex)
        {
            // Walks to the innermost exception, so a TypeInitializationException reports its
            // underlying cause, such as a DllNotFoundException name followed by that exception's
            // message.
            Exception root = ex;
            while (root.InnerException != null) root = root.InnerException;
            return root.GetType().Name + ": " + root.Message;
        }

        /// <summary>
        /// For example, slsc_EventLevel_Info becomes Info.
        /// </summary>
        static string LevelName(slsc_EventLevel level) { return Strip(level.ToString(), "slsc_EventLevel_"); }

        static string Strip(string text, string prefix)
        {
            // Ordinal prefix check; text without the prefix comes back unchanged.
            return text.StartsWith(prefix, StringComparison.Ordinal) ? text.Substring(prefix.Length) : text;
        }
    }
}
