/// <summary>
/// Reaction to a dynamics violation: warning only (0), abort immediately (1), or stop and report
/// (2).
/// </summary>
public enum slsc_DynamicViolationReaction {
  slsc_DynamicViolationReaction_WarningOnly,
  slsc_DynamicViolationReaction_AbortImmediately,
  slsc_DynamicViolationReaction_StopAndReport
}
