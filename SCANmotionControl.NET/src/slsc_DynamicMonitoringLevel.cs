/// <summary>
/// Monitoring levels from deactivated (0) through position, velocity and acceleration to jerk (4).
/// </summary>
public enum slsc_DynamicMonitoringLevel {
  slsc_DynamicMonitoringLevel_Deactivated,
  slsc_DynamicMonitoringLevel_Position,
  slsc_DynamicMonitoringLevel_Velocity,
  slsc_DynamicMonitoringLevel_Acceleration,
  slsc_DynamicMonitoringLevel_Jerk
}
