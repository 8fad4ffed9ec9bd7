using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SCANjob.Format
{
    /// <summary>
    /// Flattens job geometry (lines, arcs, polylines) into chord points at a given
    /// tolerance.
    /// </summary>
    public static class ChordFlattener
    {
        /// <summary>
        /// Maximum deviation of a flattened chord from the true arc, in mm.
        /// </summary>
        public const double DefaultToleranceMm = 0.01;

        /// <summary>
        /// Largest angular step of one flattened arc segment, in degrees.
        /// </summary>
        private const double MaxStepDeg = 45.0;

        /// <summary>
        /// Two points closer than this, in mm, count as the same point.
        /// </summary>
        public const double SamePointMm = 1.0e-6;

        /// <summary>
        /// How many straight sub-segments a single arc is flattened into, judged
        /// from tolerance, radius and the arc's sweep.
        /// </summary>
        public static int SegmentCount(double radiusMm, double sweepDeg, double toleranceMm)
        {
            double sweepAbs = Math.Abs(sweepDeg);
            if (sweepAbs <= 0.0)
            {
                return 1;
            }
            double stepLimitDeg = MaxStepDeg;
            if (toleranceMm > 0.0 && radiusMm > 0.0)
            {
                // A chord's sagitta on a step of theta is r(1 - cos(theta/2)); solving for
                // tolerance gives theta = 2 acos(1 - tol/r). E.g. r = 10, tol = 0.01 gives about
                // 5.1 degrees.
                double cosArg = 1.0 - (toleranceMm / radiusMm);
                // Tolerance of at least twice the radius: any chord stays within tolerance.
                if (cosArg <= -1.0)
                {
                    // Radius so small that a single straight chord suffices.
                    return 1;
                }
                double toleranceLimitDeg = 2.0 * Math.Acos(cosArg) * 180.0 / Math.PI;
                if (toleranceLimitDeg < stepLimitDeg)
                {
                    stepLimitDeg = toleranceLimitDeg;
                }
            }
            // Guards against a zero step, which would divide into an infinite count.
            if (stepLimitDeg < SamePointMm)
            {
                stepLimitDeg = SamePointMm;
            }
            // Ceiling so no step exceeds the limit, e.g. a 90-degree sweep at 5.1 degrees per step
            // needs 18 segments.
            int count = (int)Math.Ceiling(sweepAbs / stepLimitDeg);
            return count < 1 ? 1 : count;
        }

        /// <summary>
        /// Flattens one arc into its <see cref="SegmentCount"/> worth of
        /// straight points in <paramref name="into"/>. <paramref name="skipFirst"/>
        /// drops the arc's own start point: callers build a path incrementally and
        /// duplicating it would otherwise produce a zero-length segment.
        /// </summary>
        public static void FlattenArc(JobArc arc, double toleranceMm,
                                      IList<JobPoint> into, bool skipFirst)
        {
            if (arc == null) { throw new ArgumentNullException("arc"); }
            if (into == null) { throw new ArgumentNullException("into"); }
            double sweep = arc.SweepDeg;
            int segments = SegmentCount(arc.Radius, sweep, toleranceMm);
            int firstIndex = skipFirst ? 1 : 0;
            // Inclusive upper bound so the final point lands exactly on the arc's end angle.
            for (int i = firstIndex; i <= segments; i++)
            {
                // Sweep carries the sign, so clockwise arcs step through decreasing angles.
                double angle = arc.StartAngleDeg + sweep * i / segments;
                into.Add(arc.PointAt(angle));
            }
        }

        /// <summary>
        /// Flattens a whole <see cref="JobPath"/> in the order of
        /// <see cref="JobPath.Shapes"/> into one point list. Consecutive shapes
        /// join at a shared point rather than repeating it.
        /// </summary>
        public static List<JobPoint> Flatten(JobPath path, double toleranceMm)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            List<JobPoint> points = new List<JobPoint>();
            for (int i = 0; i < path.Shapes.Count; i++)
            {
                JobShape shape = path.Shapes[i];
                // Each shape after the first skips its own start point, assuming it equals the
                // previous shape's end; a gap between shapes becomes a straight marked segment.
                bool hasOne = points.Count > 0;
                JobLine line = shape as JobLine;
                if (line != null)
                {
                    if (!hasOne)
                    {
                        points.Add(line.Start);
                    }
                    points.Add(line.End);
                    continue;
                }
                JobArc arc = shape as JobArc;
                if (arc != null)
                {
                    FlattenArc(arc, toleranceMm, points, hasOne);
                    continue;
                }
                JobPoly poly = shape as JobPoly;
                if (poly != null)
                {
                    int startIndex = hasOne ? 1 : 0;
                    for (int p = startIndex; p < poly.Points.Count; p++)
                    {
                        points.Add(poly.Points[p]);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// True if this is a closed path whose last shape doesn't already end on
        /// its first shape's start.
        /// </summary>
        public static bool NeedsClosingEdge(JobPath path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            if (!path.IsClosed || path.Shapes.Count == 0)
            {
                return false;
            }
            JobPoint first = path.Shapes[0].Start;
            JobPoint last = path.Shapes[path.Shapes.Count - 1].End;
            return first.DistanceTo(last) > SamePointMm;
        }

        /// <summary>
        /// <see cref="Flatten"/> plus the one closing point, when needed: the
        /// point list marked for this path, in order.
        /// </summary>
        public static List<JobPoint> FlattenForMarking(JobPath path, double toleranceMm)
        {
            List<JobPoint> points = Flatten(path, toleranceMm);
            // A single point cannot form a closing edge.
            if (points.Count > 1 && NeedsClosingEdge(path))
            {
                points.Add(points[0]);
            }
            return points;
        }

        /// <summary>Marked length of one path, in mm, with arcs measured exactly
        /// and a closed path's closing edge included.
        /// </summary>
        public static double MarkLength(JobPath path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            double length = 0.0;
            for (int i = 0; i < path.Shapes.Count; i++)
            {
                JobShape shape = path.Shapes[i];
                JobLine line = shape as JobLine;
                if (line != null)
                {
                    length += line.Start.DistanceTo(line.End);
                    continue;
                }
                JobArc arc = shape as JobArc;
                if (arc != null)
                {
                    // Arc length is r times the sweep in radians, e.g. r = 10 over 90 degrees is
                    // about 15.708 mm.
                    length += arc.Radius * Math.Abs(arc.SweepDeg) * Math.PI / 180.0;
                    continue;
                }
                JobPoly poly = shape as JobPoly;
                if (poly != null)
                {
                    for (int p = 1; p < poly.Points.Count; p++)
                    {
                        length += poly.Points[p - 1].DistanceTo(poly.Points[p]);
                    }
                }
            }
            if (path.IsClosed && path.Shapes.Count > 0)
            {
                JobPoint first = path.Shapes[0].Start;
                JobPoint last = path.Shapes[path.Shapes.Count - 1].End;
                // Added unconditionally; when the path already closes, this distance is near zero.
                length += last.DistanceTo(first);
            }
            return length;
        }
    }

    /// <summary>
    /// One path's place in the marking order, with its flattened points and its
    /// travel — see <see cref="JobSequence"/>.
    /// </summary>
    public sealed class JobSequencePath
    {
        internal JobSequencePath(int order, int sourceIndex, JobPath source, JobPen pen,
                                  List<JobPoint> points, double jumpInMm, double markLengthMm)
        {
            Order = order;
            SourceIndex = sourceIndex;
            Source = source;
            Pen = pen;
            Points = new ReadOnlyCollection<JobPoint>(points);
            JumpInMm = jumpInMm;
            MarkLengthMm = markLengthMm;
            // The approach plus one return from end to start before each extra pass.
            JumpMm = jumpInMm + ((Passes - 1) * End.DistanceTo(Start));
        }

        /// <summary>Zero-based position in the ordered sequence.</summary>
        public int Order { get; private set; }
        /// <summary>Index into <see cref="JobDocument.Paths"/> of the path this
        /// came from.</summary>
        public int SourceIndex { get; private set; }
        public JobPath Source { get; private set; }
        public JobPen Pen { get; private set; }
        /// <summary>How many times the whole stroke repeats (the pen's
        /// <see cref="JobPen.Passes"/>).</summary>
        public int Passes { get { return Pen.Passes; } }
        public ReadOnlyCollection<JobPoint> Points { get; private set; }
        /// <summary>
        /// Build only creates entries with at least two points, so these indexes are valid.
        /// </summary>
        public JobPoint Start { get { return Points[0]; } }
        public JobPoint End { get { return Points[Points.Count - 1]; } }
        /// <summary>Marked length of one pass of the stroke, in mm.</summary>
        public double MarkLengthMm { get; private set; }
        /// <summary>Distance to approach this path from whatever precedes it
        /// (the document origin, for the first path).</summary>
        public double JumpInMm { get; private set; }
        /// <summary>Laser-off travel in mm: <see cref="JumpInMm"/> plus, for each
        /// pass beyond the first, the return from the path's end to its start.</summary>
        public double JumpMm { get; private set; }
    }

    /// <summary>
    /// The marking sequence: every non-empty path in document order, each carrying
    /// its own flattened points and travel, with total mark and jump lengths.
    /// </summary>
    public sealed class JobSequence
    {
        private readonly Dictionary<int, JobSequencePath> _bySource;

        private JobSequence(JobPoint origin, double toleranceMm, List<JobSequencePath> paths)
        {
            Origin = origin;
            ToleranceMm = toleranceMm;
            Paths = new ReadOnlyCollection<JobSequencePath>(paths);
            _bySource = new Dictionary<int, JobSequencePath>(paths.Count);
            for (int i = 0; i < paths.Count; i++)
            {
                // Each source index is sequenced at most once, so entries never overwrite one
                // another.
                _bySource[paths[i].SourceIndex] = paths[i];
                // Mark length counts every pass; jump length already includes the extra passes in
                // JumpMm.
                MarkLengthMm += paths[i].MarkLengthMm * paths[i].Passes;
                JumpLengthMm += paths[i].JumpMm;
            }
        }

        /// <summary>Builds the marking sequence for <paramref name="job"/>: paths
        /// in document order, skipping empty ones and those with fewer than two
        /// points, each approached from the previous path's end (the origin for
        /// the first). A missing pen falls back to <see cref="JobPen.CreateDefault"/>.</summary>
        public static JobSequence Build(JobDocument job, double toleranceMm)
        {
            if (job == null) { throw new ArgumentNullException("job"); }
            // NaN, zero and negative tolerances fall back to the default; positive infinity passes
            // through.
            if (double.IsNaN(toleranceMm) || toleranceMm <= 0.0)
            {
                toleranceMm = ChordFlattener.DefaultToleranceMm;
            }
            List<JobSequencePath> ordered = new List<JobSequencePath>(job.Paths.Count);
            JobPoint cursor = job.Origin;
            for (int sourceIndex = 0; sourceIndex < job.Paths.Count; sourceIndex++)
            {
                JobPath sourcePath = job.Paths[sourceIndex];
                if (sourcePath == null || sourcePath.IsEmpty)
                {
                    continue;
                }
                List<JobPoint> points = ChordFlattener.FlattenForMarking(sourcePath, toleranceMm);
                // Paths that flatten to fewer than two points have nothing to mark and do not move
                // the cursor.
                if (points.Count < 2)
                {
                    continue;
                }
                JobPen pen = job.FindPen(sourcePath.PenId) ?? JobPen.CreateDefault();
                double jumpIn = cursor.DistanceTo(points[0]);
                double markLength = ChordFlattener.MarkLength(sourcePath);
                ordered.Add(new JobSequencePath(
                    ordered.Count, sourceIndex, sourcePath, pen, points, jumpIn, markLength));
                // The next path is approached from where this one ends, closing point included.
                cursor = points[points.Count - 1];
            }
            return new JobSequence(job.Origin, toleranceMm, ordered);
        }

        public JobPoint Origin { get; private set; }
        public double ToleranceMm { get; private set; }
        public ReadOnlyCollection<JobSequencePath> Paths { get; private set; }
        public double MarkLengthMm { get; private set; }
        public double JumpLengthMm { get; private set; }
        public bool IsEmpty { get { return Paths.Count == 0; } }

        /// <summary>Finds the sequenced entry that came from document path
        /// <paramref name="sourceIndex"/>, or null.</summary>
        public JobSequencePath FindBySource(int sourceIndex)
        {
            JobSequencePath found;
            return _bySource.TryGetValue(sourceIndex, out found) ? found : null;
        }
    }
}
