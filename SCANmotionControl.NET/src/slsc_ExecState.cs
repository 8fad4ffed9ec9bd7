/// <summary>
/// Execution states valued 0 to 4, from Idle to Stopped, with NotInitOrError at 3.
/// </summary>
public enum slsc_ExecState {
  slsc_ExecState_Idle,
  slsc_ExecState_ReadyForExecution,
  slsc_ExecState_Executing,
  slsc_ExecState_NotInitOrError,
  slsc_ExecState_Stopped
}
