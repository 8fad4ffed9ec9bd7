/*
 * Serializes a JobDocument into a zip container holding a manifest entry, a paths entry and an
 * optional preview image, using the element and attribute names that JobReader parses. Write
 * builds the archive in a sibling temp file, closes it, then moves it over the target.
 * BuildManifest and BuildPaths produce the two XML documents, and BuildPath turns each path's
 * shapes into Line, Arc or Poly elements. WriteEntry stores each piece as a compressed entry.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace SCANjob.Format
{
    /// <summary>Writes a .sjob container: manifest.xml, paths.xml, and an optional preview.png, deflate-compressed.</summary>
    public static class JobWriter
    {
        /// <summary>Writes <paramref name="document"/> to <paramref name="filePath"/> via a temp file + rename, so a mid-write crash can't leave a half-archive.</summary>
        /// <param name="previewPng">Raw PNG bytes for preview.png; omitted or empty just skips that entry.</param>
        public static void Write(string filePath, JobDocument document, byte[] previewPng = null)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("filePath", "filePath");
            if (document == null) throw new ArgumentNullException("document");

            // The temp file sits in the same directory as the target, so the move stays on one
            // volume. FileMode.Create overwrites a temp file left by an earlier failed save.
            string tempPath = filePath + ".tmp";
            // Unlike JobReader, failures here throw to the caller; the finally block only removes
            // the temp file first.
            try
            {
                // FileShare.None keeps others from opening the temp file mid-write. The archive
                // must be disposed before the move, because disposal finishes the zip structure
                // and releases the handle.
                using (FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    WriteEntry(zip, JobSchema.ManifestEntry, BuildManifest(document));
                    WriteEntry(zip, JobSchema.PathsEntry, BuildPaths(document));
                    // A null or zero-length preview produces no preview entry at all.
                    if (previewPng != null && previewPng.Length > 0)
                    {
                        WriteEntry(zip, JobSchema.PreviewEntry, previewPng);
                    }
                }

                // The move replaces the old job in one step, so a move that fails leaves the old
                // job in place.
                File.Move(tempPath, filePath, true);
            }
            finally
            {
                // Covers the failure path; on success the temp file is already gone via the move.
                try { if (File.Exists(tempPath)) File.Delete(tempPath); }
                catch (IOException) { /* nothing more to do during a failed save */ }
                catch (UnauthorizedAccessException) { /* nothing more to do during a failed save */ }
            }
        }

        /// <summary>
        /// Builds a SCANjob root carrying SchemaVersion and Units, followed by Meta, Origin, an
        /// optional Transform, Pens and DynamicText, matching what Build and TryReadSummary expect.
        /// </summary>
        internal static XDocument BuildManifest(JobDocument document)
        {
            XElement root = new XElement("SCANjob",
                new XAttribute("SchemaVersion", JobSchema.Version),
                new XAttribute("Units", JobSchema.Units));

            // ToUniversalTime treats an Unspecified kind as local time, and the format keeps whole
            // seconds only. PathCount stores the number that TryReadSummary reports without
            // opening the paths entry.
            root.Add(new XElement("Meta",
                new XAttribute("CreatedBy", document.CreatedBy),
                new XAttribute("CreatedUtc", document.CreatedUtc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)),
                new XAttribute("SourceDrawing", document.SourceDrawing),
                new XAttribute("EstimatedSeconds", JobSchema.Format(document.EstimatedSeconds)),
                new XAttribute("PathCount", document.Paths.Count.ToString(CultureInfo.InvariantCulture))));

            root.Add(new XElement("Origin",
                new XAttribute("X", JobSchema.Format(document.Origin.X)),
                new XAttribute("Y", JobSchema.Format(document.Origin.Y))));

            // A null Transform writes no element, which the reader turns back into a null
            // transform.
            if (document.Transform != null)
            {
                JobTransform transform = document.Transform;
                root.Add(new XElement("Transform",
                    new XAttribute("ScaleX", JobSchema.Format(transform.ScaleX)),
                    new XAttribute("ScaleY", JobSchema.Format(transform.ScaleY)),
                    new XAttribute("RotationDeg", JobSchema.Format(transform.RotationDeg)),
                    new XAttribute("MirrorX", transform.MirrorX ? "true" : "false"),
                    new XAttribute("MirrorY", transform.MirrorY ? "true" : "false")));
            }

            XElement pens = new XElement("Pens");
            // Pens are written in list order with every attribute present, so the reader's
            // attribute defaults are not needed for them.
            for (int i = 0; i < document.Pens.Count; i++)
            {
                JobPen pen = document.Pens[i];
                pens.Add(new XElement("Pen",
                    new XAttribute("Id", pen.Id.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Name", pen.Name),
                    new XAttribute("SpeedMmPerSec", JobSchema.Format(pen.SpeedMmPerSec)),
                    new XAttribute("PowerPercent", JobSchema.Format(pen.PowerPercent)),
                    new XAttribute("FrequencyHz", JobSchema.Format(pen.FrequencyHz)),
                    new XAttribute("JumpDelayUs", JobSchema.Format(pen.JumpDelayUs)),
                    new XAttribute("MarkDelayUs", JobSchema.Format(pen.MarkDelayUs)),
                    new XAttribute("PolyDelayUs", JobSchema.Format(pen.PolyDelayUs)),
                    new XAttribute("Passes", pen.Passes.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Color", pen.Color)));
            }
            root.Add(pens);

            // Always written with no content.
            root.Add(new XElement("DynamicText"));

            return new XDocument(new XDeclaration("1.0", "utf-8", null), root);
        }

        /// <summary>
        /// Count equals the number of Path elements that follow, one for each document path, in
        /// order.
        /// </summary>
        internal static XDocument BuildPaths(JobDocument document)
        {
            XElement root = new XElement("Paths",
                new XAttribute("Count", document.Paths.Count.ToString(CultureInfo.InvariantCulture)));

            for (int i = 0; i < document.Paths.Count; i++)
            {
                root.Add(BuildPath(document.Paths[i]));
            }

            return new XDocument(new XDeclaration("1.0", "utf-8", null), root);
        }

        /// <summary>
        /// Shapes are matched by runtime type. A shape that is not a line, arc or poly adds
        /// nothing, and a path left with no child elements is dropped by ReadPaths when read back.
        /// </summary>
        private static XElement BuildPath(JobPath path)
        {
            XElement pathElement = new XElement("Path",
                new XAttribute("PenId", path.PenId.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("Layer", path.Layer),
                new XAttribute("Closed", path.IsClosed ? "true" : "false"));

            for (int i = 0; i < path.Shapes.Count; i++)
            {
                JobShape shape = path.Shapes[i];
                JobLine line = shape as JobLine;
                if (line != null)
                {
                    pathElement.Add(new XElement("Line",
                        new XAttribute("X1", JobSchema.Format(line.Start.X)),
                        new XAttribute("Y1", JobSchema.Format(line.Start.Y)),
                        new XAttribute("X2", JobSchema.Format(line.End.X)),
                        new XAttribute("Y2", JobSchema.Format(line.End.Y))));
                    continue;
                }

                JobArc arc = shape as JobArc;
                if (arc != null)
                {
                    // Angles are stored in degrees as held, and CCW as "true" or "false", using
                    // the attribute names ReadShape looks for.
                    pathElement.Add(new XElement("Arc",
                        new XAttribute("CX", JobSchema.Format(arc.Center.X)),
                        new XAttribute("CY", JobSchema.Format(arc.Center.Y)),
                        new XAttribute("R", JobSchema.Format(arc.Radius)),
                        new XAttribute("A0", JobSchema.Format(arc.StartAngleDeg)),
                        new XAttribute("A1", JobSchema.Format(arc.EndAngleDeg)),
                        new XAttribute("CCW", arc.IsCounterClockwise ? "true" : "false")));
                    continue;
                }

                JobPoly poly = shape as JobPoly;
                if (poly != null)
                {
                    pathElement.Add(new XElement("Poly", FormatPoints(poly.Points)));
                }
            }

            return pathElement;
        }

        /// <summary>
        /// Produces the space-separated "x,y" pairs that ParsePoints splits on whitespace and
        /// commas, so JobSchema.Format output must contain neither. For example, (1,2) and (3,4)
        /// give "1,2 3,4" when Format renders them as plain integers.
        /// </summary>
        private static string FormatPoints(System.Collections.Generic.IList<JobPoint> points)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < points.Count; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(JobSchema.Format(points[i].X));
                sb.Append(",");
                sb.Append(JobSchema.Format(points[i].Y));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The writer uses UTF-8 without a byte order mark. Disposing it flushes the XML into the
        /// entry stream before that stream closes.
        /// </summary>
        private static void WriteEntry(ZipArchive zip, string name, XDocument content)
        {
            ZipArchiveEntry entry = zip.CreateEntry(name, CompressionLevel.Optimal);
            using (Stream stream = entry.Open())
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                content.Save(writer);
            }
        }

        /// <summary>
        /// Stores the bytes unchanged apart from the entry's compression; here it writes the
        /// preview image.
        /// </summary>
        private static void WriteEntry(ZipArchive zip, string name, byte[] content)
        {
            ZipArchiveEntry entry = zip.CreateEntry(name, CompressionLevel.Optimal);
            using (Stream stream = entry.Open())
            {
                stream.Write(content, 0, content.Length);
            }
        }
    }
}
