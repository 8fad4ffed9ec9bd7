/*
 * Holds one axis's velocity, acceleration and jerk limits with an error text, all fixed at
 * construction.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcAxisLimitValues
    {
        public SmcAxisLimitValues(string axis, double velocity, double acceleration, double jerk, string error)
        {
            // A null axis or error string is stored as empty, so Axis and Error are never null
            // after construction.
            Axis = axis ?? string.Empty;
            Velocity = velocity;
            Acceleration = acceleration;
            Jerk = jerk;
            Error = error ?? string.Empty;
        }

        public string Axis { get; }
        public double Velocity { get; }
        public double Acceleration { get; }
        public double Jerk { get; }
        public string Error { get; }
    }
}
