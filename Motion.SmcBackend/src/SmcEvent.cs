namespace Motion.SmcBackend
{
    /// <summary>
    /// An event the controller reported: its level, code and message.
    /// </summary>
    public sealed class SmcEvent
    {
        public SmcEvent(string level, ulong code, string message)
        {
            // Null level and message become empty strings, so readers never need a null check.
            this.Level = level ?? string.Empty;
            this.Code = code;
            this.Message = message ?? string.Empty;
        }

        public string Level { get; }

        public ulong Code { get; }

        public string Message { get; }
    }
}
