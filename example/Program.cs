/*
 * Runs a command-line example in one of two modes. simulate reads a job, plans it into controller
 * commands, writes a simulation copy of the machine configuration, runs the simulation and
 * summarises its CSV, with the native calls journaled throughout. capture prints a capture file's
 * header, channels and first rows. Each step returns 1 on failure, so later steps see only valid
 * input.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Diagnostics.CallTrace;
using Motion.SmcBackend;
using SCANcapture.Format;
using SCANjob.Format;

namespace Example
{
    /// <summary>
    /// Joins the parts as the program does: a job read, planned and simulated on the controller with
    /// the vendor calls journaled, and a capture file read.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Invariant culture makes every number formatted below use a dot as the decimal
            // separator, whatever the machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Arguments after the output folder are ignored; with only three, output goes to a
            // folder named run under the current directory.
            if (args.Length >= 3 && args[0] == "simulate") return Simulate(args[1], args[2], args.Length > 3 ? args[3] : "run");
            if (args.Length == 2 && args[0] == "capture") return Capture(args[1]);
            Console.WriteLine("usage: simulate <configuration.xml> <job.sjob> [output folder]");
            Console.WriteLine("       capture <file.scap>");
            return 2;
        }

        private static int Simulate(string configuration, string jobFile, string outputFolder)
        {
            // Made absolute once so the journal, the simulation configuration and the simulator's
            // output all sit under the same folder.
            var output = Path.GetFullPath(outputFolder);
            var journal = Path.Combine(output, "Journal");
            var notStarted = ApiTrace.Start(journal, "calls", 10, 10, new[] { "simulate " + jobFile, "configuration " + configuration });
            if (notStarted != null) Console.WriteLine("journal not started: " + notStarted);
            try
            {
                var read = JobReader.Read(jobFile);
                if (!read.HasDocument)
                {
                    Console.WriteLine("job not read: " + read.Status + " " + read.Detail);
                    return 1;
                }

                var job = read.Document;
                Console.WriteLine($"job: {job.Paths.Count} paths, {job.Pens.Count} pens, estimated {job.EstimatedSeconds:0.###} s ({read.Status})");
                foreach (var warning in read.Warnings) Console.WriteLine("  warning: " + warning);

                // Only a successful plan has commands; a failure carries a reason and an argument,
                // such as the name of a pen without speed.
                var plan = SmcJobPlanner.Build(job, ChordFlattener.DefaultToleranceMm);
                if (!plan.Success)
                {
                    Console.WriteLine("plan failed: " + plan.Failure + " " + plan.FailureArgument);
                    return 1;
                }
                Console.WriteLine($"plan: {plan.Commands.Count} commands, {plan.Sequence.MarkLengthMm:0.###} mm marked, {plan.Sequence.JumpLengthMm:0.###} mm jumped, {plan.EstimatedSeconds:0.####} s marking");

                string simulationXml;
                try
                {
                    // Writes the copy into the Configuration subfolder with the simulator's output
                    // pointed at the output folder; changes lists each altered setting as name,
                    // old value and new value.
                    simulationXml = SmcSimulationXml.Write(configuration, Path.Combine(output, "Configuration"), output, false, out var changes);
                    Console.WriteLine("simulation configuration: " + simulationXml);
                    foreach (var change in changes) Console.WriteLine("  " + change);
                }
                catch (SmcSimulationXmlException ex)
                {
                    Console.WriteLine("simulation configuration not written: " + ex.Message);
                    return 1;
                }

                var request = new SmcSimulationRequest
                {
                    SimulationXml = simulationXml,
                    Commands = SmcJobCommands.ForSending(plan.Commands, null),
                    Deadline = TimeSpan.FromMinutes(5),
                };
                var outcome = SmcSimulation.Execute(request, Stopwatch.StartNew(), CancellationToken.None);
                Console.WriteLine($"simulation: job {outcome.JobId} on {outcome.Kinematic}, file {outcome.SimulationName}");
                foreach (var c in outcome.Characteristics.Where(c => c.Value.HasValue)) Console.WriteLine($"  {c.Name} = {c.Value:0.######}");
                // Error-level events are skipped in this list; the errors are printed next,
                // grouped by code with a count and the first message.
                foreach (var e in outcome.Events.Where(e => e.Level != "Error")) Console.WriteLine($"  event {e.Level}: {e.Message}");
                foreach (var g in outcome.Errors.GroupBy(e => e.Code))
                    Console.WriteLine($"  {g.Count()} error(s) {SmcCodes.Describe((uint)g.Key)}, the first: {g.First().Message}");
                if (outcome.Cancelled || outcome.Fault != null)
                {
                    // Fault is read only when the run was not cancelled, which at this point means
                    // it is not null.
                    var f = outcome.Fault;
                    Console.WriteLine(outcome.Cancelled ? "simulation cancelled" : $"simulation fault: {f.Kind} {f.Call} {f.Number} {f.Exec} {f.Detail}");
                    return 1;
                }

                var csv = SmcSimulation.ResolveCsv(output, outcome.SimulationName, outcome.JobId, CancellationToken.None);
                if (csv == null)
                {
                    Console.WriteLine("simulation CSV not found");
                    return 1;
                }

                long laserRows = 0;
                // Extremes start at the opposite limits so the first row sets both bounds; Scan
                // rejects a file with no rows.
                double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
                // The callback runs once per data row; positions follows the header's position
                // columns, read here as X then Y.
                var rows = SmcSimulationCsv.Scan(csv, null, (positions, laserOn, command) =>
                {
                    if (laserOn) laserRows++;
                    minX = Math.Min(minX, positions[0]); maxX = Math.Max(maxX, positions[0]);
                    minY = Math.Min(minY, positions[1]); maxY = Math.Max(maxY, positions[1]);
                }, null, CancellationToken.None);
                Console.WriteLine($"csv: {csv}");
                Console.WriteLine($"  {rows} rows, {laserRows} with the laser on, X {minX:0.###} .. {maxX:0.###} mm, Y {minY:0.###} .. {maxY:0.###} mm");
                return 0;
            }
            finally
            {
                // Runs on every exit, early returns and exceptions included, so the journal is
                // always stopped.
                ApiTrace.Stop();
                Console.WriteLine("journal: " + journal);
            }
        }

        private static int Capture(string file)
        {
            // Open reports failure by returning null with a reason and detail rather than
            // throwing, so the reader is disposed only once it exists.
            var reader = CaptureFileReader.Open(file, out var failure, out var detail);
            if (reader == null)
            {
                Console.WriteLine("capture not read: " + failure + " " + detail);
                return 1;
            }

            using (reader)
            {
                var header = reader.Header;
                Console.WriteLine($"capture: {reader.ChannelCount} channels, {reader.SampleIntervalMicroseconds:0.##} us period, started {header.StartedUtc:yyyy-MM-dd HH:mm:ss} UTC, {reader.RowCount} rows{(header.IsRecovered ? " (count recovered)" : string.Empty)}");
                for (var i = 0; i < header.ChannelCount; i++)
                {
                    var signal = header.Signals[i];
                    // A signal may be the X or the Y of a known pair; a signal in no pair prints a
                    // dash.
                    var pair = CaptureSignals.KnownPairs.FirstOrDefault(p => p.XSignal == signal || p.YSignal == signal);
                    Console.WriteLine($"  channel {i}: signal {signal} {pair?.Title ?? "-"} head {CaptureSignals.HeadOf(signal)}{(header.IsTransformed(i) ? " transformed" : string.Empty)}");
                }
                // Dumps a short sample of rows from the start, values joined by semicolons.
                foreach (var row in reader.ReadRowValues(0, 5)) Console.WriteLine("  " + string.Join(";", row));
            }
            return 0;
        }
    }
}
