/*
 * Holds what one simulation run returned: an optional fault, a cancel flag, the device's names,
 * the job id and the collected characteristics, events and errors.
 */
namespace Motion.SmcBackend
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What a simulation produced, including the events it raised along the way.
    /// </summary>
    public sealed class SmcSimulationOutcome
    {
        /// <summary>
        /// Stays null when no fault is set; the lists start empty rather than null, so callers can
        /// enumerate them without checks.
        /// </summary>
        public SmcSimulationFault Fault { get; internal set; }

        public bool Cancelled { get; internal set; }

        public string Kinematic { get; internal set; } = string.Empty;

        public string SimulationName { get; internal set; } = string.Empty;

        public uint JobId { get; internal set; }

        public IReadOnlyList<SmcCharacteristic> Characteristics { get; internal set; } = Array.Empty<SmcCharacteristic>();

        public IReadOnlyList<SmcEvent> Events { get; internal set; } = Array.Empty<SmcEvent>();

        public IReadOnlyList<SmcEvent> Errors { get; internal set; } = Array.Empty<SmcEvent>();
    }
}
