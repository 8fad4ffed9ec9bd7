/*
 * Streams a semicolon-separated simulation CSV line by line. Scan gathers '#' comment lines for
 * Monitoring Limit values and the column names, and at the first data row picks the
 * Displaced…Position columns plus optional LaserSignal and CommandCount, reporting them once as an
 * SmcCsvHeader. Each data row is cut into fields by Delimit, its numbers read by TryParseNumber
 * and ParseInt, and passed to the row handler in one reused array. A malformed or empty file ends
 * the scan with SmcCsvFormatException naming the reason and the line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Motion.SmcBackend
{
    /// <summary>CSV reading failure.</summary>
    public enum SmcCsvError
    {
        /// <summary>No header comment lines at all.</summary>
        NoHeader,

        /// <summary>No "Displaced … Position" columns.</summary>
        NoPosition,

        /// <summary>No data row.</summary>
        NoRows,

        /// <summary>A data row shorter than the needed columns / unparsable number.</summary>
        BadRow,
    }

    /// <summary>CSV scan failure. Partial columns or coordinates do not propagate upward.</summary>
    public sealed class SmcCsvFormatException : Exception
    {
        public SmcCsvFormatException(SmcCsvError reason, long line)
            : base(reason + " (line " + line.ToString(CultureInfo.InvariantCulture) + ")")
        {
            Reason = reason;
            Line = line;
        }

        public SmcCsvError Reason { get; }

        /// <summary>1-based file line of the failure, `0` = header/end of file.</summary>
        public long Line { get; }
    }

    /// <summary>Parsed header: column names, position columns and limits.</summary>
    public sealed class SmcCsvHeader
    {
        /// <summary>
        /// Scan's own dictionary, kept by reference and keyed case-insensitively, so a limit line
        /// read after the header was reported still shows up in Limit.
        /// </summary>
        readonly Dictionary<string, double[]> _limits;

        internal SmcCsvHeader(string[] names, int[] positionColumns, int laserColumn, int commandColumn, Dictionary<string, double[]> limits, long fileLength)
        {
            Names = names;
            PositionColumns = positionColumns;
            LaserColumn = laserColumn;
            CommandColumn = commandColumn;
            _limits = limits;
            FileLength = fileLength;

            // Names are picked once by index, e.g. PositionColumns {3, 4} give names[3] and
            // names[4].
            var positionNames = new string[positionColumns.Length];

            for (var i = 0; i < positionColumns.Length; i++)
            {
                positionNames[i] = names[positionColumns[i]];
            }

            PositionNames = positionNames;
        }

        public IReadOnlyList<string> Names { get; }

        /// <summary>Row indices of the position columns.</summary>
        public IReadOnlyList<int> PositionColumns { get; }

        public IReadOnlyList<string> PositionNames { get; }

        /// <summary>LaserSignal column index, -1 = none.</summary>
        public int LaserColumn { get; }

        /// <summary>CommandCount column index, -1 = none.</summary>
        public int CommandColumn { get; }

        /// <summary>File size in bytes, the progress denominator.</summary>
        public long FileLength { get; }

        /// <summary>Value of a `Monitoring Limit kind:` header line (`;`-separated). `NaN` = none.</summary>
        public double Limit(string kind, int index)
        {
            // A missing kind or an index out of range yields NaN, as does an unparsable value.
            // Example: '# Monitoring Limit Max: 1.5; 2' gives Limit("max", 1) = 2 and Limit("Max",
            // 2) = NaN.
            return _limits.TryGetValue(kind, out var values) && index >= 0 && index < values.Length
                ? values[index]
                : double.NaN;
        }
    }

    /// <summary>Data row handler. `positions` holds the position columns in header order.</summary>
    public delegate void SmcCsvRowHandler(double[] positions, bool laserOn, int command);

    /// <summary>Streams the simulation result CSV: header comment lines, then data rows.</summary>
    public static class SmcSimulationCsv
    {
        /// <summary>Sampling period [s].</summary>
        public const double SamplePeriod = 1e-5;

        /// <summary>
        /// Ends in a space, so the kind text starts right after it.
        /// </summary>
        const string LimitTag = "Monitoring Limit ";

        /// <summary>
        /// Every power up to 1e22 is an exact double, so dividing an exact mantissa by one of them
        /// rounds only once.
        /// </summary>
        static readonly double[] Pow10 = { 1, 10, 100, 1000, 10000, 100000, 1e6, 1e7, 1e8, 1e9, 1e10, 1e11, 1e12, 1e13, 1e14, 1e15, 1e16, 1e17, 1e18, 1e19, 1e20, 1e21, 1e22 };

        /// <summary>Scans the file to its end or a rejection. The header is reported first by `onHeader`.</summary>
        public static long Scan(string path, Action<SmcCsvHeader> onHeader, SmcCsvRowHandler onRow, IProgress<double> progress, CancellationToken cancel)
        {
            // Returns the count of data rows. onRow is required; onHeader and progress may be
            // null, and onHeader fires once, just before the first row.
            if (onRow == null) throw new ArgumentNullException(nameof(onRow));

            string[] names = null;
            var limits = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase);
            int[] positionColumns = null;
            int laserColumn = -1, commandColumn = -1, width = 0;
            double[] positions = null;
            long rows = 0, line = 0;

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 1 << 20, FileOptions.SequentialScan))
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1 << 20))
            {
                // Floored at 1 so the progress division never divides by zero.
                var length = Math.Max(1L, stream.Length);
                // Field ends shared by all rows; Delimit grows it in place when a row has more
                // fields.
                var ends = new int[64];
                string text;

                while ((text = reader.ReadLine()) != null)
                {
                    line++;

                    // Blank lines are skipped but still counted, so reported line numbers match
                    // the file.
                    if (text.Length == 0)
                    {
                        continue;
                    }

                    if (text[0] == '#')
                    {
                        // Header comment lines: limit lines and the first column name line.
                        var comment = text.TrimStart('#', ' ');

                        if (comment.StartsWith(LimitTag, StringComparison.Ordinal))
                        {
                            int colon = comment.IndexOf(':');

                            // The comment starts with the tag, which has no colon, so the colon
                            // lies past it; e.g. 'Monitoring Limit Max: 1;2' stores kind Max with
                            // [1, 2], and a repeated kind replaces the earlier one.
                            if (colon > 0)
                            {
                                var kind = comment.Substring(LimitTag.Length, colon - LimitTag.Length).Trim();
                                limits[kind] = SplitNumbers(comment.Substring(colon + 1));
                            }
                        }
                        else if (names == null)
                        {
                            names = comment.Split(';');

                            for (var i = 0; i < names.Length; i++)
                            {
                                names[i] = names[i].Trim();
                            }
                        }

                        continue;
                    }

                    // The header is resolved at the first data row, so every comment line before
                    // it counts; positions is set from then on.
                    if (positions == null)
                    {
                        if (names == null)
                        {
                            throw new SmcCsvFormatException(SmcCsvError.NoHeader, 0);
                        }

                        var found = new List<int>();

                        for (var i = 0; i < names.Length; i++)
                        {
                            // Ordinal, case-sensitive match; columns keep header order, so
                            // positions[k] follows PositionColumns[k].
                            if (names[i].StartsWith("Displaced", StringComparison.Ordinal) && names[i].EndsWith("Position", StringComparison.Ordinal))
                            {
                                found.Add(i);
                            }
                        }

                        if (found.Count == 0)
                        {
                            throw new SmcCsvFormatException(SmcCsvError.NoPosition, 0);
                        }

                        positionColumns = found.ToArray();
                        laserColumn = Array.IndexOf(names, "LaserSignal");
                        commandColumn = Array.IndexOf(names, "CommandCount");
                        // Rows need this many fields: e.g. position columns {2, 3}, LaserSignal at
                        // 5 and no CommandCount (-1) give width 6.
                        width = Math.Max(Math.Max(laserColumn, commandColumn), positionColumns[positionColumns.Length - 1]) + 1;
                        // One array is reused for every row, so a handler that keeps values must
                        // copy them.
                        positions = new double[positionColumns.Length];
                        onHeader?.Invoke(new SmcCsvHeader(names, positionColumns, laserColumn, commandColumn, limits, length));
                    }

                    // Field ends on the raw line, without splitting the string.
                    var count = Delimit(text, ref ends);

                    if (count < width)
                    {
                        throw new SmcCsvFormatException(SmcCsvError.BadRow, line);
                    }

                    for (var k = 0; k < positionColumns.Length; k++)
                    {
                        int field = positionColumns[k];

                        if (!TryParseNumber(text, Start(ends, field), ends[field], out var value))
                        {
                            throw new SmcCsvFormatException(SmcCsvError.BadRow, line);
                        }

                        positions[k] = value;
                    }

                    var laserOn = false;

                    if (laserColumn >= 0)
                    {
                        int from = Start(ends, laserColumn);
                        // On only when the field's first character is '1': '1' and '1.0' are on,
                        // while '0' or an empty field are off.
                        laserOn = from < ends[laserColumn] && text[from] == '1';
                    }

                    // ParseInt stops at the first non-digit, so an empty field gives 0 and '12.0'
                    // gives 12.
                    int command = commandColumn >= 0 ? ParseInt(text, Start(ends, commandColumn), ends[commandColumn]) : 0;

                    onRow(positions, laserOn, command);
                    rows++;

                    // Every 65536 rows: check cancellation and report the stream position over the
                    // length; that position runs ahead of the parsed line by what the reader has
                    // buffered.
                    if ((rows & 0xFFFF) == 0)
                    {
                        cancel.ThrowIfCancellationRequested();
                        progress?.Report(stream.Position / (double)length);
                    }
                }
            }

            // Ends with NoHeader when no column-name line was seen, else NoRows, e.g. for a file
            // holding only comment lines.
            if (positions == null || rows == 0)
            {
                throw new SmcCsvFormatException(names == null ? SmcCsvError.NoHeader : SmcCsvError.NoRows, 0);
            }

            progress?.Report(1.0);
            return rows;
        }

        /// <summary>Fills <paramref name="ends"/> with the end index of each `;`-separated field; returns the field count.</summary>
        static int Delimit(string line, ref int[] ends)
        {
            // A trailing ';' adds no empty last field: '1;2;' and '1;2' both give ends {1, 3} and
            // count 2, while 'a;;b' gives {1, 2, 4} and count 3.
            int count = 0;

            for (var i = 0; i < line.Length; i++)
            {
                if (line[i] != ';')
                {
                    continue;
                }

                if (count == ends.Length)
                {
                    // Doubles through ref, so Scan keeps the larger array for later rows.
                    Array.Resize(ref ends, ends.Length * 2);
                }

                ends[count++] = i;
            }

            if (line.Length > 0 && line[line.Length - 1] != ';')
            {
                if (count == ends.Length)
                {
                    Array.Resize(ref ends, ends.Length * 2);
                }

                ends[count++] = line.Length;
            }

            return count;
        }

        /// <summary>
        /// A field starts one past the previous separator: with ends {1, 3}, field 1 starts at 2.
        /// </summary>
        static int Start(int[] ends, int field) => field == 0 ? 0 : ends[field - 1] + 1;

        /// <summary>Fast parse of a plain signed decimal in `from ≤ i &lt; to`; anything else goes to double.TryParse. `false` = not a number.</summary>
        static bool TryParseNumber(string s, int from, int to, out double value)
        {
            // Example: '-12.50' gives mantissa 1250 and scale 2, so 1250 / 100 negated is -12.5;
            // exponents, a second point or spaces go to Fallback.
            value = 0;

            int i = from;

            if (i >= to)
            {
                return false;
            }

            bool negative = false;

            if (s[i] == '-' || s[i] == '+')
            {
                negative = s[i] == '-';
                i++;
            }

            long mantissa = 0;
            int digits = 0, scale = 0;
            bool seenPoint = false, hasDigit = false;

            for (; i < to; i++)
            {
                char ch = s[i];

                if (ch >= '0' && ch <= '9')
                {
                    // Fifteen significant digits keep the mantissa below 1e15, under 2^53, so it
                    // stays exact; leading zeros before the point don't count, e.g. '0007' counts
                    // 1.
                    if (digits >= 15)
                    {
                        return Fallback(s, from, to, out value);
                    }

                    mantissa = mantissa * 10 + (ch - '0');
                    hasDigit = true;

                    if (mantissa != 0 || seenPoint)
                    {
                        digits++;
                    }

                    if (seenPoint)
                    {
                        scale++;
                    }
                }
                else if (ch == '.' && !seenPoint)
                {
                    seenPoint = true;
                }
                else
                {
                    return Fallback(s, from, to, out value);
                }
            }

            // A lone sign or point, such as '-' or '.', is not a number and skips Fallback.
            if (!hasDigit)
            {
                return false;
            }

            if (scale > 22)
            {
                return Fallback(s, from, to, out value);
            }

            value = mantissa / Pow10[scale];

            if (negative)
            {
                value = -value;
            }

            return true;
        }

        static bool Fallback(string s, int from, int to, out double value)
        {
            // Invariant culture makes ',' no decimal separator; NumberStyles.Float also admits an
            // exponent and surrounding white space.
            return double.TryParse(s.Substring(from, to - from), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        static int ParseInt(string s, int from, int to)
        {
            int value = 0;

            for (int i = from; i < to; i++)
            {
                char ch = s[i];

                if (ch < '0' || ch > '9')
                {
                    break;
                }

                value = value * 10 + (ch - '0');
            }

            return value;
        }

        /// <summary>Parses `;`-separated numbers; unparsable → NaN.</summary>
        static double[] SplitNumbers(string text)
        {
            // Blank parts are skipped, but an unparsable one keeps its slot as NaN: '1; x; 3'
            // gives [1, NaN, 3].
            var parts = text.Split(';');
            var values = new List<double>();

            foreach (var part in parts)
            {
                var trimmed = part.Trim();

                if (trimmed.Length == 0)
                {
                    continue;
                }

                values.Add(double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN);
            }

            return values.ToArray();
        }
    }
}
