using System;
using System.Globalization;

namespace SCANjob.Format
{
    /// <summary>
    /// The on-disk contract for .sjob. Every number is a decimal millimeter with a
    /// dot. A newer minor version is additive and safe to read; only a different
    /// major version is refused (see <see cref="IsReadable(int)"/>).
    /// </summary>
    public static class JobSchema
    {
        /// <summary>
        /// A file is readable only when its major equals this; the minor is informational for
        /// readers.
        /// </summary>
        public const int Major = 1;
        public const int Minor = 2;

        /// <summary>
        /// Kept in step with Major and Minor by hand; nothing here derives it from them.
        /// </summary>
        public const string Version = "1.2";

        /// <summary>Coordinates are millimeters.</summary>
        public const string Units = "mm";

        /// <summary>
        /// Includes the leading dot, so it compares directly with a path's extension.
        /// </summary>
        public const string FileExtension = ".sjob";

        /// <summary>Archive entry names inside a job package.</summary>
        public const string ManifestEntry = "manifest.xml";
        public const string PathsEntry = "paths.xml";
        public const string PreviewEntry = "preview.png";

        /// <summary>Subfolder where job files are kept.</summary>
        public const string DefaultFolderName = "Jobs";

        /// <summary>
        /// True if a reader pinned to this schema should attempt a file claiming
        /// <paramref name="major"/>: only a major mismatch is incompatible.
        /// </summary>
        public static bool IsReadable(int major)
        {
            return major == Major;
        }

        /// <summary>
        /// Nanometers. Stops float noise (0.30000000000000004) from leaking into
        /// geometry and defeating exact round-trip equality.
        /// </summary>
        public const int CoordinateDecimals = 6;

        /// <summary>Millimeters, rounded to a writable value. NaN and infinity become
        /// 0 rather than an exception.</summary>
        public static double Round(double millimeters)
        {
            // Checked before rounding because Math.Round passes NaN and infinity through
            // unchanged, and they would then be written out.
            if (double.IsNaN(millimeters) || double.IsInfinity(millimeters))
            {
                return 0.0;
            }
            // AwayFromZero so a value ending in 5 at the seventh decimal rounds the same way on
            // both signs, e.g. 0.0000005 gives 0.000001 and -0.0000005 gives -0.000001.
            return Math.Round(millimeters, CoordinateDecimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>Always a dot, never the locale's comma; always round-trips.</summary>
        public static string Format(double millimeters)
        {
            // Six optional places match CoordinateDecimals, so 1.5 writes as "1.5" and 2.0 as "2",
            // with no trailing zeros.
            return Round(millimeters).ToString("0.######", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant culture with Float styles accepts exponents like "1e-3" but never a comma
        /// decimal; null, empty or unparsable text returns fallback.
        /// </summary>
        public static double Parse(string text, double fallback)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? value : fallback;
        }

        /// <summary>
        /// Parses "1.0" into major and minor; a missing minor reads as 0.
        /// </summary>
        public static bool TryParseVersion(string text, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            // Extra parts are ignored: "1.2.3" reads as major 1, minor 2.
            string[] parts = text.Split('.');
            // Split always yields at least one element, so this never fires; the real checks are
            // the TryParse calls below.
            if (parts.Length < 1)
            {
                return false;
            }
            if (!int.TryParse(parts[0], NumberStyles.Integer,
                                        CultureInfo.InvariantCulture, out major))
            {
                return false;
            }
            // A single part such as "1" leaves minor at 0.
            if (parts.Length >= 2)
            {
                // On failure TryParse has already set minor to 0 and major keeps its parsed value,
                // so callers must look at the return value, not the outputs.
                if (!int.TryParse(parts[1], NumberStyles.Integer,
                                            CultureInfo.InvariantCulture, out minor))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
