/// <summary>
/// Event severities in rising value: Info 0, Warning 1, Error 2, Fatal 3.
/// </summary>
public enum slsc_EventLevel {
  slsc_EventLevel_Info,
  slsc_EventLevel_Warning,
  slsc_EventLevel_Error,
  slsc_EventLevel_Fatal
}
