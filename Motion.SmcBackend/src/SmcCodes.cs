namespace Motion.SmcBackend
{
    using System.Collections.Generic;

    /// <summary>
    /// Bit assignments of the controller's status word.
    ///
    /// <para>A result can carry several bits at once, so it is described bit by bit
    /// rather than compared to a single expected code.</para>
    /// </summary>
    public static class SmcCodes
    {
        /// <summary>The controller is in its error state.</summary>
        public const uint InErrorState = 1u << 0;

        /// <summary>The call is not allowed in the current mode.</summary>
        public const uint NotAllowedInCurrentMode = 1u << 11;

        /// <summary>The maximum number of instances was reached.</summary>
        public const uint MaxInstancesReached = 1u << 30;

        /// <summary>The dongle is invalid or missing.</summary>
        public const uint InvalidOrMissingDongle = 1u << 31;

        /// <summary>
        /// Names of the known bits; a bit without a name is described by its number.
        /// </summary>
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            [0] = "InErrorState",
            [1] = "ErrorOccurred",
            [2] = "NotAllowedWithoutInitialization",
            [3] = "NotAllowedInExecuting",
            [4] = "BUFFER_FULL",
            [5] = "NotReadyForExecution",
            [6] = "UnplausibleOrUnknownParameter",
            [7] = "JobStructureNotValid",
            [9] = "NotAllowedInCurrentConfiguration",
            [11] = nameof(NotAllowedInCurrentMode),
            [12] = "InvalidPosition",
            [13] = "Timeout",
            [14] = "XmlLoadError",
            [15] = "NotEnoughMemory",
            [18] = "HandshakeFailed",
            [20] = "UnknownException",
            [28] = "UnknownDevice",
            [30] = "MaxInstancesReached",
            [31] = "InvalidOrMissingDongle",
        };

        public static string Describe(uint code)
        {
            // Zero has no bits to list and would otherwise join to an empty string.
            if (code == 0u)
            {
                return "OK";
            }

            var parts = new List<string>();
            // Every set bit is named in ascending order; for example 0x80000801 gives
            // "InErrorState|NotAllowedInCurrentMode|InvalidOrMissingDongle".
            for (var bit = 0; bit < 32; bit++)
            {
                if ((code & (1u << bit)) == 0)
                {
                    continue;
                }

                // Bits missing from the table, such as 8 or 10, come out as "Bit8" or "Bit10"
                // rather than being dropped.
                parts.Add(Names.TryGetValue(bit, out var name) ? name : "Bit" + bit);
            }

            return string.Join("|", parts);
        }
    }
}
