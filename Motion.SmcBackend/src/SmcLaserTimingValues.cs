/*
 * Mutable container for three laser timing numbers, each reading zero until assigned.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcLaserTimingValues
    {
        public double PreTrigger { get; set; }
        public double MinOff { get; set; }
        public double SwitchOffset { get; set; }
    }
}
