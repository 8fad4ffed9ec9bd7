/*
 * Records the first thing that went wrong in a simulation run as one kind of fault. Each factory
 * fills only the fields its kind uses, and the rest stay at zero, Unknown or default.
 */
namespace Motion.SmcBackend
{
    using System;

    /// <summary>
    /// Why a simulation could not be believed: the first thing that went
    /// wrong while asking the device to run it.
    /// </summary>
    public sealed class SmcSimulationFault
    {
        /// <summary>
        /// The constructor is private, so a fault can only be made through the factories below,
        /// which keeps Kind and its filled fields consistent.
        /// </summary>
        private SmcSimulationFault(SmcSimulationFaultKind kind, SmcResult call, int number, SmcExec exec, string detail)
        {
            this.Kind = kind;
            this.Call = call;
            this.Number = number;
            this.Exec = exec;
            this.Detail = detail ?? string.Empty;
        }

        public SmcSimulationFaultKind Kind { get; }

        public SmcResult Call { get; }

        public int Number { get; }

        public SmcExec Exec { get; }

        public string Detail { get; }

        internal static SmcSimulationFault Of(SmcResult call)
        {
            return new SmcSimulationFault(SmcSimulationFaultKind.Call, call, 0, SmcExec.Unknown, null);
        }

        /// <summary>
        /// For kinds other than Call, Call is a default SmcResult: its code is zero and its fault
        /// null, so its Success reads true. Check Kind before reading Call.
        /// </summary>
        internal static SmcSimulationFault Of(SmcSimulationFaultKind kind, int number = 0)
        {
            return new SmcSimulationFault(kind, default, number, SmcExec.Unknown, null);
        }

        internal static SmcSimulationFault EndedIn(SmcExec exec)
        {
            return new SmcSimulationFault(SmcSimulationFaultKind.EndedIn, default, 0, exec, null);
        }

        internal static SmcSimulationFault Thrown(Exception ex)
        {
            // Detail is the exception's type name, a colon and its message.
            return new SmcSimulationFault(SmcSimulationFaultKind.Exception, default, 0, SmcExec.Unknown, ex.GetType().Name + ": " + ex.Message);
        }
    }
}
