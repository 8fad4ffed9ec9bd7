/*
 * Checks the job reader and sequencer. JobReader opens a zip holding a manifest and paths.xml,
 * from a path or from a stream, and reports a status, a detail and warnings; TryReadSummary
 * returns only the summary figures. JobSequence turns a document into flattened paths with mark
 * and jump lengths per path and in total. Jobs.Sample and Jobs.Write supply a full sample job, and
 * Jobs.Zip builds an archive from manifest and paths text, where null leaves paths.xml out.
 */
using System;
using System.IO;
using System.Linq;
using SCANjob.Format;
using Xunit;

namespace Tests
{
    public class JobFormatTests
    {
        /// <summary>
        /// The smallest valid paths.xml: one path on pen 1 holding a single line.
        /// </summary>
        private const string Paths = "<Paths><Path PenId=\"1\"><Line X1=\"0\" Y1=\"0\" X2=\"1\" Y2=\"1\" /></Path></Paths>";

        /// <summary>
        /// Defaults to schema 1.2 in millimetres, the case that reads without warnings.
        /// </summary>
        private static string Manifest(string version = "1.2", string units = "mm")
        {
            return "<SCANjob SchemaVersion=\"" + version + "\" Units=\"" + units + "\"><Meta CreatedBy=\"x\" /></SCANjob>";
        }

        [Fact]
        public void WrittenJobReadsBackFromPathAndStream()
        {
            using var dir = new TempFolder();
            var path = Jobs.Write(dir, Jobs.Sample());

            var read = JobReader.Read(path);
            Assert.Equal(JobReadStatus.Success, read.Status);
            var job = read.Document;
            Assert.Equal("tests", job.CreatedBy);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc), job.CreatedUtc);
            Assert.Equal("sample.dxf", job.SourceDrawing);
            Assert.Equal(1.25, job.EstimatedSeconds);
            Assert.Equal(90, job.Transform.RotationDeg);
            Assert.True(job.Transform.MirrorY);
            Assert.Equal(new[] { "#FF0000", "#0000FF" }, job.Pens.Select(p => p.Color));
            Assert.Equal(2, job.FindPen(2).Passes);
            // Pen 9 matches neither of the two pens, which the sequence test relies on for the
            // default pen.
            Assert.Equal(new[] { 1, 1, 2, 9 }, job.Paths.Select(p => p.PenId));
            Assert.True(job.Paths[0].IsClosed);
            // The square is stored as four corners with IsClosed set; the closing edge is added
            // only when the job is sequenced.
            Assert.Equal(new[] { Jobs.P(0, 0), Jobs.P(10, 0), Jobs.P(10, 10), Jobs.P(0, 10) }, ((JobPoly)job.Paths[0].Shapes[0]).Points);
            var arc = (JobArc)job.Paths[2].Shapes[0];
            // The arc centred at (20, 0) with radius 5 runs from 180 to 360 degrees, so it starts
            // at (15, 0) and ends at (25, 0); the next shape ends at (30, 0).
            Assert.Equal((Jobs.P(20, 0), 5d, 180d, 360d, true), (arc.Center, arc.Radius, arc.StartAngleDeg, arc.EndAngleDeg, arc.IsCounterClockwise));
            Assert.Equal(Jobs.P(30, 0), job.Paths[2].Shapes[1].End);

