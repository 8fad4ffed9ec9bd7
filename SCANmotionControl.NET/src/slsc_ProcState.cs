/// <summary>
/// Processing states valued 0 to 4 (Idle, Active, BufferFull, NotInitOrError, Stopped), used by
/// slsc_SystemState for its planner and loader fields.
/// </summary>
public enum slsc_ProcState {
  slsc_ProcState_Idle,
  slsc_ProcState_Active,
  slsc_ProcState_BufferFull,
  slsc_ProcState_NotInitOrError,
  slsc_ProcState_Stopped
}
