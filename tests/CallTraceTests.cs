/*
 * Exercises ApiTrace, a static journal that is started on a folder with a file prefix and optional
 * header lines. It then takes call, step and note records as tab-separated lines and is stopped.
 * The tests check the record layout while the journal is still writing, that a full part rolls
 * over into a numbered successor, and that starting removes older files of the same prefix.
 * Because ApiTrace is static, every Start is matched by a Stop so that the next test finds it
 * disabled.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Diagnostics.CallTrace;
using Xunit;

namespace Tests
{
    public class CallTraceTests
    {
        /// <summary>
        /// FileShare.ReadWrite lets the read open the log while the journal still holds it open for
        /// writing.
        /// </summary>
        private static string ReadShared(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void CallsStepsAndNotesLandInTheJournal()
        {
            using var dir = new TempFolder();
            // Start returns null when it succeeds. Each header line comes back with a leading "#
            // ", and a blank line follows the header block, as the checks below expect.
            Assert.Null(ApiTrace.Start(dir.Path, "calls", 5, 1, new[] { "run 1", "machine A" }));
            try
            {
                Assert.True(ApiTrace.Enabled);
                // The mark from Begin goes to Call, which appends the elapsed time as a last field
                // ending in "ms".
                var begin = ApiTrace.Begin();
                ApiTrace.Call(begin, "slsc_job_begin", "-> 0");
                ApiTrace.Step("Define", "begin");
                // Disposing the scope flushes the journal, which is what lets the file be read
                // below before Stop runs.
                using (ApiTrace.Critical())
                {
                    ApiTrace.Note("inside the critical scope");
                }

                // The scope flushed, so the lines are on disk while the journal still runs.
                var file = Directory.GetFiles(dir.Path, "calls_*.log").Single();
                // The first two fields of each record are sliced off, so the checks ignore them; a
                // Note without a category leaves its third field empty.
                var lines = ReadShared(file).Split("\r\n");
                Assert.Equal(new[] { "# run 1", "# machine A", "" }, lines[..3]);
                var call = lines[3].Split('\t');
                Assert.Equal(new[] { "CALL", "slsc_job_begin", "-> 0" }, call[2..5]);
                Assert.EndsWith("ms", call[5]);
                Assert.Equal(new[] { "STEP", "Define", "begin" }, lines[4].Split('\t')[2..]);
                Assert.Equal(new[] { "NOTE", "", "inside the critical scope" }, lines[5].Split('\t')[2..]);
            }
            finally
            {
                // Stop sits in finally so a failed assertion cannot leave the static journal
                // enabled for later tests.
                ApiTrace.Stop();
            }
            Assert.False(ApiTrace.Enabled);
        }

        [Fact]
        public void APartRollsOverAtItsSize()
        {
            using var dir = new TempFolder();
            Assert.Null(ApiTrace.Start(dir.Path, "roll", 0, 1, null));
            var text = new string('x', 1000);
            // 1100 notes of 1000 characters come to more than one 1024 * 1024 byte part but well
            // under two, so exactly two parts are expected.
            for (var i = 0; i < 1100; i++) ApiTrace.Note(text);
            ApiTrace.Stop();

            // The ordinal sort puts the first part before the one ending in _002.
            var parts = Directory.GetFiles(dir.Path, "roll_*.log").OrderBy(p => p, System.StringComparer.Ordinal).ToArray();
            Assert.Equal(2, parts.Length);
            Assert.EndsWith("_002.log", parts[1]);
            Assert.EndsWith("# ---- continues in part 2 ----\r\n", File.ReadAllText(parts[0]));
            // A part rolls over only after it has reached the size, so the size is a lower bound
            // on the first part, not a cap.
            Assert.True(new FileInfo(parts[0]).Length >= 1024 * 1024);
        }

        [Fact]
        public void StartPrunesOldFilesOfItsPrefix()
        {
            using var dir = new TempFolder();
            // The 20 ms gaps give the four old files distinct timestamps, from oldest to newest.
            for (var i = 0; i < 4; i++)
            {
                File.WriteAllText(dir.File("prune_old" + i + ".log"), "old");
                Thread.Sleep(20);
            }
            File.WriteAllText(dir.File("other_old.log"), "not ours");

            // With 3, the two newest old files survive beside the new journal file. Together with
            // the foreign file that makes the four names left.
            Assert.Null(ApiTrace.Start(dir.Path, "prune", 3, 1, null));
            ApiTrace.Stop();

            var left = Directory.GetFiles(dir.Path).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(4, left.Length);
            Assert.Contains("other_old.log", left);
            Assert.Contains("prune_old2.log", left);
            Assert.Contains("prune_old3.log", left);
        }
    }
}
