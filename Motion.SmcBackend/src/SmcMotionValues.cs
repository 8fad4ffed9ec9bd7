/*
 * Mutable settings bag for mark and jump speeds, path tolerances, blend and order choices, and
 * per-axis acceleration and jerk for mark and jump moves; any number left unset reads as zero.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcMotionValues
    {
        public double MarkSpeed { get; set; }
        public double JumpSpeed { get; set; }
        public double MinMarkSpeed { get; set; }
        public double CornerTolerance { get; set; }
        public double LineTolerance { get; set; }
        /// <summary>
        /// Blend and Order hold their enum's zero value until assigned.
        /// </summary>
        public SmcBlend Blend { get; set; }
        public SmcOrder Order { get; set; }
        public double MarkAccX { get; set; }
        public double MarkJerkX { get; set; }
        public double MarkAccY { get; set; }
        public double MarkJerkY { get; set; }
        public double JumpAccX { get; set; }
        public double JumpJerkX { get; set; }
        public double JumpAccY { get; set; }
        public double JumpJerkY { get; set; }
    }
}
