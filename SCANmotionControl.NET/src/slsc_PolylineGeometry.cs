/// <summary>
/// Marks a polyline as open (0) or closed (1).
/// </summary>
public enum slsc_PolylineGeometry {
  slsc_Polyline_Open,
  slsc_Polyline_Closed
}
