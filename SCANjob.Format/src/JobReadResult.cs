using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SCANjob.Format
{
    /// <summary>
    /// The outcome of reading a job package. Success and failure travel in the
    /// same type so the caller can show why a file could not be read.
    /// </summary>
    public sealed class JobReadResult
    {
        private JobReadResult(JobReadStatus status, JobDocument document,
                              string detail, IEnumerable<string> warnings)
        {
            Status = status;
            Document = document;
            Detail = detail ?? string.Empty;
            List<string> buffer = new List<string>();
            if (warnings != null)
            {
                buffer.AddRange(warnings);
            }
            Warnings = new ReadOnlyCollection<string>(buffer);
        }

        public JobReadStatus Status { get; private set; }
        /// <summary>Non-null only when <see cref="Status"/> is Success or
        /// SuccessWithWarnings.</summary>
        public JobDocument Document { get; private set; }
        public string Detail { get; private set; }
        public ReadOnlyCollection<string> Warnings { get; private set; }
        public bool HasDocument { get { return Document != null; } }

        public static JobReadResult Success(JobDocument document,
                                            IEnumerable<string> warnings = null)
        {
            // Success always carries a document, so HasDocument is true exactly for success
            // results.
            if (document == null) { throw new ArgumentNullException("document"); }
            List<string> buffer = new List<string>();
            if (warnings != null)
            {
                buffer.AddRange(warnings);
            }
            // Status is derived from warnings so a caller cannot report success with warnings but
            // none listed.
            JobReadStatus status = buffer.Count > 0
                ? JobReadStatus.SuccessWithWarnings
                : JobReadStatus.Success;
            return new JobReadResult(status, document, null, buffer);
        }

        public static JobReadResult Failure(JobReadStatus status, string detail)
        {
            // Any status may be passed, including a success value, which would then carry no
            // document.
            return new JobReadResult(status, null, detail, null);
        }
    }
}
