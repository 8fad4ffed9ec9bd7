namespace Motion.SmcBackend
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What the device is asked to run in simulation mode.
    /// </summary>
    public sealed class SmcSimulationRequest
    {
        /// <summary>
        /// Nothing is set by default: every property starts null or zero, and the caller fills them
        /// in.
        /// </summary>
        public string SimulationXml { get; set; }

        /// <summary>Events in firing order.</summary>
        public IReadOnlyList<SmcJobCommand> Commands { get; set; }

        public string ModulePath { get; set; }

        /// <summary>
        /// A default TimeSpan is zero.
        /// </summary>
        public TimeSpan Deadline { get; set; }

        public SmcSimulationRequest()
        {
        }
    }
}
