namespace Motion.SmcBackend
{
    using System;

    /// <summary>
    /// The laser firing parameters: which analog port carries the power, what full
    /// scale means on it, the pulse duty cycle, and whether the beam stays off.
    /// </summary>
    public sealed class SmcLaserOutput
    {
        /// <summary>
        /// The full-scale value of a 12-bit analog-out word.
        /// </summary>
        public const double DacMax = 4095d;

        /// <summary>Port 2 when asked for, port 1 otherwise; the full scale is clamped to the word's range.</summary>
        public SmcLaserOutput(int powerPort, double fullScale, double dutyPercent, bool dryRun)
        {
            // Any value other than 2, including 0 or negative, selects port 1.
            this.PowerPort = powerPort == 2 ? 2 : 1;
            // For example 5000 is clamped to 4095 and -1 to 0.
            this.FullScale = Math.Max(0d, Math.Min(DacMax, fullScale));
            this.DutyPercent = dutyPercent;
            this.DryRun = dryRun;
        }

        public int PowerPort { get; }

        /// <summary>What 100 percent means on the port, in digits of 4095.</summary>
        public double FullScale { get; }

        public double DutyPercent { get; }

        public bool DryRun { get; }

        /// <summary>The command-value fraction for a pen, with a dry run always 0.</summary>
        public double Fraction(double powerPercent)
        {
            if (this.DryRun || double.IsNaN(powerPercent))
            {
                return 0d;
            }

            // For example 50 percent at full scale 2048 gives 0.5 × 2048 / 4095 ≈ 0.25; the result
            // is clamped to 0..1.
            return Math.Max(0d, Math.Min(1d, powerPercent / 100d * this.FullScale / DacMax));
        }

        /// <summary>The pulse half-period for a pen, in seconds.</summary>
        public static double HalfPeriod(double frequencyHz)
        {
            // For example 20 kHz gives 25 µs; zero, negative or NaN frequencies give 0, which the
            // planner treats as no pulse command.
            return frequencyHz > 0d ? 1d / (2d * frequencyHz) : 0d;
        }

        /// <summary>The laser pulse a pen fires each period, from its duty cycle.</summary>
        public double PulseLength(double frequencyHz)
        {
            // For example duty 50 at 20 kHz gives 25 µs. The duty is not clamped, so a duty above
            // 100 gives a pulse longer than the period.
            return frequencyHz > 0d ? this.DutyPercent / 100d / frequencyHz : 0d;
        }
    }
}
