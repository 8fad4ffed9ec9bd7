/// <summary>
/// Distinguishes set positions (0) from actual positions (1).
/// </summary>
public enum slsc_PositionType {
  slsc_PositionType_Set,
  slsc_PositionType_Actual
}
