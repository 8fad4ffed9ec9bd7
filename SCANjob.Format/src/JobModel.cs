/*
 * Immutable job geometry and data: points, bounding boxes, pens, three shape kinds (line, arc,
 * polyline), paths and the job document. Bounds flow upward. Each shape computes its own box on
 * demand, while a path unions its shapes' boxes once in its constructor, and the document unions
 * its paths' boxes once in its own. Constructors copy incoming sequences into new lists wrapped
 * read-only, and turn null sequences and null strings into empty ones. Pens are found by id with a
 * linear scan over the document's pen list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace SCANjob.Format
{
    /// <summary>A point in the drawing's own millimeter coordinates.</summary>
    public struct JobPoint : IEquatable<JobPoint>
    {
        public JobPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        /// <summary>
        /// A fresh (0, 0) on each call, equal to default(JobPoint). It is the fallback for an empty
        /// box's center and an empty polyline's start and end.
        /// </summary>
        public static JobPoint Origin { get { return new JobPoint(0.0, 0.0); } }

        public double DistanceTo(JobPoint other)
        {
            double dx = other.X - X;
            double dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public bool Equals(JobPoint other)
        {
            // Exact comparison through double.Equals, so two points that differ only by float
            // noise are unequal. NaN coordinates compare equal to each other here, unlike with ==.
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            return obj is JobPoint && Equals((JobPoint)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying X's hash by 397 before the XOR keeps swapped points such as (1, 2) and
            // (2, 1) from producing the same combination by construction.
            return (X.GetHashCode() * 397) ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            // The invariant culture always gives a dot, and "0.###" keeps at most three decimals
            // with no trailing zeros. For example, (1.23456, 2) prints as "(1.235, 2)".
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###})", X, Y);
        }
    }

    /// <summary>An axis-aligned box; the default value is empty.</summary>
    public struct JobBounds
    {
        /// <summary>
        /// Tells an empty box apart from a real box at (0, 0). default(JobBounds) leaves it false,
        /// and only the private constructor sets it, so every non-empty box comes from FromPoint,
        /// Union or Inflate.
        /// </summary>
        private readonly bool _hasValue;

        private JobBounds(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
            _hasValue = true;
        }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }

        public static JobBounds Empty { get { return default(JobBounds); } }
        public bool IsEmpty { get { return !_hasValue; } }
        /// <summary>
        /// Width and Height are 0 both for an empty box and for a single-point box from FromPoint,
        /// so a zero size does not mean empty; check IsEmpty.
        /// </summary>
        public double Width { get { return _hasValue ? MaxX - MinX : 0.0; } }
        public double Height { get { return _hasValue ? MaxY - MinY : 0.0; } }

        public JobPoint Center
        {
            get
            {
                return _hasValue
                    ? new JobPoint((MinX + MaxX) * 0.5, (MinY + MaxY) * 0.5)
                    : JobPoint.Origin;
            }
        }

        public static JobBounds FromPoint(JobPoint point)
        {
            return new JobBounds(point.X, point.Y, point.X, point.Y);
        }

        public JobBounds Union(JobPoint point)
        {
            // An empty box starts from the point itself instead of growing from (0, 0), so the
            // first point doesn't pull the box toward the origin. For example,
            // Empty.Union((5,5)).Union((7,3)) gives (5,3)-(7,5).
            if (!_hasValue)
            {
                return FromPoint(point);
            }
            return new JobBounds(Math.Min(MinX, point.X), Math.Min(MinY, point.Y),
                                 Math.Max(MaxX, point.X), Math.Max(MaxY, point.Y));
        }

        public JobBounds Union(JobBounds other)
        {
            // Empty acts as the identity on either side, so folding many boxes from Empty needs no
            // special first case.
            if (other.IsEmpty)
            {
                return this;
            }
            if (!_hasValue)
            {
                return other;
            }
            return new JobBounds(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY),
                                 Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        }

        public JobBounds Inflate(double margin)
        {
            // An empty box stays empty. Otherwise the margin is added on every side, so a box 10
            // wide inflated by 1 becomes 12 wide.
            if (!_hasValue)
            {
                return this;
            }
            return new JobBounds(MinX - margin, MinY - margin, MaxX + margin, MaxY + margin);
        }

        public override string ToString()
        {
            if (!_hasValue)
            {
                return "(empty)";
            }
            return string.Format(CultureInfo.InvariantCulture,
                "({0:0.###}, {1:0.###}) - ({2:0.###}, {3:0.###})", MinX, MinY, MaxX, MaxY);
        }
    }

    /// <summary>
    /// A job's header facts: schema version, units, creator, source drawing,
    /// estimated time and counts.
    /// </summary>
    public sealed class JobSummary
    {
        public JobSummary(string schemaVersion, string units, string createdBy,
            DateTime createdUtc, string sourceDrawing, double estimatedSeconds,
            int pathCount, int penCount)
        {
            // Null strings become empty strings. The time, date and counts are stored as given,
            // without range checks.
            SchemaVersion = schemaVersion ?? string.Empty;
            Units = units ?? string.Empty;
            CreatedBy = createdBy ?? string.Empty;
            CreatedUtc = createdUtc;
            SourceDrawing = sourceDrawing ?? string.Empty;
            EstimatedSeconds = estimatedSeconds;
            PathCount = pathCount;
            PenCount = penCount;
        }

        public string SchemaVersion { get; private set; }
        public string Units { get; private set; }
        public string CreatedBy { get; private set; }
        public DateTime CreatedUtc { get; private set; }
        public string SourceDrawing { get; private set; }
        public double EstimatedSeconds { get; private set; }
        public int PathCount { get; private set; }
        public int PenCount { get; private set; }
    }

    /// <summary>
    /// A pen's marking parameters: speed (mm/s), power, frequency, delays, the
    /// number of passes and a protocol color tag.
    /// </summary>
    public sealed class JobPen
    {
        public const int DefaultId = 0;
        public const string DefaultColor = "#000000";
        public const string DefaultName = "Pen0";

        public JobPen(int id, string name, double speedMmPerSec, double powerPercent,
            double frequencyHz, double jumpDelayUs, double markDelayUs, double polyDelayUs,
            int passes, string color = null)
        {
            Id = id;
            Name = name ?? string.Empty;
            SpeedMmPerSec = speedMmPerSec;
            PowerPercent = powerPercent;
            FrequencyHz = frequencyHz;
            JumpDelayUs = jumpDelayUs;
            MarkDelayUs = markDelayUs;
            PolyDelayUs = polyDelayUs;
            // Pass counts below 1 clamp to 1, so 0 or -3 become a single pass. The other numeric
            // parameters are stored unchecked.
            Passes = passes < 1 ? 1 : passes;
            Color = NormalizeColor(color);
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public double SpeedMmPerSec { get; private set; }
        public double PowerPercent { get; private set; }
        public double FrequencyHz { get; private set; }
        public double JumpDelayUs { get; private set; }
        public double MarkDelayUs { get; private set; }
        public double PolyDelayUs { get; private set; }
        public int Passes { get; private set; }
        public string Color { get; private set; }

        /// <summary>
        /// Normalizes a color to upper-case "#RRGGBB". An 8-digit form "#xxRRGGBB"
        /// drops its first two digits. Null, empty, whitespace and anything that isn't
        /// a #-prefixed hex string fall back to black rather than throwing.
        /// </summary>
        public static string NormalizeColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color))
            {
                return DefaultColor;
            }
            string cleaned = color.Trim();
            // A 9-character "#" string keeps only its last six digits. For example, "#80ff0000"
            // becomes "#ff0000" and then "#FF0000"; the two dropped digits are not validated.
            if (cleaned.Length == 9 && cleaned[0] == '#')
            {
                cleaned = "#" + cleaned.Substring(3);
            }
            // Short forms such as "#fff", and strings without a leading '#', fall back to
            // DefaultColor.
            if (cleaned.Length != 7 || cleaned[0] != '#')
            {
                return DefaultColor;
            }
            for (int i = 1; i < 7; i++)
            {
                // ASCII hex digits only.
                if (!Uri.IsHexDigit(cleaned[i]))
                {
                    return DefaultColor;
                }
            }
            // Upper-casing lets "#ff00aa" and "#FF00AA" compare equal as plain strings.
            return cleaned.ToUpperInvariant();
        }

        /// <summary>Pen 0: 100 mm/s, zero power, 20 kHz, black.</summary>
        public static JobPen CreateDefault()
        {
            // Arguments follow the constructor's order, so the delays are jump 200, mark 200 and
            // poly 100 microseconds, with one pass.
            return new JobPen(DefaultId, DefaultName, 100.0, 0.0, 20000.0,
                              200.0, 200.0, 100.0, 1, DefaultColor);
        }

        /// <summary>Canonical pen name for an id.</summary>
        public static string NameFor(int id)
        {
            // NameFor(0) yields "Pen0", which matches DefaultName.
            return "Pen" + id.ToString();
        }

        public override string ToString()
        {
            // Produces, for example, "3 Pen3".
            return Id + " " + Name;
        }
    }

    /// <summary>
    /// Base of the three shape kinds. ChordFlattener in this document joins consecutive shapes
    /// through Start and End, and chooses how to flatten each one by its concrete type.
    /// </summary>
    public abstract class JobShape
    {
        public abstract JobShapeKind Kind { get; }
        public abstract JobPoint Start { get; }
        public abstract JobPoint End { get; }
        /// <summary>
        /// Exact bounds where the geometry is analytic (a line is its two endpoints,
        /// an arc adds only the cardinal angles it spans).
        /// </summary>
        public abstract JobBounds Bounds { get; }
    }

    public sealed class JobLine : JobShape
    {
        public JobLine(JobPoint start, JobPoint end)
        {
            Start = start;
            End = end;
        }

        public override JobPoint Start { get; }
        public override JobPoint End { get; }
        public override JobShapeKind Kind { get { return JobShapeKind.Line; } }
        /// <summary>
        /// Recomputed on each access rather than cached; a degenerate line gives a zero-size box.
        /// </summary>
        public override JobBounds Bounds { get { return JobBounds.FromPoint(Start).Union(End); } }
    }

    public sealed class JobArc : JobShape
    {
        public JobArc(JobPoint center, double radius, double startAngleDeg, double endAngleDeg,
            bool isCounterClockwise)
        {
            Center = center;
            // A negative radius is stored as its magnitude, so -5 becomes 5. The sweep direction
            // comes only from IsCounterClockwise.
            Radius = Math.Abs(radius);
            StartAngleDeg = startAngleDeg;
            EndAngleDeg = endAngleDeg;
            IsCounterClockwise = isCounterClockwise;
        }

        public JobPoint Center { get; }
        public double Radius { get; }
        /// <summary>Degrees, measured from +x.</summary>
        public double StartAngleDeg { get; }
        public double EndAngleDeg { get; }
        /// <summary>
        /// Which way the arc sweeps from <see cref="StartAngleDeg"/> to
        /// <see cref="EndAngleDeg"/>. Flipping it alone with the same two angles
        /// describes the complementary arc, not the same arc.
        /// </summary>
        public bool IsCounterClockwise { get; }
        public override JobShapeKind Kind { get { return JobShapeKind.Arc; } }
        /// <summary>
        /// Start and End are derived from the angles, so they carry trigonometric rounding. A unit
        /// arc centered on the origin has PointAt(90).X near 6e-17, not exactly 0.
        /// </summary>
        public override JobPoint Start { get { return PointAt(StartAngleDeg); } }
        public override JobPoint End { get { return PointAt(EndAngleDeg); } }

        /// <summary>
        /// Signed span from Start to End along this arc's own rotation sense:
        /// always positive for a counter-clockwise arc, always negative for a
        /// clockwise one.
        /// </summary>
        public double SweepDeg
        {
            get
            {
                double sweep = EndAngleDeg - StartAngleDeg;
                if (IsCounterClockwise)
                {
                    // Normalizes into (0, 360]. From 350 to 10, -340 becomes 20. Equal start and
                    // end angles give 360, a full circle, so a zero-span arc cannot occur.
                    while (sweep <= 0.0) { sweep += 360.0; }
                    while (sweep > 360.0) { sweep -= 360.0; }
                    return sweep;
                }
                else
                {
                    // Normalizes into [-360, 0). The same angles, 350 to 10, stay -340 clockwise,
                    // the long way round, and equal angles give -360.
                    while (sweep >= 0.0) { sweep -= 360.0; }
                    while (sweep < -360.0) { sweep += 360.0; }
                    return sweep;
                }
            }
        }

        public JobPoint PointAt(double angleDeg)
        {
            // Angle 0 lies on +x and 90 on +y, so a counter-clockwise sweep turns from +x toward
            // +y.
            double radians = angleDeg * Math.PI / 180.0;
            return new JobPoint(
                Center.X + Radius * Math.Cos(radians),
                Center.Y + Radius * Math.Sin(radians));
        }

        /// <summary>
        /// True if walking from <see cref="StartAngleDeg"/> toward
        /// <see cref="EndAngleDeg"/> in this arc's own rotation sense passes through
        /// <paramref name="angleDeg"/>. Used to find which cardinal angles the arc
        /// crosses, for <see cref="Bounds"/>.
        /// </summary>
        public bool ContainsAngle(double angleDeg)
        {
            double sweep = SweepDeg;
            // Distance walked from StartAngleDeg in this arc's own rotation sense.
            double walked = IsCounterClockwise
                ? angleDeg - StartAngleDeg
                : StartAngleDeg - angleDeg;
            // Folds the walked distance into [0, 360) before comparing it with the sweep's size.
            // For example, a counter-clockwise arc from 350 to 10 and angle 0: -350 becomes 10,
            // and 10 ≤ 20 gives true. The ≤ counts both endpoints as contained.
            while (walked < 0.0) { walked += 360.0; }
            while (walked >= 360.0) { walked -= 360.0; }
            return walked <= Math.Abs(sweep);
        }

        public override JobBounds Bounds
        {
            get
            {
                // A circle's extreme x and y occur only at 0, 90, 180 and 270 degrees, so the
                // endpoints plus each crossed cardinal point give the exact box. A unit
                // counter-clockwise arc from 45 to 135 crosses 90, which raises the top from about
                // 0.707 to 1.
                JobBounds bounds = JobBounds.FromPoint(Start).Union(End);
                for (int quadrant = 0; quadrant < 4; quadrant++)
                {
                    double angle = quadrant * 90.0;
                    if (ContainsAngle(angle))
                    {
                        bounds = bounds.Union(PointAt(angle));
                    }
                }
                return bounds;
            }
        }
    }

    public sealed class JobPoly : JobShape
    {
        public JobPoly(IEnumerable<JobPoint> points)
        {
            // The points are copied into a new list, so the polyline doesn't follow later changes
            // to the caller's sequence; null becomes no points.
            List<JobPoint> buffer = new List<JobPoint>();
            if (points != null)
            {
                buffer.AddRange(points);
            }
            Points = new ReadOnlyCollection<JobPoint>(buffer);
        }

        public ReadOnlyCollection<JobPoint> Points { get; }
        public override JobShapeKind Kind { get { return JobShapeKind.Poly; } }
        /// <summary>
        /// An empty polyline reports the origin as its start and end, but its Bounds stay empty.
        /// </summary>
        public override JobPoint Start { get { return Points.Count > 0 ? Points[0] : JobPoint.Origin; } }
        public override JobPoint End { get { return Points.Count > 0 ? Points[Points.Count - 1] : JobPoint.Origin; } }
        public override JobBounds Bounds
        {
            get
            {
                // No points leave the box empty, so the polyline adds nothing to its path's
                // bounds; one point gives a zero-size box.
                JobBounds bounds = JobBounds.Empty;
                for (int i = 0; i < Points.Count; i++)
                {
                    bounds = bounds.Union(Points[i]);
                }
                return bounds;
            }
        }
    }

    /// <summary>
    /// One open or closed path of shapes, drawn with one pen on one layer, in the
    /// document's own coordinates.
    /// </summary>
    public sealed class JobPath
    {
        public JobPath(int penId, string layer, bool isClosed, IEnumerable<JobShape> shapes)
        {
            PenId = penId;
            Layer = layer ?? string.Empty;
            IsClosed = isClosed;
            List<JobShape> buffer = new List<JobShape>();
            if (shapes != null)
            {
                buffer.AddRange(shapes);
            }
            Shapes = new ReadOnlyCollection<JobShape>(buffer);
            // Computed once here from the copied shapes. A null element in shapes throws at its
            // Bounds access.
            JobBounds bounds = JobBounds.Empty;
            for (int i = 0; i < buffer.Count; i++)
            {
                bounds = bounds.Union(buffer[i].Bounds);
            }
            Bounds = bounds;
        }

        public int PenId { get; }
        public string Layer { get; }
        public bool IsClosed { get; }
        public ReadOnlyCollection<JobShape> Shapes { get; }
        public JobBounds Bounds { get; }
        /// <summary>
        /// Counts shapes, not points, so a path holding one empty polyline is not empty here.
        /// </summary>
        public bool IsEmpty { get { return Shapes.Count == 0; } }
    }

    public sealed class JobDocument
    {
        public JobDocument(IEnumerable<JobPen> pens, IEnumerable<JobPath> paths,
                           JobPoint origin, string createdBy, DateTime createdUtc,
                           string sourceDrawing, double estimatedSeconds,
                           JobTransform transform = null)
        {
            // Pens are copied as given; duplicate ids are kept, and FindPen returns the first
            // match.
            List<JobPen> penBuffer = new List<JobPen>();
            if (pens != null)
            {
                penBuffer.AddRange(pens);
            }
            List<JobPath> pathBuffer = new List<JobPath>();
            if (paths != null)
            {
                pathBuffer.AddRange(paths);
            }
            Pens = new ReadOnlyCollection<JobPen>(penBuffer);
            Paths = new ReadOnlyCollection<JobPath>(pathBuffer);
            Origin = origin;
            CreatedBy = createdBy ?? string.Empty;
            CreatedUtc = createdUtc;
            SourceDrawing = sourceDrawing ?? string.Empty;
            EstimatedSeconds = estimatedSeconds;
            // Normalize the default (no-drift) transform to null: "no transform stored".
            Transform = (transform != null && transform.IsIdentity) ? null : transform;
            // The document's box is fixed at construction as the union of path boxes. Empty paths
            // contribute nothing, and all-empty input yields JobBounds.Empty.
            JobBounds bounds = JobBounds.Empty;
            for (int i = 0; i < pathBuffer.Count; i++)
            {
                bounds = bounds.Union(pathBuffer[i].Bounds);
            }
            Bounds = bounds;
        }

        public ReadOnlyCollection<JobPen> Pens { get; }
        public ReadOnlyCollection<JobPath> Paths { get; }
        public JobPoint Origin { get; }
        public string CreatedBy { get; }
        public DateTime CreatedUtc { get; }
        public string SourceDrawing { get; }
        public double EstimatedSeconds { get; }
        public JobBounds Bounds { get; }
        /// <summary>The placement (rotate/scale/mirror), or null for the no-drift
        /// default.</summary>
        public JobTransform Transform { get; }
        /// <summary>
        /// Counts paths only, so a document whose paths all lack shapes still reports non-empty.
        /// </summary>
        public bool IsEmpty { get { return Paths.Count == 0; } }

        public JobPen FindPen(int penId)
        {
            // A linear scan where the first matching id wins. It returns null when none matches,
            // and JobSequence.Build then substitutes JobPen.CreateDefault.
            for (int i = 0; i < Pens.Count; i++)
            {
                if (Pens[i].Id == penId)
                {
                    return Pens[i];
                }
            }
            return null;
        }
    }
}
