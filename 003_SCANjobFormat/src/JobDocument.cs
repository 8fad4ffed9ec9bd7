namespace SCANjob.Format
{
    /// <summary>Outcome of reading a job, returned rather than thrown.</summary>
    public enum JobReadStatus
    {
        /// <summary>
        /// Success is returned even when warnings were collected; callers read the warnings list to
        /// tell them apart.
        /// </summary>
        Success,
        PartialSuccess,
        FileNotFound,
        InvalidFormat,
        UnsupportedVersion,
        InvalidUnits,
        NoPaths
    }

    public enum JobShapeKind { Line, Arc, Poly }
}
