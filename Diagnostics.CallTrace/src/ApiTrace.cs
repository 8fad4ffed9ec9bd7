using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Diagnostics.CallTrace
{
    /// <summary>
    /// A rolling, size-capped text journal of the API calls an application makes, and how long they
    /// take. Each file holds at most <c>maxSizeMb</c> megabytes before the journal continues in a new
    /// part, older files are deleted at start so that at most <c>maxFiles</c> exist, and lines are
    /// buffered rather than written one by one.
    /// </summary>
    public static class ApiTrace
    {
        private static readonly object Gate = new object();
        private static readonly TimeSpan FlushInterval = TimeSpan.FromMilliseconds(250);

        private static StreamWriter _writer;
        private static string _directory;
        private static string _stem;
        private static int _part;
        private static long _bytes;
        private static long _maxBytes;
        private static bool _pending;
        private static Timer _flushTimer;
        private static int _critical;
        private static int _closes;
        private static volatile bool _enabled;

        /// <summary>
        /// Test this before building any string, so call sites that pass formatted arguments cost
        /// nothing when the journal is off.
        /// </summary>
        public static bool Enabled => _enabled;

        public static bool IsRunning
        {
            get { lock (Gate) return _writer != null; }
        }

        public static string Directory
        {
            get { lock (Gate) return _directory; }
        }

        /// <summary>
        /// Starts (or restarts) the journal. Returns null on success, otherwise the reason it could
        /// not start, so the caller can report it instead of tracing silently into nowhere.
        /// </summary>
        public static string Start(string directory, string filePrefix, int maxFiles, int maxSizeMb, IEnumerable<string> header)
        {
            if (string.IsNullOrWhiteSpace(directory)) throw new ArgumentException("directory is empty", nameof(directory));
            if (string.IsNullOrWhiteSpace(filePrefix)) throw new ArgumentException("filePrefix is empty", nameof(filePrefix));

            // Stop runs outside the lock and disposes any previous writer and timer, so a restart
            // never leaves two files open.
            Stop();
            lock (Gate)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(directory);
                    _directory = directory;
                    // At least 1 MB per part even when maxSizeMb is zero or negative; 10 gives
                    // 10485760.
                    _maxBytes = Math.Max(1, maxSizeMb) * 1024L * 1024L;
                    // One stem per run groups the parts of a run together.
                    _stem = filePrefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
                    // A restart within the same second takes a stem of its own, so the last run's
                    // file is not opened again and truncated.
                    string stem = _stem;
                    for (int run = 2; File.Exists(Path.Combine(directory, _stem + ".log")); run++)
                        _stem = stem + "-" + run.ToString(CultureInfo.InvariantCulture);
                    _part = 1;
                    // Pruned before the new part is created, so the current run's file is never
                    // among those deleted.
                    Prune(directory, filePrefix, maxFiles);
                    OpenPart(header);
                    _flushTimer = new Timer(OnFlushTick, null, FlushInterval, FlushInterval);
                }
                catch (Exception ex)
                {
                    // Undoes a partial start, such as a file opened before the timer failed, and
                    // leaves the journal stopped.
                    CloseNoLock();
                    return ex.Message;
                }
            }
            // Set only after the file is open, so no line is formatted while the journal is half
            // started.
            _enabled = true;
            return null;
        }

        public static void Stop()
        {
            // Cleared before taking the lock so new Emit calls stop formatting lines while the
            // close waits for any writer holding Gate.
            _enabled = false;
            lock (Gate)
                CloseNoLock();
        }

        /// <summary>
        /// Everything written inside the scope is flushed before it returns, so a crash a line later
        /// cannot lose it. Use around the calls whose surroundings decide what happens next.
        /// </summary>
        public static IDisposable Critical()
        {
            return new CriticalScope();
        }

        private sealed class CriticalScope : IDisposable
        {
            private bool _closed;
            private readonly int _opened;

            internal CriticalScope()
            {
                lock (Gate) { _critical++; _opened = _closes; }
            }

            public void Dispose()
            {
                // A second Dispose must not decrement the shared count again and end another
                // scope's forced flushing.
                if (_closed) return;
                _closed = true;
                lock (Gate)
                {
                    // A close while this scope was open reset the count, so only a scope opened
                    // since the last close takes its own share off it.
                    if (_opened == _closes) _critical--;
                    if (_writer != null && _pending)
                    {
                        try { _writer.Flush(); _pending = false; }
                        catch (Exception) { CloseNoLock(); }
                    }
                }
            }
        }

        /// <summary>Timestamp an API call before making it; pass the result to <see cref="Call"/>.</summary>
        public static long Begin()
        {
            return _enabled ? Stopwatch.GetTimestamp() : 0L;
        }

        /// <summary>
        /// Records one API call with its result and how long it took. Lines are buffered; to have
        /// them on disk before a possible crash, see <see cref="Critical"/>.
        /// </summary>
        public static void Call(long begin, string api, string text)
        {
            // A begin of 0 is what Begin returns when tracing was off, so the elapsed column is
            // omitted rather than measured from tick zero.
            Emit(ApiTraceKind.Call, api, text, begin == 0 ? -1 : ElapsedMs(begin));
        }

        /// <summary>A point along the calling code, so the last call is readable in context.</summary>
        public static void Step(string step, string text)
        {
            Emit(ApiTraceKind.Step, step, text, -1);
        }

        public static void Note(string text)
        {
            Emit(ApiTraceKind.Note, null, text, -1);
        }

        private static double ElapsedMs(long begin)
        {
            long ticks = Stopwatch.GetTimestamp() - begin;
            return ticks * 1000.0 / Stopwatch.Frequency;
        }

        private static void Emit(ApiTraceKind kind, string name, string text, double elapsedMs)
        {
            // Checked before formatting so disabled tracing does no string work; Write then
            // rechecks _writer under the lock because Stop may have closed it since.
            if (!_enabled) return;
            try { Write(Format(kind, name, text, elapsedMs)); }
            catch (Exception) { /* a journal that throws inside the host is worse than none */ }
        }

        private static void Write(string line)
        {
            lock (Gate)
            {
                if (_writer == null) return;
                try
                {
                    _writer.Write(line);
                    // The count is UTF-16 chars, not encoded bytes, so a part holding non-ASCII
                    // text can exceed _maxBytes on disk before it rolls.
                    _bytes += line.Length;
                    _pending = true;
                    // Inside any open Critical scope each line is flushed before Write returns;
                    // outside, the 250 ms timer or the next scope exit flushes it.
                    if (_critical > 0) { _writer.Flush(); _pending = false; }
                    // Rolling is checked after the write, so a part always ends one line past the
                    // cap rather than splitting a line across parts.
                    if (_bytes >= _maxBytes) RollNoLock();
                }
                catch (Exception)
                {
                    CloseNoLock();
                }
            }
        }

        private static string Format(ApiTraceKind kind, string name, string text, double elapsedMs)
        {
            // Tab separated, fixed columns.
            StringBuilder sb = new StringBuilder(128);
            sb.Append(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
            // Thread id is padded to two digits so columns line up for ids below 100.
            sb.Append('\t').Append('T').Append(Thread.CurrentThread.ManagedThreadId.ToString("00", CultureInfo.InvariantCulture));
            sb.Append('\t').Append(KindText(kind));
            sb.Append('\t').Append(name ?? string.Empty);
            sb.Append('\t').Append(text ?? string.Empty);
            // A negative elapsed marks lines with no duration, which then have one column fewer.
            if (elapsedMs >= 0)
                sb.Append('\t').Append(elapsedMs.ToString("0.000", CultureInfo.InvariantCulture)).Append("ms");
            sb.Append("\r\n");
            return sb.ToString();
        }

        private static string KindText(ApiTraceKind kind)
        {
            switch (kind)
            {
                case ApiTraceKind.Call: return "CALL";
                case ApiTraceKind.Step: return "STEP";
                default: return "NOTE";
            }
        }

        /// <summary>Opens the next part; a header, when given, is written at its top.</summary>
        private static void OpenPart(IEnumerable<string> header)
        {
            // Part 1 has no suffix; later parts get a three-digit one, e.g. stem_002.log.
            string name = _stem + (_part == 1 ? string.Empty : "_" + _part.ToString("000", CultureInfo.InvariantCulture)) + ".log";
            string path = Path.Combine(_directory, name);
            // FileShare.Read lets a viewer read the file while it is being written; UTF-8 without
            // BOM keeps the first line plain text.
            _writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read), new UTF8Encoding(false));
            _bytes = 0;
            if (header == null) return;
            foreach (string line in header)
                _writer.Write("# " + line + "\r\n");
            _writer.Write("\r\n");
            _writer.Flush();
        }

        private static void RollNoLock()
        {
            try
            {
                // Written before disposing so a reader of one part sees where the run continues.
                _writer.Write("# ---- continues in part " + (_part + 1).ToString() + " ----\r\n");
                _writer.Flush();
                _writer.Dispose();
            }
            catch (Exception) { /* closing a journal must not fail the host call that filled it */ }
            _writer = null;
            _part++;
            // If the next part cannot be opened, _writer stays null and Write drops every later
            // line until Start runs again.
            try { OpenPart(null); }
            catch (Exception) { _writer = null; }
        }

        /// <summary>
        /// Deletes the oldest files until there is room for one more, so after Start at most
        /// <c>maxFiles</c> remain. Only files of our own prefix are touched.
        /// </summary>
        private static void Prune(string directory, string filePrefix, int maxFiles)
        {
            // Zero or negative maxFiles means no limit, and nothing is pruned.
            if (maxFiles <= 0) return;
            try
            {
                DirectoryInfo info = new DirectoryInfo(directory);
                List<FileInfo> existing = new List<FileInfo>(info.GetFiles(filePrefix + "_*.log"));
                // Fewer than maxFiles files already leaves room for the new one, so nothing is
                // deleted.
                if (existing.Count < maxFiles) return;
                existing.Sort((a, b) => a.CreationTimeUtc.CompareTo(b.CreationTimeUtc));
                // Deletes down to maxFiles - 1 so that the file about to be opened brings the
                // count to maxFiles; with maxFiles 5 and 7 files present, the 3 oldest go.
                int excess = existing.Count - (maxFiles - 1);
                for (int i = 0; i < excess && i < existing.Count; i++)
                    try { existing[i].Delete(); } catch (Exception) { /* a file still open is skipped */ }
            }
            catch (Exception) { /* housekeeping never stops a trace starting */ }
        }

        private static void OnFlushTick(object state)
        {
            lock (Gate)
            {
                // Skips the flush when nothing was written since the last one, so idle ticks do no
                // disk work.
                if (_writer == null || !_pending) return;
                try { _writer.Flush(); _pending = false; }
                catch (Exception) { CloseNoLock(); }
            }
        }

        private static void CloseNoLock()
        {
            if (_flushTimer != null) { try { _flushTimer.Dispose(); } catch (Exception) { } _flushTimer = null; }
            if (_writer != null)
            {
                try { _writer.Flush(); _writer.Dispose(); }
                catch (Exception) { /* already gone */ }
                _writer = null;
            }
            _pending = false;
            // Resetting the count means a scope opened before the close no longer forces flushes
            // after a restart; its Dispose then leaves the new count alone.
            _critical = 0;
            _closes++;
        }
    }

    internal enum ApiTraceKind
    {
        Call,
        Step,
        Note,
    }
}
