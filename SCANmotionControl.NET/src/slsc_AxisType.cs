/// <summary>
/// Selects galvo (0), stage (1) or combined galvo-and-stage (2) axes.
/// </summary>
public enum slsc_AxisType {
  slsc_AxisType_Galvo,
  slsc_AxisType_Stage,
  slsc_AxisType_GalvoAndStage
}
