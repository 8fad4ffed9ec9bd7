/*
 * Holders for controller reads: a timestamped state with signal, execution, planner and loader
 * status and workspace positions; the device's identity strings; and per-step set and actual
 * values. State and identity have internal setters, every string, array and list starts empty, and
 * each status starts at Unknown, so an unfilled read has no null members.
 */
namespace Motion.SmcBackend
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A read of the controller: what it's doing now, and where its axes stand.
    /// </summary>
    public sealed class SmcState
    {
        /// <summary>
        /// Stays at DateTime.MinValue until a read sets it.
        /// </summary>
        public DateTime ReadAtUtc { get; internal set; }

        public SmcSignal Signal { get; internal set; } = SmcSignal.Unknown;

        public SmcExec Exec { get; internal set; } = SmcExec.Unknown;

        public SmcProc Planner { get; internal set; } = SmcProc.Unknown;

        public SmcProc Loader { get; internal set; } = SmcProc.Unknown;

        public double[] WorkspaceSet { get; internal set; } = Array.Empty<double>();

        public double[] WorkspaceActual { get; internal set; } = Array.Empty<double>();

        public IReadOnlyList<SmcStepValues> Steps { get; internal set; } = Array.Empty<SmcStepValues>();
    }

    public sealed class SmcIdentity
    {
        public string Version { get; internal set; } = string.Empty;

        public string Simulation { get; internal set; } = string.Empty;

        public string Kinematic { get; internal set; } = string.Empty;

        public IReadOnlyList<string> Axes { get; internal set; } = Array.Empty<string>();

        public string AxisTypes { get; internal set; } = string.Empty;

        public IReadOnlyList<string> Kinematics { get; internal set; } = Array.Empty<string>();
    }

    public sealed class SmcStepValues
    {
        public SmcStepValues(SmcStep step, double[] set, double[] actual)
        {
            // Null arrays become empty, so Length can be read without a null check. The given
            // arrays are stored by reference, not copied, so later changes by the caller show
            // through.
            this.Step = step;
            this.Set = set ?? Array.Empty<double>();
            this.Actual = actual ?? Array.Empty<double>();
        }

        public SmcStep Step { get; }

        public double[] Set { get; }

        public double[] Actual { get; }
    }
}
