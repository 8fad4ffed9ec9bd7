namespace SCANjob.Format
{
    /// <summary>Outcome of reading a job, returned rather than thrown.</summary>
    public enum JobReadStatus
    {
        /// <summary>
        /// Success means no warnings were collected; a read with warnings is SuccessWithWarnings,
        /// and both carry a document.
        /// </summary>
        Success,
        SuccessWithWarnings,
        FileNotFound,
        InvalidFormat,
        UnsupportedVersion,
        InvalidUnits,
        NoPaths
    }

    public enum JobShapeKind { Line, Arc, Poly }
}
