/*
 * Checks the backend on small inputs: the planner turning a job into commands, ForSending wrapping
 * commands for the controller, the rewrite of a machine configuration into a simulation copy, the
 * scan of simulator CSV output and the naming of result codes. Each test builds its input in a
 * temporary folder or in memory and asserts exact outputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Motion.SmcBackend;
using SCANjob.Format;
using Xunit;

namespace Tests
{
    public class BackendTests
    {
        /// <summary>
        /// Builds a bare command with only kind, position and wait time set, for tests that care
        /// about order rather than content.
        /// </summary>
        private static SmcJobCommand Cmd(SmcJobCommandKind kind, double x = 0, double y = 0, double seconds = 0)
        {
            return new SmcJobCommand { Kind = kind, X = x, Y = y, Seconds = seconds };
        }

        [Fact]
        public void PlannerBuildsTheCommandStreamOfAReadJob()
        {
            using var dir = new TempFolder();
            var job = JobReader.Read(Jobs.Write(dir, Jobs.Sample())).Document;
            // Laser output on channel 2 scaled by SmcLaserOutput.DacMax; in the WriteAnalog
            // commands below, a pen power of 40 % shows up as value 0.4.
            var laser = new SmcLaserOutput(2, SmcLaserOutput.DacMax, 50, false);

            var plan = SmcJobPlanner.Build(job, ChordFlattener.DefaultToleranceMm, true, 1, 2, laser);

            Assert.True(plan.Success);
            var kinds = plan.Commands.Select(c => c.Kind).ToArray();
            // One pass over the detail path: a jump, the half circle as two arcs and a closing
            // line; it appears twice, the second copy tagged Pass 2.
            var detailPass = new[] { SmcJobCommandKind.Jump, SmcJobCommandKind.Arc, SmcJobCommandKind.Arc, SmcJobCommandKind.Line };
            var expected = new[] { SmcJobCommandKind.SetMarkSpeed, SmcJobCommandKind.SetLaserPulses, SmcJobCommandKind.WriteAnalog,
                    SmcJobCommandKind.Jump, SmcJobCommandKind.Line, SmcJobCommandKind.Line, SmcJobCommandKind.Line, SmcJobCommandKind.Line,
                    // Same pen and speed: no speed or laser commands before the second path.
                    SmcJobCommandKind.Jump, SmcJobCommandKind.Line,
                    // Pen 2 has no frequency: power only.
                    SmcJobCommandKind.SetMarkSpeed, SmcJobCommandKind.WriteAnalog }
                .Concat(detailPass).Concat(detailPass)
                .Concat(new[] { SmcJobCommandKind.SetMarkSpeed, SmcJobCommandKind.SetLaserPulses, SmcJobCommandKind.WriteAnalog,
                    SmcJobCommandKind.Jump, SmcJobCommandKind.Line, SmcJobCommandKind.Jump });
            Assert.Equal(expected, kinds);

            var c = plan.Commands;
            Assert.Equal(new[] { 500d, 250d, 100d }, c.Where(x => x.Kind == SmcJobCommandKind.SetMarkSpeed).Select(x => x.Speed));
            Assert.Equal((25e-6, 25e-6), (c[1].HalfPeriod, c[1].PulseLength));
            Assert.Equal((2, 0.4), (c[2].Channel, c[2].Value));
            // The closing edge returns to the square's start.
            Assert.Equal((0d, 0d), (c[7].X, c[7].Y));
            // The half circle is split at 90°, its first piece ending at the bottom.
            Assert.Equal(20, c[13].X, 9);
            Assert.Equal(-5, c[13].Y, 9);
            Assert.Equal(2, c[17].Pass);
            // The stream ends with a jump to (1, 2) after the last mark.
            Assert.Equal((1d, 2d), (c[^1].X, c[^1].Y));
            Assert.Equal(new[] { 40d, 60d, 0d }, plan.PenPowerPercents);
            // Only marked length counts, each piece divided by its pen's speed: 40 mm at 500, 10
            // mm at 500, two passes of a 5π mm arc plus 5 mm at 250, and 10 mm at 100, about
            // 0.3657 s.
            Assert.Equal(40 / 500d + 10 / 500d + 2 * (5 * Math.PI + 5) / 250 + 10 / 100d, plan.EstimatedSeconds, 9);
        }

        [Fact]
        public void PlannerRefusesWhatItCannotPlan()
        {
            Assert.Equal(SmcPlanFailure.NoDocument, SmcJobPlanner.Build(null, 0.01).Failure);

            // A single-point polyline has nothing to mark, so the job counts as empty.
            var dot = new JobPath(1, "", false, new JobShape[] { new JobPoly(new[] { Jobs.P(1, 1) }) });
            Assert.Equal(SmcPlanFailure.Empty, SmcJobPlanner.Build(new JobDocument(null, new[] { dot }, JobPoint.Origin, "", DateTime.MinValue, "", 0), 0.01).Failure);

            var still = new JobPen(1, "Still", 0, 10, 0, 0, 0, 0, 1);
            var line = new JobPath(1, "", false, new JobShape[] { new JobLine(Jobs.P(0, 0), Jobs.P(1, 0)) });
            // The pen named Still yields NoSpeed, with its name returned as the failure argument.
            var plan = SmcJobPlanner.Build(new JobDocument(new[] { still }, new[] { line }, JobPoint.Origin, "", DateTime.MinValue, "", 0), 0.01);
            Assert.Equal((SmcPlanFailure.NoSpeed, "Still", false), (plan.Failure, plan.FailureArgument, plan.Success));
        }

        [Fact]
        public void ForSendingBracketsTheRecordingAndSeparatesJumps()
        {
            var commands = new[]
            {
                Cmd(SmcJobCommandKind.Jump, 1), Cmd(SmcJobCommandKind.Jump, 2), Cmd(SmcJobCommandKind.Wait, seconds: 0.5),
                Cmd(SmcJobCommandKind.Jump, 3), new SmcJobCommand { Kind = SmcJobCommandKind.SetMarkSpeed, Speed = 500 },
                Cmd(SmcJobCommandKind.JumpMinTime, 4), Cmd(SmcJobCommandKind.Line, 5),
            };
            // Recording of channels 1 and 2 every 1e-5 s in ring mode; its last value, 0.01,
            // becomes the wait after the record start and before the stop.
            var recording = new SmcRecording(new uint[] { 1, 2 }, 1e-5, true, 0.01);

            var sent = SmcJobCommands.ForSending(commands, recording);

            // The first jump follows the record start's wait; the second jump and the JumpMinTime
            // each get a separator, the latter even with SetMarkSpeed between; the third jump
            // already follows the 0.5 s wait and gets none.
            Assert.Equal(new[]
            {
                SmcJobCommandKind.StartRawRecord, SmcJobCommandKind.Wait, SmcJobCommandKind.Jump, SmcJobCommandKind.Wait, SmcJobCommandKind.Jump,
                SmcJobCommandKind.Wait, SmcJobCommandKind.Jump, SmcJobCommandKind.SetMarkSpeed, SmcJobCommandKind.Wait, SmcJobCommandKind.JumpMinTime,
                SmcJobCommandKind.Line, SmcJobCommandKind.Wait, SmcJobCommandKind.StopRecord,
            }, sent.Select(c => c.Kind));
            Assert.Equal(new[] { 0.01, SmcJobCommands.SeparatorSeconds, 0.5, SmcJobCommands.SeparatorSeconds, 0.01 },
                sent.Where(c => c.Kind == SmcJobCommandKind.Wait).Select(c => c.Seconds));
            Assert.Equal(SmcJobCommands.NoPath, sent[0].PathOrder);
            Assert.Equal("1,2 · 0.00001 s · ring", sent[0].Describe());
            // With no recording the same array comes back, not a copy.
            Assert.Same(commands, SmcJobCommands.WithRecording(commands, null));

            Assert.Equal("500 mm/s", sent[7].Describe());
            Assert.Equal("slsc_job_set_mark_speed", sent[7].FunctionName);
            Assert.Equal("X 4 · Y 0 mm · 0 s", sent[9].Describe());
            Assert.Equal("slsc_job_jump_min_time", sent[9].FunctionName);
            Assert.Equal("slsc_job_arc", Cmd(SmcJobCommandKind.Arc).FunctionName);
        }

        private static readonly XNamespace Cfg = "SCANmotionControl";

        /// <summary>
        /// Writes Machine.xml into a src subfolder, wrapping the given XML in a root element in the
        /// SCANmotionControl namespace, and returns its path.
        /// </summary>
        private static string Source(TempFolder dir, string general)
        {
            var folder = Path.Combine(dir.Path, "src");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "Machine.xml");
            File.WriteAllText(path, "<Configuration xmlns=\"SCANmotionControl\">" + general + "</Configuration>");
            return path;
        }

        [Fact]
        public void SimulationXmlIsAnAbsoluteSimulationCopy()
        {
            using var dir = new TempFolder();
            var source = Source(dir, "<GeneralConfig><ProgramFileDirectory>Program</ProgramFileDirectory><LogConfig><LogfilePath>log.txt</LogfilePath></LogConfig>" +
                "<CorrectionFilePath>[BaseDirectoryPath]/Head.ct5</CorrectionFilePath><CorrectionFilePath>elsewhere/Other.ct5</CorrectionFilePath>" +
                "<SimulationConfig><SimulationMode>Hardware</SimulationMode></SimulationConfig></GeneralConfig>");
            var src = Path.GetDirectoryName(source);
            // Head.ct5 sits beside the configuration and Other.ct5 only under CorrectionFiles, so
            // both correction paths can be found.
            File.WriteAllText(Path.Combine(src, "Head.ct5"), "");
            Directory.CreateDirectory(Path.Combine(src, "CorrectionFiles"));
            File.WriteAllText(Path.Combine(src, "CorrectionFiles", "Other.ct5"), "");
            var run = dir.File("run");

            var written = SmcSimulationXml.Write(source, dir.File("sim"), run, true, out var changes);

            Assert.Equal(Path.Combine(dir.File("sim"), "Machine_Simulation.xml"), written);
            var general = XDocument.Load(written).Root.Element(Cfg + "GeneralConfig");
            string Value(XElement parent, string name) => parent.Element(Cfg + name).Value;
            // BaseDirectoryPath is inserted as the first element and set to the source folder,
            // which the relative paths are resolved against.
            Assert.Equal("BaseDirectoryPath", general.Elements().First().Name.LocalName);
            Assert.Equal(src, Value(general, "BaseDirectoryPath"));
            Assert.Equal(Path.Combine(src, "Program"), Value(general, "ProgramFileDirectory"));
            var corrections = general.Elements(Cfg + "CorrectionFilePath").Select(e => e.Value).ToArray();
            // A path using the [BaseDirectoryPath] placeholder stays as written;
            // elsewhere/Other.ct5 does not exist and is resolved to the file of that name under
            // CorrectionFiles.
            Assert.Equal(new[] { "[BaseDirectoryPath]/Head.ct5", Path.Combine(src, "CorrectionFiles", "Other.ct5") }, corrections);
            var simulation = general.Element(Cfg + "SimulationConfig");
            Assert.Equal(("Simulation", run + "/", "false", "false"),
                (Value(simulation, "SimulationMode"), Value(simulation, "SimOutputFileDirectory"), Value(simulation, "BinaryOutput"), Value(simulation, "DisableFileOutput")));
            Assert.Equal("WarningOnly", Value(general, "DynamicViolationReaction"));
            // The log is redirected to Log/Log.txt under the run folder.
            Assert.Equal(Path.Combine(run, "Log", "Log.txt"), Value(general.Element(Cfg + "LogConfig"), "LogfilePath"));
            Assert.Contains("SimulationMode Hardware → Simulation", changes);
            // Changes read name, old value, arrow, new value, with a dash for a setting that was
            // absent.
            Assert.Contains("DynamicViolationReaction - → WarningOnly", changes);
        }

        [Fact]
        public void SimulationXmlRefusesWhatCannotBeSimulated()
        {
            using var dir = new TempFolder();
            var none = Assert.Throws<SmcSimulationXmlException>(() => SmcSimulationXml.Write(Source(dir, "<Other />"), dir.File("sim"), dir.File("run"), false, out _));
            Assert.Equal(SmcSimulationXmlFault.NoGeneralConfig, none.Fault);

            var missing = Assert.Throws<SmcSimulationXmlException>(() => SmcSimulationXml.Write(
                Source(dir, "<GeneralConfig><CorrectionFilePath>Gone.ct5</CorrectionFilePath></GeneralConfig>"), dir.File("sim"), dir.File("run"), false, out _));
            // A correction file that cannot be found is refused, with the path as written in the
            // configuration as the argument.
            Assert.Equal((SmcSimulationXmlFault.NoCorrection, "Gone.ct5"), (missing.Fault, missing.Argument));
        }

        private sealed class Reports : IProgress<double>
        {
            public readonly List<double> Values = new List<double>();
            public void Report(double value) => Values.Add(value);
        }

        private static long Scan(TempFolder dir, string text, out SmcCsvHeader header, List<(double[] Positions, bool Laser, int Command)> rows = null, Reports progress = null)
        {
            var path = dir.File(Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, text);
            SmcCsvHeader seen = null;
            // Positions are cloned before storing so each kept row has its own array, whatever the
            // scanner does with the one it passes.
            var count = SmcSimulationCsv.Scan(path, h => seen = h, (p, laser, command) => rows?.Add(((double[])p.Clone(), laser, command)), progress, CancellationToken.None);
            header = seen;
            return count;
        }

        [Fact]
        public void CsvScanReadsHeaderLimitsAndRows()
        {
            using var dir = new TempFolder();
            var rows = new List<(double[] Positions, bool Laser, int Command)>();
            var progress = new Reports();
            // Header lines start with '#': two monitoring limit lines with one value per axis,
            // spaces after the ';' allowed, then the column names.
            var count = Scan(dir, "# Monitoring Limit Velocity: 100;200\n# Monitoring Limit Acceleration: 1e6; 2e6\n" +
                "# Time;Displaced X Position;Displaced Y Position;LaserSignal;CommandCount\n" +
                "0.00001;1.5;-2.25;0;3\n0.00002;1e-3;+2;1;14\n", out var header, rows, progress);

            Assert.Equal(2, count);
            Assert.Equal(new[] { "Displaced X Position", "Displaced Y Position" }, header.PositionNames);
            // Columns count from zero with Time at 0, so LaserSignal is 3 and CommandCount 4.
            Assert.Equal((3, 4), (header.LaserColumn, header.CommandColumn));
            Assert.Equal(200, header.Limit("Velocity", 1));
            // Limit names match without regard to case and axes index from zero; an unknown limit
            // gives NaN.
            Assert.Equal(1e6, header.Limit("acceleration", 0));
            Assert.True(double.IsNaN(header.Limit("Jerk", 0)));
            Assert.Equal(new[] { 1.5, -2.25 }, rows[0].Positions);
            Assert.Equal((false, 3), (rows[0].Laser, rows[0].Command));
            // Exponents and a leading plus sign both parse: 1e-3 is 0.001 and +2 is 2.
            Assert.Equal(new[] { 0.001, 2 }, rows[1].Positions);
            Assert.Equal((true, 14), (rows[1].Laser, rows[1].Command));
            Assert.Equal(1.0, progress.Values.Last());
        }

        [Fact]
        public void CsvScanRejectsWhatIsNotASimulation()
        {
            using var dir = new TempFolder();
            SmcCsvFormatException Rejected(string text) => Assert.Throws<SmcCsvFormatException>(() => Scan(dir, text, out _));

            Assert.Equal((SmcCsvError.NoHeader, 0L), (Rejected("0.1;1;2\n").Reason, Rejected("0.1;1;2\n").Line));
            // Columns named X and Y alone are not taken as position columns.
            Assert.Equal(SmcCsvError.NoPosition, Rejected("# Time;X;Y\n0.1;1;2\n").Reason);
            Assert.Equal(SmcCsvError.NoRows, Rejected("# Time;Displaced X Position\n").Reason);
            var bad = Rejected("# Time;Displaced X Position;LaserSignal\n0.1;1;0\n\n0.2;abc;1\n");
            Assert.Equal((SmcCsvError.BadRow, 4L), (bad.Reason, bad.Line));
            Assert.Equal("BadRow (line 4)", bad.Message);
            // A row with fewer fields than the header names is refused at its own line.
            Assert.Equal(2L, Rejected("# Time;Displaced X Position;LaserSignal\n0.1;1\n").Line);
        }

        [Fact]
        public void CodesAreDescribedBitByBit()
        {
            Assert.Equal("OK", SmcCodes.Describe(0));
            // 0x80000801 sets bits 0, 11 and 31, giving three names joined by '|'.
            Assert.Equal("InErrorState|NotAllowedInCurrentMode|InvalidOrMissingDongle", SmcCodes.Describe(0x80000801u));
            // A set bit without a name prints as Bit followed by its index, here 8.
            Assert.Equal("UnplausibleOrUnknownParameter|Bit8", SmcCodes.Describe((1u << 6) | (1u << 8)));
            // SmcResult shows the function, the code in eight hex digits and its bit names in
            // parentheses; 1 << 7 is 0x00000080.
            Assert.Equal("slsc_job_line = 0x00000080 (JobStructureNotValid)", SmcResult.Of("slsc_job_line", 1u << 7).ToString());
        }
    }
}
