/// <summary>
/// Polyline speed profile: maximized velocity (0) or constant velocity (1).
/// </summary>
public enum slsc_PolylineProfile {
  slsc_Maximize_Velocity,
  slsc_Constant_Velocity
}
