/*
 * Value sets shared by the simulation backend: execution states polled while a simulated job runs,
 * fault kinds that classify a failed simulation, and the sets for blending, order, output port,
 * processing state, signal and step.
 */
namespace Motion.SmcBackend
{
    public enum SmcBlend
    {
        Deactivated,
        SwiftBlending,
        MaxAccuracy,
    }

    public enum SmcExec
    {
        Idle,
        ReadyForExecution,
        Executing,
        NotInitOrError,
        Stopped,
        /// <summary>
        /// Unknown sits apart at 99, so it cannot collide with the sequential states 0 to 4.
        /// </summary>
        Unknown = 99,
    }

    public enum SmcOrder
    {
        Order2,
        Order3,
    }

    public enum SmcOutputPort
    {
        Ext1,
        Ext2,
        LaserPin,
    }

    public enum SmcProc
    {
        Idle,
        Active,
        BufferFull,
        NotInitOrError,
        Stopped,
        Unknown = 99,
    }

    public enum SmcSignal
    {
        Green,
        Yellow,
        Red,
        Unknown = 99,
    }

    public enum SmcSimulationFaultKind
    {
        Call,
        WorkspaceDof,
        ErrorState,
        Timeout,
        EndedIn,
        Exception,
    }

    public enum SmcStep
    {
        Workspace,
        Aligned,
        Corrected,
        Rtc,
    }
}
