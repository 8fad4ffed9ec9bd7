using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using SCANjob.Format;
using Xunit;

// ApiTrace is process-wide, and the simulation tests journal through it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh folder per test, removed afterwards.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "scanner-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        /// <summary>The plainest configuration the device stand-in and SmcSimulationXml accept.</summary>
        public string Config(string mode)
        {
            var path = File("Config_" + mode + ".xml");
            System.IO.File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Configuration xmlns=\"SCANmotionControl\">\n  <GeneralConfig>\n" +
                "    <SimulationConfig>\n      <SimulationMode>" + mode + "</SimulationMode>\n      <SimOutputFileDirectory>out</SimOutputFileDirectory>\n    </SimulationConfig>\n  </GeneralConfig>\n</Configuration>\n");
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    public static class Jobs
    {
        /// <summary>
        /// A closed square and a line with pen 1, an arc and a line with pen 2 (two passes), and a
        /// line whose pen 9 the job doesn't list.
        /// </summary>
        public static JobDocument Sample()
        {
            var pens = new[]
            {
                new JobPen(1, "Cut", 500, 40, 20000, 100, 100, 50, 1, "#ff0000"),
                new JobPen(2, "Fill", 250, 60, 0, 100, 100, 50, 2, "#800000FF"),
            };
            var paths = new[]
            {
                new JobPath(1, "outline", true, new JobShape[] { new JobPoly(new[] { P(0, 0), P(10, 0), P(10, 10), P(0, 10) }) }),
                new JobPath(1, "outline", false, new JobShape[] { new JobLine(P(0, -5), P(10, -5)) }),
                new JobPath(2, "detail", false, new JobShape[] { new JobArc(P(20, 0), 5, 180, 360, true), new JobLine(P(25, 0), P(30, 0)) }),
                new JobPath(9, "loose", false, new JobShape[] { new JobLine(P(0, 20), P(10, 20)) }),
            };
            return new JobDocument(pens, paths, JobPoint.Origin, "tests", new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc),
                                   "sample.dxf", 1.25, new JobTransform(1, 1, 90, false, true));
        }

        public static JobPoint P(double x, double y) => new JobPoint(x, y);

        /// <summary>A job file written by the project's own writer.</summary>
        public static string Write(TempFolder dir, JobDocument document, string name = "job.sjob")
        {
            var path = dir.File(name);
            JobWriter.Write(path, document);
            return path;
        }

        /// <summary>A package with the given entries; a null entry is left out.</summary>
        public static string Zip(TempFolder dir, string manifest, string paths)
        {
            var path = dir.File(Guid.NewGuid().ToString("N") + ".sjob");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var (name, text) in new[] { ("manifest.xml", manifest), ("paths.xml", paths) })
                {
                    if (text == null) continue;
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
                    writer.Write(text);
                }
            }
            return path;
        }
    }
}
