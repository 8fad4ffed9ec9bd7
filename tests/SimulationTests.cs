/*
 * Planned reads the sample job, plans it with SmcJobPlanner and prepares the commands with
 * SmcJobCommands.ForSending. SmcSimulationXml.Write turns a configuration into simulation XML that
 * sends results to a run folder, and Execute sends the commands under a deadline. The outcome
 * carries the job id, the kinematic, the result name, named characteristics, events and any fault.
 * SmcSimulationCsv.Scan then replays the CSV, calling back once per row with the positions, the
 * laser state and the command number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Motion.SmcBackend;
using SCANjob.Format;
using Xunit;

namespace Tests
{
    /// <summary>The simulation run as the program joins it: job file, plan, configuration, run, CSV.</summary>
    public class SimulationTests
    {
        private static IReadOnlyList<SmcJobCommand> Planned(TempFolder dir, SmcLaserOutput laser = null)
        {
            var job = JobReader.Read(Jobs.Write(dir, Jobs.Sample())).Document;
            // An optional laser output is passed through to the planner; without one the plan has
            // to succeed.
            var plan = SmcJobPlanner.Build(job, ChordFlattener.DefaultToleranceMm, false, 0, 0, laser);
            Assert.True(plan.Success);
            return SmcJobCommands.ForSending(plan.Commands, null);
        }

        private static SmcSimulationOutcome Execute(string xml, IReadOnlyList<SmcJobCommand> commands, string module = null, CancellationToken cancel = default)
        {
            // A minute is enough that only the timeout test, with its own zero deadline, runs out
            // of time.
            var request = new SmcSimulationRequest { SimulationXml = xml, Commands = commands, ModulePath = module, Deadline = TimeSpan.FromMinutes(1) };
            return SmcSimulation.Execute(request, Stopwatch.StartNew(), cancel);
        }

        private static double Characteristic(SmcSimulationOutcome outcome, string name)
        {
            // Single requires exactly one characteristic of that name, and .Value expects it to
            // carry a value rather than an error.
            return outcome.Characteristics.Single(c => c.Name == name).Value.Value;
        }

        [Fact]
        public void JobFileIsSimulatedIntoACsv()
        {
            using var dir = new TempFolder();
            var sent = Planned(dir);
            var run = dir.File("run");
            var xml = SmcSimulationXml.Write(dir.Config("Hardware"), dir.File("sim"), run, false, out _);

            var outcome = Execute(xml, sent);

            Assert.Null(outcome.Fault);
            Assert.False(outcome.Cancelled);
            Assert.Equal((1u, "Galvo2D"), (outcome.JobId, outcome.Kinematic));
            Assert.StartsWith(Path.Combine(run, "Simulation_ID_1_TS_"), outcome.SimulationName);
            // X peaks at 30, the end of the arc path. Y bottoms at -5 at the arc path's approach
            // point, and 20 is its highest point with the laser on.
            Assert.Equal((30d, -5d, 20d), (Characteristic(outcome, "CartX_Pos_Galvo_Max"), Characteristic(outcome, "CartY_Pos_Galvo_Min"), Characteristic(outcome, "CartY_Pos_Galvo_LaserOn_Max")));
            Assert.Equal((100d, 500d), (Characteristic(outcome, "MinimalMarkSpeed"), Characteristic(outcome, "MaximalMarkSpeed")));
            // An unknown characteristic comes back with no value and an error text instead of
            // failing the run.
            Assert.Contains(outcome.Characteristics, c => c.Name == "CartX_Vel_Galvo" && c.Value == null && c.Error == "UnplausibleOrUnknownParameter");

            // Here the CSV resolves to the simulation name itself.
            var csv = SmcSimulation.ResolveCsv(run, outcome.SimulationName, outcome.JobId, CancellationToken.None);
            Assert.Equal(outcome.SimulationName, csv);
            double[] last = null;
            var wrongLaser = 0;
            var rows = SmcSimulationCsv.Scan(csv, null, (positions, laserOn, command) =>
            {
                // The command number is 1-based into sent. The laser must be on exactly for Line
                // and Arc commands.
                var kind = sent[command - 1].Kind;
                if (laserOn != (kind == SmcJobCommandKind.Line || kind == SmcJobCommandKind.Arc)) wrongLaser++;
                last = (double[])positions.Clone();
            }, null, CancellationToken.None);

            // Scan returns one row per micro step, so its count equals MotionMicroSteps.
            Assert.Equal(Characteristic(outcome, "MotionMicroSteps"), rows);
            Assert.Equal(0, wrongLaser);
            // The last row sits at (10, 20).
            Assert.Equal(10, last[0], 6);
            Assert.Equal(20, last[1], 6);
        }

        [Fact]
        public void ModuleJobIsWrittenAndCollectedWithoutExecution()
        {
            using var dir = new TempFolder();
            var sent = Planned(dir);
            // The scratch module path lies inside the given folder and ends in .slm.
            var module = SmcSimulation.ModuleScratchPath(dir.Path);
            Assert.StartsWith(dir.Path, module);
            Assert.EndsWith(".slm", module);
            var run = dir.File("run");
            var xml = SmcSimulationXml.Write(dir.Config("Simulation"), dir.File("sim"), run, false, out _);

            var outcome = Execute(xml, sent, module);

            Assert.Equal(1u, outcome.JobId);
            // The module file holds one line per command sent.
            Assert.Equal(sent.Count, File.ReadAllLines(module).Length);
            // Never executed: simulated as it loaded, and its file collected.
            Assert.Null(outcome.Fault);
            Assert.StartsWith(Path.Combine(run, "Simulation_ID_1_TS_"), outcome.SimulationName);
            var rows = SmcSimulationCsv.Scan(outcome.SimulationName, null, (positions, laserOn, command) => { }, null, CancellationToken.None);
            Assert.Equal(Characteristic(outcome, "MotionMicroSteps"), rows);
        }

        [Fact]
        public void ExecuteReportsWhatStoppedTheRun()
        {
            using var dir = new TempFolder();
            var sent = Planned(dir);
            // The Hardware configuration itself, in place of simulation XML, fails as a Call fault
            // naming NotSimulation.
            var hardware = Execute(dir.Config("Hardware"), sent);
            Assert.Equal((SmcSimulationFaultKind.Call, "NotSimulation: Hardware"), (hardware.Fault.Kind, hardware.Fault.Call.Fault));

            var simulation = dir.Config("Simulation");
            // Planning with this laser output yields a command the simulation refuses, reported
            // against slsc_job_* as UnknownCommand.
            var pulses = Execute(simulation, Planned(dir, new SmcLaserOutput(1, 4095, 50, false)));
            Assert.Equal(("slsc_job_*", "UnknownCommand"), (pulses.Fault.Call.Api, pulses.Fault.Call.Fault));

            // An already cancelled token ends the run as cancelled, with no fault.
            var cancelled = Execute(simulation, sent, cancel: new CancellationToken(true));
            Assert.True(cancelled.Cancelled);
            Assert.Null(cancelled.Fault);

            // Timed out while the job is still being sent: the instance is closed only once the
            // definition has ended, so its last call, the job's end, is among the events.
            var request = new SmcSimulationRequest { SimulationXml = simulation, Commands = Enumerable.Repeat(new SmcJobCommand { Kind = SmcJobCommandKind.Jump }, 100000).ToList(), Deadline = TimeSpan.Zero };
            // A zero deadline with 100000 jumps ensures the time runs out before the whole job has
            // been sent.
            var late = SmcSimulation.Execute(request, Stopwatch.StartNew(), CancellationToken.None);
            Assert.Equal(SmcSimulationFaultKind.Timeout, late.Fault.Kind);
            Assert.Contains(late.Events, e => e.Message.Contains("job ended") || e.Message.StartsWith("slsc_job_end"));
        }
    }
}
