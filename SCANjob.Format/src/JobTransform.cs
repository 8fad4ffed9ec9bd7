using System;
using System.Globalization;

namespace SCANjob.Format
{
    /// <summary>
    /// The placement of a job's drawing: scale, rotation and mirror flags.
    ///   ScaleX/ScaleY  — scale factors, 1 meaning unscaled
    ///   RotationDeg    — degrees
    ///   MirrorX/MirrorY — horizontal/vertical mirror flags
    /// An identity transform means "no drift".
    /// </summary>
    public sealed class JobTransform
    {
        public JobTransform(double scaleX, double scaleY, double rotationDeg,
                            bool mirrorX, bool mirrorY)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
            RotationDeg = rotationDeg;
            MirrorX = mirrorX;
            MirrorY = mirrorY;
        }

        public double ScaleX { get; }
        public double ScaleY { get; }
        public double RotationDeg { get; }
        public bool MirrorX { get; }
        public bool MirrorY { get; }

        /// <summary>True when this is the "no drift" default.</summary>
        public bool IsIdentity
        {
            get
            {
                // A 1e-12 tolerance so a scale of 1 or a rotation of 0 that suffered float noise
                // still counts as identity.
                return Math.Abs(ScaleX - 1.0) < 1e-12 && Math.Abs(ScaleY - 1.0) < 1e-12
                    && Math.Abs(RotationDeg) < 1e-12
                    && !MirrorX && !MirrorY;
            }
        }

        public override string ToString()
        {
            // Scale prints as percent, e.g. 1.25 shows as "125%".
            return string.Format(CultureInfo.InvariantCulture,
                "{0:0.###}% x {1:0.###}% · {2:0.###}deg{3}{4}",
                ScaleX * 100.0, ScaleY * 100.0, RotationDeg,
                MirrorX ? " · mirror X" : string.Empty, MirrorY ? " · mirror Y" : string.Empty);
        }
    }
}
