/*
 * Runs one simulated job on an SmcInstance and gathers its outcome, with public helpers that pick
 * an ASCII scratch path for a module file and wait for the result CSV. Execute opens the
 * simulation, requires a workspace of two degrees of freedom, then starts Define on its own task
 * to begin the job, send each command through Send and end it, while the calling thread polls the
 * execution state. Both sides share a Definition holding the job id, fault, module pin and
 * Defining flag. A command job is started once ready and watched until idle; a module job is
 * watched by WaitModule until its motion can be read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Motion.SmcBackend
{
    /// <summary>Defines the wrapper for the simulation session.</summary>
    public static class SmcSimulation
    {
        const int PollMs = 20;

        public const double ModuleStartX = 0d;
        public const double ModuleStartY = 0d;

        static readonly TimeSpan CsvWait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// In WaitModule this is both how long the module file length must stay unchanged and the
        /// least gap between two motion probes.
        /// </summary>
        static readonly TimeSpan ModuleQuiet = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Sentinel that judges return to mean success; Wait recognizes it by reference and returns
        /// null in its place, so its kind and value never reach a caller.
        /// </summary>
        static readonly SmcSimulationFault Done = SmcSimulationFault.Of(SmcSimulationFaultKind.Exception, 0);

        /// <summary>
        /// State passed from the definition task to the watching thread; Define writes these
        /// fields, while Execute, its judges and WaitModule only read them.
        /// </summary>
        sealed class Definition
        {
            internal volatile SmcSimulationFault Error;
            internal uint JobId;
            internal volatile SmcModulePin Pin;

            /// <summary>
            /// Starts true so the watcher cannot take the definition for finished before the task
            /// has run; Define clears it in its finally block, after JobId and Error are set.
            /// </summary>
            internal volatile bool Defining = true;
        }

        /// <summary>
        /// The deadline is compared with watch.Elapsed, so the caller's stopwatch sets the time
        /// budget. Faults and cancellation come back in the outcome, not as exceptions, and after a
        /// successful open every returned outcome carries the drained events and read errors.
        /// </summary>
        public static SmcSimulationOutcome Execute(SmcSimulationRequest request, Stopwatch watch, CancellationToken cancel)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            var outcome = new SmcSimulationOutcome();
            var events = new List<SmcEvent>();
            // A null command list counts as empty: the job is still begun and ended, with no
            // commands.
            var commands = request.Commands ?? Array.Empty<SmcJobCommand>();
            var module = request.ModulePath;
            var deadline = request.Deadline;

            var openResult = SmcInstance.OpenSimulation(request.SimulationXml, out var instance);

            if (!openResult.Success)
            {
                // Opening can fail yet still hand back an instance; its pending events are drained
                // into the outcome and it is closed before returning.
                if (instance != null)
                {
                    Drain(instance, events);
                    instance.Close();
                }

                outcome.Events = events;
                outcome.Fault = SmcSimulationFault.Of(openResult);
                return outcome;
            }

            // Set by each failed wait, failed start and cancellation, so the finally block stops
            // the run at once; the workspace faults and a failed name lookup in Collect leave it
            // false.
            var aborted = false;
            Definition definition = null;
            Task defining = null;

            outcome.Kinematic = instance.Identity.Kinematic ?? string.Empty;

            try
            {
                // Verify the workspace degrees of freedom before feeding the job.
                var wsResult = instance.WorkspaceSize(out var dof);

                if (!wsResult.Success)
                {
                    outcome.Fault = SmcSimulationFault.Of(wsResult);
                    return outcome;
                }
                else if (dof != 2)
                {
                    outcome.Fault = SmcSimulationFault.Of(SmcSimulationFaultKind.WorkspaceDof, dof);
                    return outcome;
                }

                definition = new Definition();
                var defined = definition;

                // The job is defined on its own thread while this one watches the state.
                defining = Task.Factory.StartNew(
                    () => Define(instance, commands, module, defined, cancel),
                    CancellationToken.None,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Default);

                SmcSimulationFault fault;

                if (module != null)
                {
                    // Ending the job does not wait for the module to load: wait for it here.
                    fault = WaitModule(instance, definition, module, watch, deadline, cancel);

                    if (fault != null)
                    {
                        outcome.Fault = fault;
                        aborted = true;
                        return outcome;
                    }
                    else
                    {
                        // WaitModule returns null only after Defining is false, and Define sets
                        // JobId before clearing it, so the job id read here is the defined one.
                        return Collect(instance, definition.JobId, outcome);
                    }
                }

                // A definition fault wins over any state, ReadyForExecution means go on to start,
                // anything else keeps polling; Wait itself fails on NotInitOrError before asking
                // this judge.
                fault = Wait(instance, watch, deadline, cancel, exec => definition.Error != null
                    ? definition.Error
                    : exec == SmcExec.ReadyForExecution
                        ? Done
                        : null);

                if (fault != null)
                {
                    outcome.Fault = fault;
                    aborted = true;
                    return outcome;
                }

                // The definition task may still be sending commands here; only the next wait
                // requires the definition to be over.
                var startResult = instance.StartExecution();

                if (!startResult.Success)
                {
                    outcome.Fault = SmcSimulationFault.Of(startResult);
                    aborted = true;
                    return outcome;
                }

                // Finished once idle again with the definition over; Stopped is a fault.
                fault = Wait(instance, watch, deadline, cancel, exec => exec == SmcExec.Stopped
                    ? SmcSimulationFault.EndedIn(exec)
                    : exec == SmcExec.Idle && !definition.Defining
                        ? definition.Error ?? Done
                        : null);

                if (fault != null)
                {
                    outcome.Fault = fault;
                    aborted = true;
                    return outcome;
                }

                return Collect(instance, definition.JobId, outcome);
            }
            catch (OperationCanceledException)
            {
                outcome.Cancelled = true;
                aborted = true;
                return outcome;
            }
            finally
            {
                if (aborted)
                {
                    instance.StopImmediately();
                }

                // The definition task may still be calling the instance and own the pin: both are
                // released only once it has ended. Define catches what it throws.
                defining?.Wait();

                // Null when the workspace check failed before the definition existed, or when a
                // command job never took a pin.
                if (definition?.Pin != null)
                {
                    definition.Pin.Dispose();
                }

                Drain(instance, events);
                outcome.Events = events;
                instance.ReadErrors(out var errors);
                outcome.Errors = errors;
                instance.Close();
            }
        }

        /// <summary>Collects an ended simulation: jobid, characteristics and simulation file name.</summary>
        static SmcSimulationOutcome Collect(SmcInstance instance, uint jobId, SmcSimulationOutcome outcome)
        {
            // The job id is stored even when the name lookup below fails; in that case Fault is
            // set and SimulationName stays unset.
            outcome.JobId = jobId;

            outcome.Characteristics = instance.ReadJobCharacteristics(jobId);

            var nameResult = instance.SimulationFileName(jobId, out var simName);

            if (!nameResult.Success)
            {
                outcome.Fault = SmcSimulationFault.Of(nameResult);
                return outcome;
            }

            outcome.SimulationName = simName;
            return outcome;
        }

        /// <summary>Waits for the `.slm` module to load. Returns null once loaded, else the fault.</summary>
        static SmcSimulationFault WaitModule(SmcInstance instance, Definition definition, string module, Stopwatch watch, TimeSpan deadline, CancellationToken cancel)
        {
            // -1 is also what a missing file measures, so the first reading of an existing file
            // restarts the quiet timer.
            var trackedLength = -1L;
            var stable = Stopwatch.StartNew();
            // Started now, so the first probe comes no sooner than one ModuleQuiet after the wait
            // begins, then at most once per ModuleQuiet.
            var probed = Stopwatch.StartNew();

            while (true)
            {
                cancel.ThrowIfCancellationRequested();

                var error = definition.Error;

                if (error != null)
                {
                    return error;
                }

                var result = instance.ReadExecState(out var exec);

                if (!result.Success)
                {
                    return SmcSimulationFault.Of(result);
                }

                // NotInitOrError here means the simulation refused the module: waiting further cannot help.
                if (exec == SmcExec.NotInitOrError)
                {
                    return SmcSimulationFault.Of(SmcSimulationFaultKind.ErrorState, 0);
                }

                if (watch.Elapsed > deadline)
                {
                    // Timeout carries the deadline in whole minutes, truncated: a 90-second
                    // deadline reports 1.
                    return SmcSimulationFault.Of(SmcSimulationFaultKind.Timeout, (int)deadline.TotalMinutes);
                }

                // The module file must stop growing before it is probed.
                var length = File.Exists(module) ? new FileInfo(module).Length : -1L;

                // For example lengths 0, 4096, 4096 restart the quiet timer at 0 and at the first
                // 4096, and a probe needs 4096 to hold for a full ModuleQuiet.
                if (length != trackedLength)
                {
                    trackedLength = length;
                    stable.Restart();
                }

                // Probing also needs the definition over, so JobId is set, and a non-empty file.
                if (!definition.Defining && length > 0 && stable.Elapsed >= ModuleQuiet && probed.Elapsed >= ModuleQuiet)
                {
                    probed.Restart();

                    // The module has loaded once the job's motion can be read.
                    if (instance.ReadMotionMicroSteps(definition.JobId, out _).Success)
                    {
                        return null;
                    }
                }

                Thread.Sleep(100);
            }
        }

        static void Define(SmcInstance instance, IReadOnlyList<SmcJobCommand> commands, string module, Definition definition, CancellationToken cancel)
        {
            try
            {
                uint jobId;
                SmcResult result;

                if (module != null)
                {
                    // The pin is stored at once so Execute disposes it even when a later step
                    // fails; without a pin the job id is 0.
                    result = instance.JobBeginModule(ModuleStartX, ModuleStartY, module, out var pin);
                    definition.Pin = pin;
                    jobId = pin?.JobId ?? 0;
                }
                else
                {
                    result = instance.JobBegin(out jobId);
                }

                if (result.Success)
                {
                    // Commands stop at the first failing one; a cancellation also stops them but
                    // leaves result successful, so no fault is recorded for it.
                    foreach (var c in commands)
                    {
                        if (cancel.IsCancellationRequested)
                        {
                            break;
                        }

                        result = Send(instance, c);

                        if (!result.Success)
                        {
                            break;
                        }
                    }
                }

                // JobEnd runs after a failed begin or command too; its own failure only counts
                // when nothing failed before it.
                var endResult = instance.JobEnd();

                definition.JobId = jobId;

                if (!result.Success)
                {
                    definition.Error = SmcSimulationFault.Of(result);
                }
                else if (!endResult.Success)
                {
                    definition.Error = SmcSimulationFault.Of(endResult);
                }
            }
            catch (Exception e)
            {
                // The exception becomes the definition fault, which the watcher then returns
                // instead of waiting on.
                definition.Error = SmcSimulationFault.Thrown(e);
            }
            finally
            {
                definition.Defining = false;
            }
        }

        /// <summary>
        /// Maps each command kind to its instance call; an unknown kind gives a faulted result,
        /// which stops Define at that command.
        /// </summary>
        static SmcResult Send(SmcInstance instance, SmcJobCommand c)
        {
            switch (c.Kind)
            {
                case SmcJobCommandKind.SetMarkSpeed:
                    return instance.JobSetMarkSpeed(c.Speed);
                case SmcJobCommandKind.SetJumpSpeed:
                    return instance.JobSetJumpSpeed(c.Speed);
                case SmcJobCommandKind.Jump:
                    return instance.JobJump(c.X, c.Y);
                case SmcJobCommandKind.JumpMinTime:
                    return instance.JobJumpMinTime(c.X, c.Y, c.Seconds);
                case SmcJobCommandKind.Line:
                    return instance.JobLine(c.X, c.Y);
                case SmcJobCommandKind.Arc:
                    return instance.JobArc(c.MidX, c.MidY, c.X, c.Y);
                case SmcJobCommandKind.Wait:
                    return instance.JobWait(c.Seconds);
                default:
                    return SmcResult.Faulted("slsc_job_*", "UnknownCommand");
            }
        }

        /// <summary>Polls until judge(exec) is not null. Returns the fault, or null when judged Done.</summary>
        static SmcSimulationFault Wait(SmcInstance instance, Stopwatch watch, TimeSpan deadline, CancellationToken cancel, Func<SmcExec, SmcSimulationFault> judge)
        {
            // The judge is asked before the deadline check, so a state reached on the last poll
            // still counts.
            while (true)
            {
                cancel.ThrowIfCancellationRequested();

                var result = instance.ReadExecState(out var exec);

                if (!result.Success)
                {
                    return SmcSimulationFault.Of(result);
                }

                if (exec == SmcExec.NotInitOrError)
                {
                    return SmcSimulationFault.Of(SmcSimulationFaultKind.ErrorState, 0);
                }

                var judged = judge(exec);

                if (judged != null)
                {
                    return ReferenceEquals(judged, Done) ? null : judged;
                }

                if (watch.Elapsed > deadline)
                {
                    return SmcSimulationFault.Of(SmcSimulationFaultKind.Timeout, (int)deadline.TotalMinutes);
                }

                Thread.Sleep(PollMs);
            }
        }

        static void Drain(SmcInstance instance, List<SmcEvent> into)
        {
            instance.ReadNewEvents(out var events);
            into.AddRange(events);
        }

        /// <summary>Scratch path for a module file: the preferred folder, else the temp folder;
        /// the path must be ASCII.</summary>
        public static string ModuleScratchPath(string preferredFolder)
        {
            var name = "module_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".slm";

            // The preferred folder is tried first, then the temp folder; a null or empty entry is
            // skipped.
            foreach (var folder in new[] { preferredFolder, Path.GetTempPath() })
            {
                if (string.IsNullOrEmpty(folder))
                {
                    continue;
                }

                var path = Path.Combine(Path.GetFullPath(folder), name);

                // Any character at or above 128 rejects that folder; when both are rejected the
                // result is null.
                if (path.All(ch => ch < 128))
                {
                    return path;
                }
            }

            return null;
        }

        /// <summary>Waits for the simulation CSV. Without the named file, the latest timestamped file
        /// of the job is taken. `null` = not ready in time.</summary>
        public static string ResolveCsv(string runFolder, string simName, uint jobId, CancellationToken cancel)
        {
            // A rooted simName supplies its own folder, a relative one is looked up in runFolder;
            // either way its extension becomes .csv, so Sim.xyz gives Sim.csv.
            var folder = Path.IsPathRooted(simName) ? Path.GetDirectoryName(simName) : runFolder;
            var path = Path.Combine(folder ?? runFolder, Path.GetFileNameWithoutExtension(simName) + ".csv");
            var watch = Stopwatch.StartNew();

            while (watch.Elapsed < CsvWait)
            {
                cancel.ThrowIfCancellationRequested();

                if (!File.Exists(path))
                {
                    // Fallback: the newest Simulation_ID_<jobId>_TS_*.csv in runFolder, e.g.
                    // Simulation_ID_7_TS_*.csv for job 7, taken only if written within the last
                    // ten minutes; once taken the path exists and the search stops.
                    var latest = new DirectoryInfo(runFolder)
                        .GetFiles("Simulation_ID_" + jobId.ToString(CultureInfo.InvariantCulture) + "_TS_*.csv")
                        .OrderByDescending(f => f.LastWriteTimeUtc)
                        .FirstOrDefault();

                    if (latest != null && latest.LastWriteTimeUtc > DateTime.UtcNow.AddMinutes(-10))
                    {
                        path = latest.FullName;
                    }
                }

                if (File.Exists(path))
                {
                    try
                    {
                        // The writer holds no write-sharing, so an open actually respecting the
                        // sharing passes only once writing finished — cheap, no content read.
                        using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                        }

                        return path;
                    }
                    catch (IOException)
                    {
                        // Not complete yet.
                    }
                }

                Thread.Sleep(100);
            }

            return null;
        }
    }
}
