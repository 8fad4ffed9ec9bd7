/*
 * Holds two ushort inputs and two analog readings plus an error text, all set once in the
 * constructor.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcInputValues
    {
        public SmcInputValues(ushort? ext1, ushort? laser, double? analog0, double? analog1, string error)
        {
            Ext1 = ext1;
            Laser = laser;
            Analog0 = analog0;
            Analog1 = analog1;
            // Each of the four readings may stay null; only Error is turned from null into an
            // empty string.
            Error = error ?? string.Empty;
        }

        public ushort? Ext1 { get; }
        public ushort? Laser { get; }
        public double? Analog0 { get; }
        public double? Analog1 { get; }
        public string Error { get; }
    }
}
