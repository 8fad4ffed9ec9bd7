namespace Motion.SmcBackend
{
    using System;
    using System.Collections.Generic;
    using SCANjob.Format;

    /// <summary>
    /// Why a job could not be planned.
    /// </summary>
    public enum SmcPlanFailure
    {
        None,
        NoDocument,
        Empty,
        NoSpeed,
    }

    /// <summary>
    /// The result of planning a job: the sequence it was built from, the command
    /// stream, the pen powers, and the estimated marking time, or why it failed.
    /// </summary>
    public sealed class SmcJobPlanOutcome
    {
        internal SmcJobPlanOutcome(
            SCANjob.Format.JobSequence sequence,
            IReadOnlyList<SmcJobCommand> commands,
            IReadOnlyList<double> penPowers,
            double estimatedSeconds,
            SmcPlanFailure failure,
            string failureArgument)
        {
            this.Sequence = sequence;
            this.Commands = commands ?? Array.Empty<SmcJobCommand>();
            this.PenPowerPercents = penPowers ?? Array.Empty<double>();
            this.EstimatedSeconds = estimatedSeconds;
            this.Failure = failure;
            this.FailureArgument = failureArgument ?? string.Empty;
        }

        /// <summary>True when a plan was produced.</summary>
        public bool Success => this.Failure == SmcPlanFailure.None;

        /// <summary>Why planning failed, when it did.</summary>
        public SmcPlanFailure Failure { get; }

        /// <summary>What the failure was about: the pen's name for <see cref="SmcPlanFailure.NoSpeed"/>.</summary>
        public string FailureArgument { get; }

        /// <summary>The flat pass sequence the plan was built from.</summary>
        public SCANjob.Format.JobSequence Sequence { get; }

        /// <summary>The device-neutral event stream, in firing order, before jump separation.</summary>
        public IReadOnlyList<SmcJobCommand> Commands { get; }

        /// <summary>
        /// The power of every pen the planner met, in order of first appearance.
        /// </summary>
        public IReadOnlyList<double> PenPowerPercents { get; }

        /// <summary>Mark length over pen speed, summed over every path and pass.</summary>
        public double EstimatedSeconds { get; }
    }

    /// <summary>
    /// Plans a SCANjob run into device-neutral events.
    /// </summary>
    public static class SmcJobPlanner
    {
        /// <summary>
        /// The largest sweep a single arc command covers; longer arcs are split into
        /// equal pieces.
        /// </summary>
        private const double MaxArcPieceDeg = 90d;

        /// <summary>
        /// Builds the device-neutral command stream without returning to origin.
        /// </summary>
        public static SmcJobPlanOutcome Build(
            SCANjob.Format.JobDocument job,
            double toleranceMm)
        {
            return Build(job, toleranceMm, false, 0d, 0d);
        }

        /// <summary>
        /// Builds the command stream, optionally returning to origin afterwards.
        /// </summary>
        public static SmcJobPlanOutcome Build(
            SCANjob.Format.JobDocument job,
            double toleranceMm,
            bool returnToOrigin,
            double returnXMm,
            double returnYMm)
        {
            return Build(job, toleranceMm, returnToOrigin, returnXMm, returnYMm, null);
        }

        /// <summary>
        /// Builds the command stream, optionally returning to origin afterwards,
        /// with laser pulse and power commands whenever the pen changes.
        ///
        /// <para>Without a laser output no pulse or power commands are planned.</para>
        /// </summary>
        public static SmcJobPlanOutcome Build(
            SCANjob.Format.JobDocument job,
            double toleranceMm,
            bool returnToOrigin,
            double returnXMm,
            double returnYMm,
            SmcLaserOutput laser)
        {
            if (job is null)
            {
                return Fail(null, SmcPlanFailure.NoDocument, null);
            }

            // Pen and tolerance handling belong to JobSequence; an empty result is reported as
            // Empty rather than yielding an empty command stream.
            var sequence = JobSequence.Build(job, toleranceMm);
            if (sequence.IsEmpty)
            {
                return Fail(sequence, SmcPlanFailure.Empty, null);
            }

            var commands = new List<SmcJobCommand>();
            var penPowers = new List<double>();
            var seenPens = new HashSet<int>();
            // NaN compares unequal to every speed, so the first path always emits a SetMarkSpeed.
            var previousSpeed = double.NaN;
            // int.MinValue stands for "no pen yet", so the first path always gets its laser
            // commands when a laser is given.
            var previousPen = int.MinValue;
            var estimatedSeconds = 0d;
            foreach (var source in sequence.Paths)
            {
                var pen = source.Pen;
                // Powers are recorded once per pen id, in order of first appearance, even for pens
                // met again later.
                if (seenPens.Add(pen.Id))
                {
                    penPowers.Add(pen.PowerPercent);
                }

                // The negated comparison also rejects NaN, which would otherwise break the time
                // estimate through the division below.
                if (!(pen.SpeedMmPerSec > 0d))
                {
                    return Fail(sequence, SmcPlanFailure.NoSpeed, pen.Name);
                }

                // Speed is only sent when it changes, so two pens sharing a speed produce one
                // SetMarkSpeed.
                if (pen.SpeedMmPerSec != previousSpeed)
                {
                    commands.Add(new SmcJobCommand
                    {
                        Kind = SmcJobCommandKind.SetMarkSpeed,
                        Speed = pen.SpeedMmPerSec,
                        PathOrder = source.Order,
                    });
                    previousSpeed = pen.SpeedMmPerSec;
                }

                // Laser settings follow the pen id, not the speed, so pens with equal speeds but
                // different power still reissue them.
                if (laser is not null && pen.Id != previousPen)
                {
                    var half = SmcLaserOutput.HalfPeriod(pen.FrequencyHz);
                    // A pen with no positive frequency gets no pulse command but still gets its
                    // power write.
                    if (half > 0d)
                    {
                        commands.Add(new SmcJobCommand
                        {
                            Kind = SmcJobCommandKind.SetLaserPulses,
                            HalfPeriod = half,
                            PulseLength = laser.PulseLength(pen.FrequencyHz),
                            PathOrder = source.Order,
                        });
                    }

                    commands.Add(new SmcJobCommand
                    {
                        Kind = SmcJobCommandKind.WriteAnalog,
                        Channel = laser.PowerPort,
                        Value = laser.Fraction(pen.PowerPercent),
                        PathOrder = source.Order,
                    });
                }

                previousPen = pen.Id;

                // Zero or negative passes still mark once, and the time estimate uses that same
                // count.
                var passes = Math.Max(1, pen.Passes);
                for (var pass = 1; pass <= passes; pass++)
                {
                    AddPath(commands, source, pass);
                }

                // For example 50 mm at 2 passes and 100 mm/s adds 1 s.
                estimatedSeconds += source.MarkLengthMm * passes / pen.SpeedMmPerSec;
            }

            if (returnToOrigin)
            {
                // The return jump carries the last path's order rather than NoPath.
                var lastOrder = sequence.Paths[sequence.Paths.Count - 1].Order;
                commands.Add(new SmcJobCommand
                {
                    Kind = SmcJobCommandKind.Jump,
                    X = returnXMm,
                    Y = returnYMm,
                    PathOrder = lastOrder,
                });
            }

            return new SmcJobPlanOutcome(sequence, commands, penPowers, estimatedSeconds, SmcPlanFailure.None, null);
        }

        private static SmcJobPlanOutcome Fail(
            SCANjob.Format.JobSequence sequence,
            SmcPlanFailure failure,
            string argument)
        {
            return new SmcJobPlanOutcome(sequence, null, null, 0d, failure, argument);
        }

        private static void AddPath(
            List<SmcJobCommand> commands,
            SCANjob.Format.JobSequencePath path,
            int pass)
        {
            var source = path.Source;
            var order = path.Order;
            // Assumes the path has at least one shape; its start is where every pass jumps to.
            var start = source.Shapes[0].Start;
            commands.Add(new SmcJobCommand
            {
                Kind = SmcJobCommandKind.Jump,
                X = start.X,
                Y = start.Y,
                PathOrder = order,
                Pass = pass,
            });

            for (var index = 0; index < source.Shapes.Count; index++)
            {
                switch (source.Shapes[index])
                {
                    case SCANjob.Format.JobLine line:
                        commands.Add(Line(line.End, order, pass));
                        break;

                    case SCANjob.Format.JobArc arc:
                        AddArc(commands, arc, order, pass);
                        break;

                    case SCANjob.Format.JobPoly poly:
                        // Point 0 is taken as the current position, so lines go only to points 1
                        // onward.
                        for (var point = 1; point < poly.Points.Count; point++)
                        {
                            commands.Add(Line(poly.Points[point], order, pass));
                        }

                        break;
                }
            }

            if (ChordFlattener.NeedsClosingEdge(source))
            {
                commands.Add(Line(start, order, pass));
            }
        }

        private static void AddArc(
            List<SmcJobCommand> commands,
            SCANjob.Format.JobArc arc,
            int order,
            int pass)
        {
            var sweep = arc.SweepDeg;
            // The 1e-9 keeps an exact multiple from gaining a piece through rounding:
            // 180.0000000001° gives 2 pieces, not 3. Max keeps a zero sweep at one piece.
            var pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / MaxArcPieceDeg - 1e-9));
            for (var piece = 0; piece < pieces; piece++)
            {
                // Angles are interpolated from the start for each piece instead of being summed,
                // so rounding does not build up along the arc.
                var from = arc.StartAngleDeg + sweep * piece / pieces;
                var to = arc.StartAngleDeg + sweep * (piece + 1) / pieces;
                // Each arc is given by its mid and end points; the mid angle fixes which way round
                // the arc turns.
                var mid = arc.PointAt((from + to) / 2d);
                var end = arc.PointAt(to);
                commands.Add(new SmcJobCommand
                {
                    Kind = SmcJobCommandKind.Arc,
                    MidX = mid.X,
                    MidY = mid.Y,
                    X = end.X,
                    Y = end.Y,
                    PathOrder = order,
                    Pass = pass,
                });
            }
        }

        private static SmcJobCommand Line(SCANjob.Format.JobPoint target, int order, int pass)
        {
            return new SmcJobCommand
            {
                Kind = SmcJobCommandKind.Line,
                X = target.X,
                Y = target.Y,
                PathOrder = order,
                Pass = pass,
            };
        }
    }
}
