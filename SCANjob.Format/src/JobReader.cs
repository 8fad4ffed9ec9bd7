/*
 * Turns a zip job container into a JobDocument, reporting most bad input as a JobReadStatus plus
 * message instead of throwing. Read(string) opens the file and passes the stream to Read(Stream).
 * Read(Stream) fetches the manifest and paths entries, loads both as XML and hands them to Build.
 * Build checks root name, schema version and units in that order, then parses meta, origin, pens,
 * paths and transform into the document. TryReadSummary repeats the same manifest checks but never
 * opens the paths entry. A warnings list is filled by Build and ReadPaths and returned with the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;

namespace SCANjob.Format
{
    /// <summary>Reads a .sjob container. Bad input yields a <see cref="JobReadStatus"/> instead of an exception.</summary>
    public static class JobReader
    {
        /// <summary>
        /// Empty, missing or unopenable paths all map to FileNotFound, with the path or the
        /// exception message as the message.
        /// </summary>
        public static JobReadResult Read(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)) return JobReadResult.Failure(JobReadStatus.FileNotFound, "path is empty");
            if (!File.Exists(filePath)) return JobReadResult.Failure(JobReadStatus.FileNotFound, filePath);

            try
            {
                // FileShare.Read lets other readers open the job at the same time. The using block
                // closes the file after Read(Stream) returns, because that overload leaves its
                // stream open.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return Read(fs);
                }
            }
            catch (IOException ex)
            {
                // An IOException from opening, or one that escapes from reading inside
                // Read(Stream), ends as FileNotFound like a missing file.
                return JobReadResult.Failure(JobReadStatus.FileNotFound, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                return JobReadResult.Failure(JobReadStatus.FileNotFound, ex.Message);
            }
        }

        /// <summary>
        /// The caller keeps ownership of the stream, and a null stream is the one input that throws
        /// instead of returning a status.
        /// </summary>
        public static JobReadResult Read(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            try
            {
                // leaveOpen true means disposing the archive does not close the caller's stream.
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    // Both entries are looked up before either is parsed, so a container missing
                    // either one fails without any XML work.
                    ZipArchiveEntry manifestEntry = zip.GetEntry(JobSchema.ManifestEntry);
                    if (manifestEntry == null) return JobReadResult.Failure(JobReadStatus.InvalidFormat, JobSchema.ManifestEntry + " is missing");

                    ZipArchiveEntry pathsEntry = zip.GetEntry(JobSchema.PathsEntry);
                    if (pathsEntry == null) return JobReadResult.Failure(JobReadStatus.InvalidFormat, JobSchema.PathsEntry + " is missing");

                    XDocument manifest = LoadXml(manifestEntry);
                    XDocument paths = LoadXml(pathsEntry);
                    return Build(manifest, paths);
                }
            }
            catch (InvalidDataException ex)
            {
                // InvalidDataException comes from data that is not a readable zip archive or from
                // a corrupt entry.
                return JobReadResult.Failure(JobReadStatus.InvalidFormat, ex.Message);
            }
            catch (XmlException ex)
            {
                // Malformed XML in either entry ends here as InvalidFormat, carrying the parser's
                // message.
                return JobReadResult.Failure(JobReadStatus.InvalidFormat, ex.Message);
            }
        }

        /// <summary>Reads just the manifest fields out of the archive - no geometry, no paths.xml - for a fast picker listing.</summary>
        public static JobReadStatus TryReadSummary(string filePath, out JobSummary summary)
        {
            // summary stays null for every status except Success; it is assigned only after all
            // manifest checks pass.
            summary = null;
            if (string.IsNullOrWhiteSpace(filePath)) return JobReadStatus.FileNotFound;
            if (!File.Exists(filePath)) return JobReadStatus.FileNotFound;

            try
            {
                // This archive is opened without leaveOpen, so disposing it also closes the file
                // stream before the outer using runs.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry manifestEntry = zip.GetEntry(JobSchema.ManifestEntry);
                    if (manifestEntry == null) return JobReadStatus.InvalidFormat;

                    XDocument manifest = LoadXml(manifestEntry);
                    XElement root = manifest.Root;
                    // These checks mirror Build in the same order: root name, version parse,
                    // readable major, units. A file gets the same status from both, except that a
                    // newer minor gives plain Success here with no warning.
                    if (root == null || root.Name.LocalName != "SCANjob") return JobReadStatus.InvalidFormat;

                    string version = Attr(root, "SchemaVersion", null);
                    int major, minor;
                    if (version == null || !JobSchema.TryParseVersion(version, out major, out minor))
                    {
                        return JobReadStatus.InvalidFormat;
                    }
                    if (!JobSchema.IsReadable(major)) return JobReadStatus.UnsupportedVersion;

                    string units = Attr(root, "Units", null);
                    if (units == null || !string.Equals(units, JobSchema.Units, StringComparison.OrdinalIgnoreCase))
                    {
                        return JobReadStatus.InvalidUnits;
                    }

                    XElement meta = root.Element("Meta");
                    XElement penList = root.Element("Pens");
                    // PathCount is the manifest attribute as written, not a count of the paths
                    // entry, and the pen count is the number of Pen children. A missing Meta
                    // yields empty strings, DateTime.MinValue and zeros through Attr's null
                    // handling.
                    summary = new JobSummary(
                        version,
                        units,
                        Attr(meta, "CreatedBy", string.Empty),
                        ReadUtc(Attr(meta, "CreatedUtc", null)),
                        Attr(meta, "SourceDrawing", string.Empty),
                        JobSchema.Parse(Attr(meta, "EstimatedSeconds", "0"), 0d),
                        ParseInt(Attr(meta, "PathCount", "0"), 0),
                        penList == null ? 0 : Count(penList.Elements("Pen")));
                    return JobReadStatus.Success;
                }
            }
            catch (InvalidDataException)
            {
                return JobReadStatus.InvalidFormat;
            }
            catch (XmlException)
            {
                return JobReadStatus.InvalidFormat;
            }
            catch (IOException)
            {
                // Both file-access exceptions map to FileNotFound, as in Read(string).
                return JobReadStatus.FileNotFound;
            }
            catch (UnauthorizedAccessException)
            {
                return JobReadStatus.FileNotFound;
            }
        }

        /// <summary>
        /// Counts by enumerating the sequence once. It is used only for the summary's pen count.
        /// </summary>
        private static int Count(IEnumerable<XElement> elements)
        {
            int n = 0;
            foreach (XElement ignored in elements) n++;
            return n;
        }

        /// <summary>
        /// The entry stream closes once the whole XML is in memory, so the returned XDocument does
        /// not depend on the archive staying open.
        /// </summary>
        private static XDocument LoadXml(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Validation runs first, so any failure returns before pen or path parsing. Warnings are
        /// collected only once the file is known to be readable.
        /// </summary>
        private static JobReadResult Build(XDocument manifest, XDocument pathsDoc)
        {
            XElement root = manifest.Root;
            if (root == null || root.Name.LocalName != "SCANjob")
            {
                return JobReadResult.Failure(JobReadStatus.InvalidFormat, "root element is not SCANjob");
            }

            string version = Attr(root, "SchemaVersion", null);
            int major, minor;
            if (version == null || !JobSchema.TryParseVersion(version, out major, out minor))
            {
                return JobReadResult.Failure(JobReadStatus.InvalidFormat, "SchemaVersion is missing or malformed");
            }
            // Only the major number decides readability; the minor is looked at after the units
            // check.
            if (!JobSchema.IsReadable(major))
            {
                return JobReadResult.Failure(JobReadStatus.UnsupportedVersion, version);
            }

            string units = Attr(root, "Units", null);
            // Units are compared case-insensitively against JobSchema.Units, and a missing
            // attribute reports "(missing)" as the message.
            if (units == null || !string.Equals(units, JobSchema.Units, StringComparison.OrdinalIgnoreCase))
            {
                return JobReadResult.Failure(JobReadStatus.InvalidUnits, units ?? "(missing)");
            }

            // The list is shared with ReadPaths and passed to the result together with the
            // document.
            List<string> warnings = new List<string>();
            if (minor > JobSchema.Minor)
            {
                // Same major (checked above), newer minor: readable, but extensions we don't know about are ignored.
                warnings.Add("schema minor " + version + " is newer than " + JobSchema.Version);
            }

            XElement meta = root.Element("Meta");
            // A missing Origin gives JobPoint.Origin, while a missing Transform gives null rather
            // than an identity transform.
            JobPoint origin = ReadOrigin(root.Element("Origin"));
            List<JobPen> pens = ReadPens(root.Element("Pens"));
            List<JobPath> paths = ReadPaths(pathsDoc, warnings);

            JobDocument document = new JobDocument(
                pens,
                paths,
                origin,
                Attr(meta, "CreatedBy", string.Empty),
                ReadUtc(Attr(meta, "CreatedUtc", null)),
                Attr(meta, "SourceDrawing", string.Empty),
                JobSchema.Parse(Attr(meta, "EstimatedSeconds", "0"), 0d),
                ReadTransform(root.Element("Transform")));

            // The empty check runs after parsing, so a file whose every path was dropped for
            // unknown or missing shapes ends as NoPaths, not SuccessWithWarnings.
            if (document.IsEmpty)
            {
                return JobReadResult.Failure(JobReadStatus.NoPaths, "the job has no paths");
            }

            return JobReadResult.Success(document, warnings);
        }

        /// <summary>
        /// Missing scales default to 1 and rotation to 0. Mirror flags are true only for "true" in
        /// any case, so "1", which ParseBool accepts, reads as false here.
        /// </summary>
        private static JobTransform ReadTransform(XElement element)
        {
            if (element == null) return null;
            return new JobTransform(
                JobSchema.Parse(Attr(element, "ScaleX", "1"), 1d),
                JobSchema.Parse(Attr(element, "ScaleY", "1"), 1d),
                JobSchema.Parse(Attr(element, "RotationDeg", "0"), 0d),
                string.Equals(Attr(element, "MirrorX", "false"), "true", StringComparison.OrdinalIgnoreCase),
                string.Equals(Attr(element, "MirrorY", "false"), "true", StringComparison.OrdinalIgnoreCase));
        }

        private static JobPoint ReadOrigin(XElement element)
        {
            if (element == null) return JobPoint.Origin;
            return new JobPoint(
                JobSchema.Parse(Attr(element, "X", "0"), 0d),
                JobSchema.Parse(Attr(element, "Y", "0"), 0d));
        }

        /// <summary>
        /// Text without an offset is taken as UTC, and text with an offset is converted to UTC.
        /// Empty or unparsable text gives DateTime.MinValue instead of failing the read. The
        /// writer's "yyyy-MM-ddTHH:mm:ssZ" text parses back to the same second.
        /// </summary>
        private static DateTime ReadUtc(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return DateTime.MinValue;
            DateTime result;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result)
                ? result
                : DateTime.MinValue;
        }

        /// <summary>
        /// Pens come back in file order, duplicates included. A missing Id becomes 0, Passes
        /// defaults to 1, other numbers default to 0, and a missing Color stays null.
        /// </summary>
        private static List<JobPen> ReadPens(XElement element)
        {
            List<JobPen> result = new List<JobPen>();
            if (element == null) return result;

            foreach (XElement penElement in element.Elements("Pen"))
            {
                result.Add(new JobPen(
                    ParseInt(Attr(penElement, "Id", "0"), 0),
                    Attr(penElement, "Name", string.Empty),
                    JobSchema.Parse(Attr(penElement, "SpeedMmPerSec", "0"), 0d),
                    JobSchema.Parse(Attr(penElement, "PowerPercent", "0"), 0d),
                    JobSchema.Parse(Attr(penElement, "FrequencyHz", "0"), 0d),
                    JobSchema.Parse(Attr(penElement, "JumpDelayUs", "0"), 0d),
                    JobSchema.Parse(Attr(penElement, "MarkDelayUs", "0"), 0d),
                    JobSchema.Parse(Attr(penElement, "PolyDelayUs", "0"), 0d),
                    ParseInt(Attr(penElement, "Passes", "1"), 1),
                    Attr(penElement, "Color", null)));
            }
            return result;
        }

        /// <summary>
        /// Only Path elements directly under the root are read, and the root's own name is not
        /// checked.
        /// </summary>
        private static List<JobPath> ReadPaths(XDocument document, List<string> warnings)
        {
            List<JobPath> result = new List<JobPath>();
            XElement root = document.Root;
            if (root == null) return result;

            int unknownShapeCount = 0;
            foreach (XElement pathElement in root.Elements("Path"))
            {
                List<JobShape> shapes = new List<JobShape>();
                foreach (XElement shapeElement in pathElement.Elements())
                {
                    // Every child element is tried as a shape. Text and comments are not elements
                    // and never reach ReadShape.
                    JobShape shape = ReadShape(shapeElement);
                    if (shape == null)
                    {
                        // For example, a Path holding a Line and an unrecognised Spline keeps the
                        // line, raises this count to 1, and later adds the warning "1 unknown
                        // shape element(s) skipped".
                        unknownShapeCount++;
                        continue;
                    }
                    shapes.Add(shape);
                }

                // A path with no recognised shape is dropped without a warning of its own, and if
                // every path is dropped Build reports NoPaths. A Poly with no points still counts
                // as a shape and keeps its path.
                if (shapes.Count == 0) continue;

                // PenId is not matched against the pen list here, and a missing or non-numeric
                // PenId becomes 0.
                result.Add(new JobPath(
                    ParseInt(Attr(pathElement, "PenId", "0"), 0),
                    Attr(pathElement, "Layer", string.Empty),
                    ParseBool(Attr(pathElement, "Closed", "false")),
                    shapes));
            }

            if (unknownShapeCount > 0)
            {
                warnings.Add(unknownShapeCount.ToString(CultureInfo.InvariantCulture) + " unknown shape element(s) skipped");
            }

            return result;
        }

        private static JobShape ReadShape(XElement element)
        {
            // Matching uses the local name, so a namespace on the element does not stop it being
            // recognised. Missing coordinates become 0.
            switch (element.Name.LocalName)
            {
                case "Line":
                    return new JobLine(
                        new JobPoint(JobSchema.Parse(Attr(element, "X1", "0"), 0d), JobSchema.Parse(Attr(element, "Y1", "0"), 0d)),
                        new JobPoint(JobSchema.Parse(Attr(element, "X2", "0"), 0d), JobSchema.Parse(Attr(element, "Y2", "0"), 0d)));

                case "Arc":
                    return new JobArc(
                        new JobPoint(JobSchema.Parse(Attr(element, "CX", "0"), 0d), JobSchema.Parse(Attr(element, "CY", "0"), 0d)),
                        JobSchema.Parse(Attr(element, "R", "0"), 0d),
                        JobSchema.Parse(Attr(element, "A0", "0"), 0d),
                        JobSchema.Parse(Attr(element, "A1", "0"), 0d),
                        ParseBool(Attr(element, "CCW", "true")));

                case "Poly":
                    // element.Value joins all descendant text, so the points are the element's
                    // text content.
                    return new JobPoly(ParsePoints(element.Value));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Pairs are split on any run of spaces, tabs or line breaks, and each pair is "x,y". A
        /// token without exactly one comma is skipped silently, so "1,2 3,4,5 6,7" yields (1,2) and
        /// (6,7). Non-numeric halves get the 0 fallback passed to JobSchema.Parse.
        /// </summary>
        private static List<JobPoint> ParsePoints(string text)
        {
            List<JobPoint> result = new List<JobPoint>();
            if (string.IsNullOrWhiteSpace(text)) return result;

            string[] pairs = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] xy = pairs[i].Split(',');
                if (xy.Length != 2) continue;
                result.Add(new JobPoint(JobSchema.Parse(xy[0], 0d), JobSchema.Parse(xy[1], 0d)));
            }
            return result;
        }

        /// <summary>
        /// A null element returns the fallback, which lets callers pass root.Element(...) for
        /// optional sections without checking it first.
        /// </summary>
        private static string Attr(XElement element, string name, string fallback)
        {
            if (element == null) return fallback;
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? fallback : attribute.Value;
        }

        /// <summary>
        /// Uses the invariant culture and NumberStyles.Integer, which allows surrounding whitespace
        /// and a leading sign. Overflow such as "2147483648" returns the fallback.
        /// </summary>
        private static int ParseInt(string text, int fallback)
        {
            int result;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : fallback;
        }

        /// <summary>
        /// Only "true" in any case, or exactly "1", count as true. Null, "yes", or "true " with a
        /// trailing space are false.
        /// </summary>
        private static bool ParseBool(string text)
        {
            return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "1", StringComparison.Ordinal);
        }
    }
}
