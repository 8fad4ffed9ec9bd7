namespace Motion.SmcBackend
{
    /// <summary>
    /// The outcome of one call into the motion service: a status the service returned,
    /// or a fault we raised while making the call.
    ///
    /// <para>A fault is a distinct state, not a status code.</para>
    /// </summary>
    public readonly struct SmcResult
    {
        private SmcResult(string api, uint code, string fault)
        {
            this.Api = api;
            this.Code = code;
            this.Fault = fault;
        }

        public string Api { get; }

        public uint Code { get; }

        public string Fault { get; }

        /// <summary>
        /// A fault keeps Code at 0, so success needs both a zero code and no fault.
        /// </summary>
        public bool Success => this.Code == 0u && this.Fault is null;

        /// <summary>
        /// A fault shows its own text instead of "OK", which a zero code alone would give.
        /// </summary>
        public string CodeName => this.Fault ?? SmcCodes.Describe(this.Code);

        public static SmcResult Of(string api, uint code = 0u) => new SmcResult(api, code, null);

        /// <summary>
        /// An empty or null fault becomes "Fault", so Fault is never null here and Success stays
        /// false.
        /// </summary>
        public static SmcResult Faulted(string api, string fault) => new SmcResult(api, 0u, string.IsNullOrEmpty(fault) ? "Fault" : fault);

        public override string ToString()
        {
            if (this.Fault is not null)
            {
                return this.Api + " ! " + this.Fault;
            }

            return this.Success ? this.Api + " = OK" : this.Api + " = 0x" + this.Code.ToString("X8") + " (" + this.CodeName + ")";
        }
    }
}
