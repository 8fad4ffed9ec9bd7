using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace SCANcapture.Format
{
    /// <summary>
    /// No-I/O layout logic for the .scap capture column store, shared by the
    /// writer and the readers.
    ///
    /// Layout (v3) — fixed header followed by row-major payload:
    ///
    ///   off size  field
    ///    0   4    int32   magic                       = Magic
    ///    4   2    int16   version                     = Version
    ///    6   2    int16   channelCount               = header.Signals.Length
    ///    8   4    uint32  period                      (samples/row = Period &amp; 0x3fffffff)
    ///   12   8    int64   startedUtc                  DateTime.Ticks
    ///   20   8    double  kFactorA                    informational; rows are raw
    ///   28   8    double  kFactorB                    evaluator codes
    ///   36  cc*4  uint32  signals[channelCount]       mapper signal IDs, global slot order
    ///   36+cc*4  cc*4 uint32  channelFlags[channelCount]
    ///               bit 0 Transformed
    ///   36+cc*8  8    int64   row count, updated in place
    ///
    ///   44+cc*8  int32[channelCount] raw evaluator codes, row by row
    /// </summary>
    public static class CaptureRecordFormat
    {
        public const string Extension = ".scap";

        public const int Magic = 1346454355;

        public const short Version = 3;

        /// <summary>
        /// Per-channel flag: this channel was transformed by the producer.
        /// </summary>
        public const uint ChannelTransformed = 1u;

        public const int MaxChannels = 64;

        /// <summary>Magic + version + channelCount + period + ticks + kA + kB.</summary>
        public const int FixedHeaderSize = 4 + 2 + 2 + 4 + 8 + 8 + 8;

        public const int BytesPerValue = 4;

        /// <summary>
        /// Microseconds per sample at Period == 1.
        /// </summary>
        public const double ClockMicroseconds = 10.0;

        /// <summary>Period bit 30: list-independent mode.</summary>
        public const uint ListIndependentFlag = 0x40000000u;
        /// <summary>Period bit 31: ring-buffer mode.</summary>
        public const uint RingBufferFlag = 0x80000000u;

        /// <summary>
        /// Samples per row: Period with the mode bits stripped, floored at 1.
        /// </summary>
        public static uint EffectivePeriod(uint rawPeriod)
        {
            // This clears bits 30 and 31, which are mode flags and not part of the period. A raw
            // value of 0 becomes 1 so the sample interval is never zero. Example: 0x80000005 gives
            // 5 samples per row, which is 50 µs.
            uint p = rawPeriod & ~(ListIndependentFlag | RingBufferFlag);
            return p == 0 ? 1u : p;
        }

        /// <summary>Sample interval: effective period × 10 µs.</summary>
        public static double SampleIntervalMicroseconds(uint rawPeriod)
        {
            // Example: a raw period of 3 gives 3 * 10 = 30 µs.
            return EffectivePeriod(rawPeriod) * ClockMicroseconds;
        }

        public static long DataOffset(int channelCount)
        {
            // The data follows the 8-byte row count. Example: 4 channels give 68 + 8 = 76.
            return SampleCountOffset(channelCount) + 8;
        }

        public static long SampleCountOffset(int channelCount)
        {
            // Both the signals block and the flags block come after the fixed header, hence the
            // factor 2. Example: 4 channels give 36 + 4*4*2 = 68.
            return FixedHeaderSize + channelCount * BytesPerValue * 2L;
        }

        public static int RowSize(int channelCount)
        {
            return channelCount * BytesPerValue;
        }

        public static void WriteHeader(Stream stream, CaptureRecordHeader header)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            if (header == null) throw new ArgumentNullException("header");

            uint[] signals = header.Signals ?? new uint[0];

            var writer = new BinaryWriter(stream);
            writer.Write(Magic);
            writer.Write(Version);
            // The count is narrowed to int16, and the reader rejects values above MaxChannels. A
            // header written with more than 64 signals therefore cannot be read back.
            writer.Write((short)signals.Length);
            writer.Write(header.Period);
            writer.Write(header.StartedUtcTicks);
            writer.Write(header.KFactorA);
            writer.Write(header.KFactorB);
            for (int i = 0; i < signals.Length; i++) writer.Write(signals[i]);
            for (int i = 0; i < signals.Length; i++) writer.Write(header.ChannelFlagsOf(i));
            // This writes a zero placeholder for the row count. ReadHeader treats a value of zero
            // or less as uncommitted and recovers it from the file length, so a file whose writer
            // stops before WriteSampleCount still opens.
            writer.Write((long)0);
            writer.Flush();
        }

        /// <summary>
        /// channelCount must equal the count written in the header, or the row count lands inside
        /// the signal or flag arrays.
        /// </summary>
        public static void WriteSampleCount(Stream stream, int channelCount, long sampleCount)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // The seek is absolute, so this call leaves the stream positioned just before the data
            // area. A writer that appends rows afterwards must seek back to the end itself.
            stream.Seek(SampleCountOffset(channelCount), SeekOrigin.Begin);
            var w = new BinaryWriter(stream);
            w.Write(sampleCount);
            w.Flush();
        }

        /// <summary>
        /// Parses exactly a v3 header, including its channelFlags block.
        /// sampleCount is clamped to what fits in fileLength and startedUtc is
        /// coerced to DateTime.MinValue when its ticks are out of range.
        /// </summary>
        public static CaptureRecordHeader ReadHeader(Stream stream, long fileLength, out CaptureReadFailure failure, out string detail)
        {
            failure = CaptureReadFailure.None;
            detail = null;
            if (stream == null) { failure = CaptureReadFailure.NoStream; return null; }

            try
            {
                // The smallest possible header is the fixed part plus the 8-byte row count. A file
                // with a valid channel count can still be shorter than its full header; ReadBinary
                // then throws, and the catch reports that as Exception.
                if (fileLength < FixedHeaderSize + 8)
                {
                    failure = CaptureReadFailure.TooShort;
                    return null;
                }

                stream.Seek(0, SeekOrigin.Begin);
                var reader = new BinaryReader(stream);
                if (reader.ReadInt32() != Magic)
                {
                    failure = CaptureReadFailure.NotCaptureFile;
                    return null;
                }
                short version = reader.ReadInt16();
                if (version != Version)
                {
                    failure = CaptureReadFailure.UnknownVersion;
                    detail = version.ToString();
                    return null;
                }

                short channelCount = reader.ReadInt16();
                // The count must be at least 1 because RowSize becomes a divisor below. The upper
                // bound also keeps a corrupt value from allocating large signal and flag arrays.
                if (channelCount <= 0 || channelCount > MaxChannels)
                {
                    failure = CaptureReadFailure.BadChannelCount;
                    detail = channelCount.ToString();
                    return null;
                }

                uint period = reader.ReadUInt32();
                long startedTicks = reader.ReadInt64();
                double kA = reader.ReadDouble();
                double kB = reader.ReadDouble();
                var signals = new uint[channelCount];
                for (int i = 0; i < channelCount; i++) signals[i] = reader.ReadUInt32();
                var channelFlags = new uint[channelCount];
                for (int i = 0; i < channelCount; i++) channelFlags[i] = reader.ReadUInt32();
                long recorded = reader.ReadInt64();

                long dataOffset = DataOffset(channelCount);
                long rowSize = RowSize(channelCount);
                // Rows are counted from the physical tail, so a partial last row left by a crash
                // is dropped by the integer division. Example: 4 channels give dataOffset 76 and
                // rowSize 16, so a file of 1000 bytes holds (1000 - 76) / 16 = 57 whole rows.
                long physical = (fileLength - dataOffset) / rowSize;
                if (physical < 0) physical = 0;

                bool recovered = false;
                // A stored count of zero or less means the writer never committed it, so the count
                // is rebuilt from the file length. It is only marked recovered when that yields at
                // least one row.
                if (recorded <= 0)
                {
                    recorded = physical;
                    recovered = recorded > 0;
                }
                else if (recorded > physical)
                {
                    recorded = physical;
                    recovered = true;
                }

                DateTime startedUtc;
                // The DateTime constructor throws on ticks outside this range. Coercing such
                // values keeps a damaged timestamp from failing the whole header read.
                if (startedTicks >= DateTime.MinValue.Ticks && startedTicks <= DateTime.MaxValue.Ticks)
                {
                    startedUtc = new DateTime(startedTicks, DateTimeKind.Utc);
                }
                else
                {
                    startedUtc = DateTime.MinValue;
                }

                return new CaptureRecordHeader(signals, period, startedUtc, recorded, recovered, kA, kB, channelFlags);
            }
            catch (Exception ex)
            {
                failure = CaptureReadFailure.Exception;
                detail = ex.Message;
                return null;
            }
        }
    }

    /// <summary>
    /// Header of a .scap capture column store: the signal list, the sample
    /// period and the session timestamp. Missing flags are zero and missing
    /// signals are an empty list.
    /// </summary>
    public sealed class CaptureRecordHeader
    {
        public CaptureRecordHeader(uint[] signals, uint period, DateTime startedUtc,
                                   long sampleCount, bool isRecovered,
                                   double kFactorA = 0.0, double kFactorB = 0.0,
                                   uint[] channelFlags = null)
        {
            Signals = signals ?? new uint[0];
            // When no flags are passed, every channel defaults to zero, which keeps the flags
            // parallel to Signals. A flags array of a different length is kept as given, and
            // ChannelFlagsOf guards the reads.
            ChannelFlags = channelFlags ?? new uint[Signals.Length];
            Period = period;
            StartedUtc = startedUtc;
            SampleCount = sampleCount;
            IsRecovered = isRecovered;
            KFactorA = kFactorA;
            KFactorB = kFactorB;
        }

        /// <summary>Mapper signal IDs in global slot order.</summary>
        public uint[] Signals { get; private set; }
        public int ChannelCount { get { return Signals.Length; } }

        /// <summary>Per-channel producer flags, parallel to <see cref="Signals"/>.</summary>
        public uint[] ChannelFlags { get; private set; }

        /// <summary>Flags of one channel; zero past the end.</summary>
        public uint ChannelFlagsOf(int channel)
        {
            // The bounds check lets WriteHeader emit one flag word per signal even when the flags
            // array is shorter.
            return (channel >= 0 && channel < ChannelFlags.Length) ? ChannelFlags[channel] : 0u;
        }

        /// <summary>Whether this channel carries the Transformed flag.</summary>
        public bool IsTransformed(int channel)
        {
            return (ChannelFlagsOf(channel) & CaptureRecordFormat.ChannelTransformed) != 0;
        }

        /// <summary>Raw period at recording, including its mode bits.</summary>
        public uint Period { get; private set; }

        /// <summary>Recording start; DateTime.MinValue when the stored ticks were out of range.</summary>
        public DateTime StartedUtc { get; private set; }
        public long StartedUtcTicks { get { return StartedUtc.Ticks; } }

        /// <summary>Committed row count.</summary>
        public long SampleCount { get; private set; }

        /// <summary>True when sampleCount was repaired from the file length.</summary>
        public bool IsRecovered { get; private set; }

        /// <summary>Conversion factor stored with the recording. Informational.</summary>
        public double KFactorA { get; private set; }

        /// <summary>See <see cref="KFactorA"/>.</summary>
        public double KFactorB { get; private set; }
    }

    /// <summary>
    /// Read side of the capture store: header parse, count repair and random
    /// access into the channel data through a read-only memory mapping.
    ///
    /// Access is block-oriented; the current view keeps a span resident for
    /// sequential reads.
    /// </summary>
    public sealed class CaptureFileReader : IDisposable
    {
        /// <summary>Resident mapping span.</summary>
        const int ViewTargetBytes = 4 * 1024 * 1024;

        /// <summary>Block span for chunked processing.</summary>
        const int BlockTargetBytes = 256 * 1024;

        readonly MemoryMappedFile _map;
        readonly long _dataOffset;
        readonly int _rowSize;
        readonly int _blockRows;

        MemoryMappedViewAccessor _view;
        long _viewFirstRow;
        long _viewRows;
        int[] _block;

        CaptureFileReader(string path, MemoryMappedFile map, CaptureRecordHeader header)
        {
            Path = path;
            Header = header;
            _map = map;
            _dataOffset = CaptureRecordFormat.DataOffset(header.ChannelCount);
            _rowSize = CaptureRecordFormat.RowSize(header.ChannelCount);
            // A block holds whole rows within about 256 KiB, with at least one row. Example: 64
            // channels give 256 bytes per row, so 1024 rows per block.
            _blockRows = BlockTargetBytes / _rowSize;
            if (_blockRows < 1) _blockRows = 1;
            SampleIntervalMicroseconds = CaptureRecordFormat.SampleIntervalMicroseconds(header.Period);
        }

        public string Path { get; private set; }
        public CaptureRecordHeader Header { get; private set; }
        public int ChannelCount { get { return Header.ChannelCount; } }
        /// <summary>Row count known at open; rows appended afterwards are not visible.</summary>
        public long RowCount { get { return Header.SampleCount; } }
        public double SampleIntervalMicroseconds { get; private set; }

        /// <summary>
        /// Parses the header with count recovery and maps the payload.
        /// Returns null (with failure/detail set) rather than throwing.
        /// Zero-row files open without a mapping.
        /// </summary>
        public static CaptureFileReader Open(string path, out CaptureReadFailure failure, out string detail)
        {
            failure = CaptureReadFailure.None;
            detail = null;

            if (string.IsNullOrEmpty(path))
            {
                failure = CaptureReadFailure.EmptyPath;
                return null;
            }

            FileStream stream = null;
            try
            {
                // FileShare.ReadWrite: the writer may still hold the file open.
                // Mapping itself is read-only.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                CaptureRecordHeader header = CaptureRecordFormat.ReadHeader(stream, stream.Length, out failure, out detail);
                if (header == null)
                {
                    // The stream is not handed to a mapping on this path, so it is closed here.
                    stream.Dispose();
                    return null;
                }

                // A memory mapping cannot be created over an empty range. Zero-row files therefore
                // skip the mapping, and Clamp then returns 0 for every read.
                if (header.SampleCount <= 0)
                {
                    stream.Dispose();
                    // Without a mapping every read returns 0.
                    return new CaptureFileReader(path, null, header);
                }

                // The stream is passed with leaveOpen false, so the mapping takes ownership and
                // disposing it also closes the stream. Only the error paths dispose the stream
                // directly.
                var map = MemoryMappedFile.CreateFromFile(
                    stream, null, 0, MemoryMappedFileAccess.Read,
                    HandleInheritability.None, false);
                return new CaptureFileReader(path, map, header);
            }
            catch (Exception ex)
            {
                failure = CaptureReadFailure.Exception;
                detail = ex.Message;
                if (stream != null)
                {
                    try { stream.Dispose(); }
                    catch (Exception) { }
                }
                return null;
            }
        }

        /// <summary>
        /// Rows [from, from+count) as value[row][channel], clamped to
        /// RowCount.
        /// </summary>
        public int[][] ReadRowValues(long from, int count)
        {
            // Clamp returns 0 both when there is no mapping and when the range starts past
            // RowCount, so an empty array covers both cases.
            count = Clamp(from, count, int.MaxValue);
            if (count <= 0) return new int[0][];
            // Clamp only sees a copy of from, so a negative start has to be raised to 0 here as
            // well. Otherwise ReadBlock would address rows before the data.
            if (from < 0) from = 0;

            int cc = ChannelCount;
            var rows = new int[count][];
            int done = 0;
            while (done < count)
            {
                int want = count - done;
                if (want > _blockRows) want = _blockRows;

                int read = ReadBlock(from + done, want);
                // A row range that the view cannot cover stops the loop, and the result is trimmed
                // to the rows actually filled.
                if (read == 0) break;

                for (int r = 0; r < want; r++)
                {
                    var row = new int[cc];
                    Array.Copy(_block, r * cc, row, 0, cc);
                    rows[done + r] = row;
                }
                done += want;
            }

            if (done == count) return rows;
            var trimmed = new int[done][];
            Array.Copy(rows, trimmed, done);
            return trimmed;
        }

        /// <summary>
        /// One channel over rows [from, from+count), as raw evaluator counts widened
        /// to double. Returns rows actually read (≤ destination.Length,
        /// clamped to RowCount). destination is caller-supplied; nothing is
        /// allocated per call.
        /// </summary>
        public int ReadChannel(int channelIndex, long from, int count, double[] destination)
        {
            if (destination == null || channelIndex < 0 || channelIndex >= ChannelCount) return 0;
            count = Clamp(from, count, destination.Length);
            if (count <= 0) return 0;
            if (from < 0) from = 0;

            int cc = ChannelCount;
            int done = 0;
            while (done < count)
            {
                int want = count - done;
                if (want > _blockRows) want = _blockRows;

                int read = ReadBlock(from + done, want);
                if (read == 0) break;

                for (int r = 0; r < want; r++)
                {
                    // The block is row-major: row r of this channel sits at r * channelCount +
                    // channelIndex.
                    destination[done + r] = _block[r * cc + channelIndex];
                }
                done += want;
            }
            return done;
        }

        /// <summary>
        /// Multiple channels in one pass over the file.
        /// destinations[i] receives channelIndexes[i]; the row count is clamped to
        /// the shortest destination. An invalid channel or a null destination reads
        /// nothing. Returns rows read.
        /// </summary>
        public int ReadChannels(int[] channelIndexes, long from, int count, double[][] destinations)
        {
            count = ClampChannels(channelIndexes, destinations, from, count);
            if (count <= 0) return 0;
            if (from < 0) from = 0;

            int nch = channelIndexes.Length;
            int cc = ChannelCount;
            int done = 0;
            while (done < count)
            {
                int want = count - done;
                if (want > _blockRows) want = _blockRows;

                int read = ReadBlock(from + done, want);
                if (read == 0) break;

                for (int i = 0; i < nch; i++)
                {
                    int ch = channelIndexes[i];
                    var dst = destinations[i];
                    // The offset starts at the channel's slot in row 0 and advances one whole row
                    // per step through the row-major block.
                    int offset = ch;
                    for (int r = 0; r < want; r++)
                    {
                        dst[done + r] = _block[offset];
                        offset += cc;
                    }
                }
                done += want;
            }
            return done;
        }

        /// <summary>Int32 variant of <see cref="ReadChannels(int[], long, int, double[][])"/>.</summary>
        public int ReadChannels(int[] channelIndexes, long from, int count, int[][] destinations)
        {
            count = ClampChannels(channelIndexes, destinations, from, count);
            if (count <= 0) return 0;
            if (from < 0) from = 0;

            int nch = channelIndexes.Length;
            int cc = ChannelCount;
            int done = 0;
            while (done < count)
            {
                int want = count - done;
                if (want > _blockRows) want = _blockRows;

                int read = ReadBlock(from + done, want);
                if (read == 0) break;

                for (int i = 0; i < nch; i++)
                {
                    int ch = channelIndexes[i];
                    var dst = destinations[i];
                    int offset = ch;
                    for (int r = 0; r < want; r++)
                    {
                        dst[done + r] = _block[offset];
                        offset += cc;
                    }
                }
                done += want;
            }
            return done;
        }

        /// <summary>
        /// The destination arrays are taken as Array, so the double and int overloads share this
        /// length check.
        /// </summary>
        int ClampChannels(int[] channelIndexes, Array[] destinations, long from, int count)
        {
            if (channelIndexes == null || destinations == null) return 0;
            int nch = channelIndexes.Length;
            if (nch <= 0 || destinations.Length < nch) return 0;

            // Clamp jointly so the destination buffers are never overrun and
            // every channel in the batch covers the same row range.
            int shortest = int.MaxValue;
            for (int i = 0; i < nch; i++)
            {
                int ch = channelIndexes[i];
                // A single bad index or a null destination rejects the whole batch, so no
                // destination is partly written.
                if (ch < 0 || ch >= ChannelCount) return 0;
                var dst = destinations[i];
                if (dst == null) return 0;
                if (dst.Length < shortest) shortest = dst.Length;
            }
            return Clamp(from, count, shortest);
        }

        int Clamp(long from, int count, int bufferLength)
        {
            if (count <= 0 || from >= RowCount || _map == null) return 0;
            if (from < 0) from = 0;

            long available = RowCount - from;
            // available fits in an int here because it is less than count.
            if (count > available) count = (int)available;
            if (count > bufferLength) count = bufferLength;
            return count;
        }

        /// <summary>
        /// Fills [firstRow, firstRow+rows) into the cached block.
        /// Returns the number of ints read.
        /// </summary>
        int ReadBlock(long firstRow, int rows)
        {
            if (!EnsureView(firstRow, rows)) return 0;

            int n = rows * ChannelCount;
            // The block buffer only ever grows and is reused across calls. Entries beyond n may be
            // left over from an earlier call, and callers read only the first rows * channelCount
            // entries.
            if (_block == null || _block.Length < n) _block = new int[n];

            // The view starts at _viewFirstRow, so the offset is relative to that row rather than
            // to the file.
            long localOffset = (firstRow - _viewFirstRow) * _rowSize;
            return _view.ReadArray<int>(localOffset, _block, 0, n);
        }

        bool EnsureView(long firstRow, int rows)
        {
            if (_map == null) return false;
            // The current view is reused when it already covers the whole range. This keeps
            // sequential reads from remapping.
            if (_view != null && firstRow >= _viewFirstRow
                && (firstRow + rows) <= (_viewFirstRow + _viewRows)) return true;

            // The view aims for about 4 MiB, grows to at least the requested rows, and is cut off
            // at RowCount so it never extends past the committed data.
            long viewRows = ViewTargetBytes / _rowSize;
            if (viewRows < rows) viewRows = rows;
            if (firstRow + viewRows > RowCount) viewRows = RowCount - firstRow;
            // This only happens when the requested range runs past RowCount, and in that case the
            // read is refused.
            if (viewRows < rows) return false;

            if (_view != null)
            {
                _view.Dispose();
                _view = null;
            }

            // The view starts exactly at the first requested row, so later reads that move
            // backward always need a new view.
            long offset = _dataOffset + firstRow * _rowSize;
            long size = viewRows * _rowSize;
            _view = _map.CreateViewAccessor(offset, size, MemoryMappedFileAccess.Read);
            _viewFirstRow = firstRow;
            _viewRows = viewRows;
            return true;
        }

        public void Dispose()
        {
            if (_view != null)
            {
                _view.Dispose();
                _view = null;
            }
            // Disposing the mapping also closes the file stream it owns.
            if (_map != null) _map.Dispose();
        }
    }

    /// <summary>
    /// Known mapper signal IDs, their pairings, correction and head attribution.
    /// </summary>
    public static class CaptureSignals
    {
        public const uint EncoderX = 43;
        public const uint EncoderY = 44;
        public const uint ScaledEncoderX = 55;
        public const uint ScaledEncoderY = 56;

        /// <summary>
        /// Sentinel for a missing value.
        /// </summary>
        public const int NoValue = 0x55555555;

        /// <summary>
        /// Known X/Y signal pairs with their roles and captions.
        /// </summary>
        static readonly CaptureSignalPair[] AllPairs =
        {
            new CaptureSignalPair(20, 21, CaptureSignalRole.Command, "SampleA XY"),
            new CaptureSignalPair(1, 2, CaptureSignalRole.Actual, "StatusA XY"),
            new CaptureSignalPair(22, 23, CaptureSignalRole.Command, "SampleB XY"),
            new CaptureSignalPair(4, 5, CaptureSignalRole.Actual, "StatusB XY"),
            new CaptureSignalPair(10, 11, CaptureSignalRole.Command, "SampleA XY (Corr)"),
            new CaptureSignalPair(25, 26, CaptureSignalRole.Command, "SampleA XY (Trans)"),
            new CaptureSignalPair(7, 8, CaptureSignalRole.Command, "Sample XY"),
            new CaptureSignalPair(13, 14, CaptureSignalRole.Command, "SampleB XY (Corr)"),
            new CaptureSignalPair(28, 29, CaptureSignalRole.Command, "SampleB XY (Trans)"),
            new CaptureSignalPair(16, 17, CaptureSignalRole.Actual, "StatusA XY (LaserOn)"),
            new CaptureSignalPair(18, 19, CaptureSignalRole.Actual, "StatusB XY (LaserOn)"),
            new CaptureSignalPair(63, 64, CaptureSignalRole.Actual, "StatusA XY (Synced)"),
            new CaptureSignalPair(65, 66, CaptureSignalRole.Actual, "StatusB XY (Synced)"),
            new CaptureSignalPair(EncoderX, EncoderY, CaptureSignalRole.Encoder, "Encoder XY"),
            new CaptureSignalPair(ScaledEncoderX, ScaledEncoderY, CaptureSignalRole.Encoder, "Encoder XY (Scaled)"),
        };

        /// <summary>All known signal pairs.</summary>
        public static IReadOnlyList<CaptureSignalPair> KnownPairs
        {
            get { return AllPairs; }
        }

        public static bool IsPairMember(uint signal)
        {
            // This is a linear scan over the small pair table.
            foreach (var pair in AllPairs)
            {
                if (pair.XSignal == signal || pair.YSignal == signal) return true;
            }
            return false;
        }

        /// <summary>
        /// True for the IDs 1,2,4,5,10–23 and 63–66.
        /// </summary>
        public static bool IsCorrected(uint signal)
        {
            switch (signal)
            {
                case 1:
                case 2:
                case 4:
                case 5:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 63:
                case 64:
                case 65:
                case 66:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Head attribution for a signal (see CaptureSignalHead).
        /// </summary>
        public static CaptureSignalHead HeadOf(uint signal)
        {
            switch (signal)
            {
                case 1:
                case 2:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 16:
                case 17:
                case 20:
                case 21:
                case 25:
                case 26:
                case 27:
                case 63:
                case 64:
                    return CaptureSignalHead.A;
                case 4:
                case 5:
                case 13:
                case 14:
                case 15:
                case 18:
                case 19:
                case 22:
                case 23:
                case 28:
                case 29:
                case 30:
                case 65:
                case 66:
                    return CaptureSignalHead.B;
                default:
                    return CaptureSignalHead.None;
            }
        }
    }

    /// <summary>
    /// Head attribution of a signal.
    /// </summary>
    public enum CaptureSignalHead
    {
        None = 0,
        A = 1,
        B = 2,
    }

    /// <summary>
    /// Semantic role of a recordable signal.
    /// </summary>
    public enum CaptureSignalRole
    {
        Unknown = 0,
        Command,
        Actual,
        Encoder,
    }

    /// <summary>
    /// One known signal pair together with its role.
    /// </summary>
    public sealed class CaptureSignalPair
    {
        internal CaptureSignalPair(uint x, uint y, CaptureSignalRole role, string title)
        {
            XSignal = x;
            YSignal = y;
            Role = role;
            Title = title;
        }

        public uint XSignal { get; private set; }
        public uint YSignal { get; private set; }
        public CaptureSignalRole Role { get; private set; }
        /// <summary>Display caption.</summary>
        public string Title { get; private set; }

        /// <summary>Which head the pair drives, per <see cref="CaptureSignals.HeadOf"/>.</summary>
        public CaptureSignalHead Head
        {
            // The head is taken from the X signal alone; the Y signal is never consulted.
            get { return CaptureSignals.HeadOf(XSignal); }
        }
    }

    /// <summary>Why a header or file could not be read.</summary>
    public enum CaptureReadFailure
    {
        None = 0,
        EmptyPath,
        NoStream,
        TooShort,
        NotCaptureFile,
        UnknownVersion,
        BadChannelCount,
        Exception
    }
}
