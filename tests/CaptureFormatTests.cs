/*
 * Round-trips capture files through CaptureRecordFormat, which writes the header and a trailing
 * sample count, and CaptureFileReader, which opens them and reads by row or by channel. Write
 * builds each file by hand with two int channels, so every value is known from its row number. It
 * can leave a torn partial row, or omit or overstate the committed count, to test how the reader
 * recovers the row count from the file length. The last test corrupts single header fields of a
 * valid file to reach each failure Open reports.
 */
using System;
using System.IO;
using SCANcapture.Format;
using Xunit;

namespace Tests
{
    public class CaptureFormatTests
    {
        /// <summary>
        /// A fixed UTC instant so the header's StartedUtc can be compared exactly after reading.
        /// </summary>
        private static readonly DateTime Started = new DateTime(2026, 12, 2, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>Header, rows (row i holds i, -i), an optional torn row, then the row count when given.</summary>
        private static string Write(TempFolder dir, int rows, long? count, int tornBytes = 0)
        {
            // The random name keeps repeated calls within one test from overwriting each other.
            var path = dir.File(Guid.NewGuid().ToString("N") + CaptureRecordFormat.Extension);
            using (var stream = File.Create(path))
            {
                // Only channel 0 carries ChannelTransformed, which IsTransformed reports below.
                // The K factors 1.5 and 2.5 must come back unchanged.
                CaptureRecordFormat.WriteHeader(stream, new CaptureRecordHeader(new uint[] { 20, 21 }, 3u | CaptureRecordFormat.RingBufferFlag, Started, 0, false, 1.5, 2.5, new uint[] { CaptureRecordFormat.ChannelTransformed, 0 }));
                var writer = new BinaryWriter(stream);
                for (var i = 0; i < rows; i++) { writer.Write(i); writer.Write(-i); }
                // Five zero bytes are less than one 8-byte row of two ints, so they stand for a
                // row that was only partly written.
                writer.Write(new byte[tornBytes]);
                writer.Flush();
                // The count is written after the rows. Leaving it out when count is null gives the
                // file whose count has to be recovered.
                if (count.HasValue) CaptureRecordFormat.WriteSampleCount(stream, 2, count.Value);
            }
            return path;
        }

        private static CaptureFileReader Open(string path)
        {
            // Open returns null on failure, and the out values carry the reason into the assertion
            // message.
            var reader = CaptureFileReader.Open(path, out var failure, out var detail);
            Assert.True(reader != null, failure + " " + detail);
            return reader;
        }

        [Fact]
        public void WrittenCaptureReadsByRowAndChannel()
        {
            using var dir = new TempFolder();
            using var reader = Open(Write(dir, 6, 6));

            Assert.Equal((2, 6L, false), (reader.ChannelCount, reader.RowCount, reader.Header.IsRecovered));
            Assert.Equal(30, reader.SampleIntervalMicroseconds);
            Assert.Equal(Started, reader.Header.StartedUtc);
            Assert.Equal((1.5, 2.5), (reader.Header.KFactorA, reader.Header.KFactorB));
            Assert.True(reader.Header.IsTransformed(0));
            Assert.False(reader.Header.IsTransformed(1));

            // Row i was written as (i, -i), so rows 1 and 2 read (1, -1) and (2, -2).
            var rows = reader.ReadRowValues(1, 2);
            Assert.Equal(new[] { new[] { 1, -1 }, new[] { 2, -2 } }, rows);
            // Clamped to the rows there are.
            Assert.Equal(2, reader.ReadRowValues(4, 10).Length);

            var channel = new double[10];
            // Channel 1 from row 4 with room for 10 yields only rows 4 and 5, so the count is 2
            // and the values are -4 and -5.
            Assert.Equal(2, reader.ReadChannel(1, 4, 10, channel));
            Assert.Equal(new[] { -4d, -5d }, channel[..2]);

            var doubles = new[] { new double[3], new double[4] };
            // The indices map in order: doubles[0] receives channel 1 and doubles[1] channel 0.
            // From row 2 there are 4 rows left and 5 are asked for, but the smallest buffer holds
            // 3, so 3 rows are read.
            Assert.Equal(3, reader.ReadChannels(new[] { 1, 0 }, 2, 5, doubles));
            Assert.Equal(new[] { -2d, -3d, -4d }, doubles[0]);
            Assert.Equal(new[] { 2d, 3d, 4d }, doubles[1][..3]);

            var ints = new[] { new int[2] };
            Assert.Equal(2, reader.ReadChannels(new[] { 0 }, 0, 2, ints));
            Assert.Equal(new[] { 0, 1 }, ints[0]);
            // One bad channel reads nothing for the whole batch.
            Assert.Equal(0, reader.ReadChannels(new[] { 0, 2 }, 0, 2, new[] { new int[2], new int[2] }));
        }

        [Fact]
        public void RowCountIsRecoveredFromTheFileLength()
        {
            using var dir = new TempFolder();
            // Four full rows plus 5 torn bytes recover 4 rows; the partial row is dropped and the
            // header is marked recovered.
            using (var uncommitted = Open(Write(dir, 4, null, tornBytes: 5)))
            {
                Assert.Equal((4L, true), (uncommitted.RowCount, uncommitted.Header.IsRecovered));
                Assert.Equal(new[] { 3, -3 }, uncommitted.ReadRowValues(3, 1)[0]);
            }
            // A committed count of 9 with only 3 rows of data loses to the file length.
            using (var overstated = Open(Write(dir, 3, 9)))
            {
                Assert.Equal((3L, true), (overstated.RowCount, overstated.Header.IsRecovered));
            }
            // An empty file with no count reads as 0 rows and is not marked recovered; reading row
            // 0 then returns an empty array.
            using (var empty = Open(Write(dir, 0, null)))
            {
                Assert.Equal((0L, false), (empty.RowCount, empty.Header.IsRecovered));
                Assert.Empty(empty.ReadRowValues(0, 1));
            }
        }

        [Fact]
        public void OpenReportsWhyAFileIsNotACapture()
        {
            using var dir = new TempFolder();
            var good = File.ReadAllBytes(Write(dir, 1, 1));

            // Writes the bytes under a fresh name and asserts that Open refuses them, returning
            // the reason.
            CaptureReadFailure Fails(byte[] bytes, out string detail)
            {
                var path = dir.File(Guid.NewGuid().ToString("N") + ".scap");
                File.WriteAllBytes(path, bytes);
                Assert.Null(CaptureFileReader.Open(path, out var failure, out detail));
                return failure;
            }

            // Twenty bytes cut the header short, which is checked before any field is read.
            Assert.Equal(CaptureReadFailure.TooShort, Fails(good[..20], out _));

            var notCapture = (byte[])good.Clone();
            // Flipping the first byte is enough for the file not to be recognised as a capture.
            notCapture[0] ^= 0xFF;
            Assert.Equal(CaptureReadFailure.NotCaptureFile, Fails(notCapture, out _));

            var version = (byte[])good.Clone();
            // The 16-bit version at offset 4 is set to 2, and the detail carries the version that
            // was read.
            BitConverter.GetBytes((short)2).CopyTo(version, 4);
            Assert.Equal(CaptureReadFailure.UnknownVersion, Fails(version, out var detail));
            Assert.Equal("2", detail);

            var channels = (byte[])good.Clone();
            // The 16-bit channel count at offset 6 is set one past MaxChannels; the detail "65"
            // gives the count that was read.
            BitConverter.GetBytes((short)(CaptureRecordFormat.MaxChannels + 1)).CopyTo(channels, 6);
            Assert.Equal(CaptureReadFailure.BadChannelCount, Fails(channels, out detail));
            Assert.Equal("65", detail);

            // A missing file has no specific reason and reports Exception.
            Assert.Null(CaptureFileReader.Open(dir.File("none.scap"), out var missing, out _));
            Assert.Equal(CaptureReadFailure.Exception, missing);
        }
    }
}