            using (var stream = File.OpenRead(path))
            {
                var again = JobReader.Read(stream);
                Assert.Equal(JobReadStatus.Success, again.Status);
                Assert.Equal(4, again.Document.Paths.Count);
                // The caller keeps the stream.
                Assert.True(stream.CanRead);
            }
        }

        [Fact]
        public void SummaryReadsTheManifestOnly()
        {
            using var dir = new TempFolder();
            var path = Jobs.Write(dir, Jobs.Sample());

            // Four paths and two pens, matching the full read above.
            Assert.Equal(JobReadStatus.Success, JobReader.TryReadSummary(path, out var summary));
            Assert.Equal(("1.2", "mm", "tests", "sample.dxf", 1.25, 4, 2),
                (summary.SchemaVersion, summary.Units, summary.CreatedBy, summary.SourceDrawing, summary.EstimatedSeconds, summary.PathCount, summary.PenCount));

            // A missing file also clears the out summary to null.
            Assert.Equal(JobReadStatus.FileNotFound, JobReader.TryReadSummary(dir.File("none.sjob"), out summary));
            Assert.Null(summary);
            // The version check applies to the summary too, even with paths.xml missing from the
            // archive.
            Assert.Equal(JobReadStatus.UnsupportedVersion, JobReader.TryReadSummary(Jobs.Zip(dir, Manifest("2.0"), null), out _));
        }

        [Fact]
        public void SequenceFlattensClosesAndMeasuresTravel()
        {
            var sequence = JobSequence.Build(Jobs.Sample(), ChordFlattener.DefaultToleranceMm);

            Assert.Equal(4, sequence.Paths.Count);
            var square = sequence.Paths[0];
            // The closing edge ends where the square began.
            Assert.Equal(5, square.Points.Count);
            Assert.Equal(Jobs.P(0, 0), square.End);
            // Four sides of 10 give 40 mm of marking. The square starts at the origin, so no jump
            // leads into it.
            Assert.Equal(40, square.MarkLengthMm, 9);
            Assert.Equal(0, square.JumpInMm, 9);

            var line = sequence.Paths[1];
            // The jump into the line runs 5 mm from the square's end at the origin.
            Assert.Equal(5, line.JumpInMm, 9);

            var detail = sequence.Paths[2];
            // The arc becomes SegmentCount chords; the arc's start point and the following line's
            // end add the 2 extra points.
            int arcSegments = ChordFlattener.SegmentCount(5, 180, ChordFlattener.DefaultToleranceMm);
            Assert.Equal(arcSegments + 2, detail.Points.Count);
            Assert.Equal(15, detail.Start.X, 9);
            // Half a circle of radius 5 gives 5π, plus the 5 mm line from (25, 0) to (30, 0).
            Assert.Equal(5 * Math.PI + 5, detail.MarkLengthMm, 9);
            // Approach from (10,-5) plus one return from end to start for the second pass.
            Assert.Equal(Math.Sqrt(50) + 15, detail.JumpMm, 9);

            var loose = sequence.Paths[3];
            // A path whose pen is not defined falls back to the default pen, which marks at 100
            // mm/s.
            Assert.Equal(JobPen.DefaultName, loose.Pen.Name);
            Assert.Equal(100, loose.Pen.SpeedMmPerSec);

            // 40 for the square, 10 for the line, the arc path twice for its two passes, and 10
            // for the loose path.
            Assert.Equal(40 + 10 + 2 * (5 * Math.PI + 5) + 10, sequence.MarkLengthMm, 9);
            // The jump total adds the 5 mm into the line, the arc path's jumps, and a 30 by 20
            // jump to the loose path's start.
            Assert.Equal(5 + detail.JumpMm + Math.Sqrt(30 * 30 + 20 * 20), sequence.JumpLengthMm, 9);
            // FindBySource looks a sequenced path up by its index in the document.
            Assert.Same(detail, sequence.FindBySource(2));
        }

        [Fact]
        public void ReaderReportsWhyAFileIsNotAJob()
        {
            using var dir = new TempFolder();
            Assert.Equal(JobReadStatus.FileNotFound, JobReader.Read(dir.File("none.sjob")).Status);

            // A file that is not a zip is InvalidFormat, not FileNotFound.
            File.WriteAllText(dir.File("text.sjob"), "not a zip");
            Assert.Equal(JobReadStatus.InvalidFormat, JobReader.Read(dir.File("text.sjob")).Status);

            var missing = JobReader.Read(Jobs.Zip(dir, Manifest(), null));
            Assert.Equal((JobReadStatus.InvalidFormat, "paths.xml is missing"), (missing.Status, missing.Detail));
            Assert.False(missing.HasDocument);

            // A newer major version, units other than mm, and a path holding only unknown shapes
            // are each refused with their own status.
            Assert.Equal(JobReadStatus.UnsupportedVersion, JobReader.Read(Jobs.Zip(dir, Manifest("2.0"), Paths)).Status);
            Assert.Equal(JobReadStatus.InvalidUnits, JobReader.Read(Jobs.Zip(dir, Manifest(units: "in"), Paths)).Status);
            Assert.Equal(JobReadStatus.NoPaths, JobReader.Read(Jobs.Zip(dir, Manifest(), "<Paths><Path><Spline /></Path></Paths>")).Status);
        }

        [Fact]
        public void NewerMinorReadsWithWarnings()
        {
            using var dir = new TempFolder();
            // A newer minor version still reads, with one warning for the version and one counting
            // the skipped shapes.
            var read = JobReader.Read(Jobs.Zip(dir, Manifest("1.5"), Paths.Replace("</Path>", "<Spline /></Path>")));

            Assert.Equal(JobReadStatus.SuccessWithWarnings, read.Status);
            Assert.True(read.HasDocument);
            Assert.Equal(new[] { "schema minor 1.5 is newer than 1.2", "1 unknown shape element(s) skipped" }, read.Warnings);
            // An older minor version reads cleanly with no warnings.
            Assert.Equal(JobReadStatus.Success, JobReader.Read(Jobs.Zip(dir, Manifest("1.0"), Paths)).Status);
        }
    }
}
