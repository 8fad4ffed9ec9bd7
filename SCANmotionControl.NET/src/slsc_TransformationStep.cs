/// <summary>
/// Transformation steps valued 0 to 3, Workspace first and Rtc last.
/// </summary>
public enum slsc_TransformationStep {
  slsc_TransformationStep_Workspace,
  slsc_TransformationStep_Aligned,
  slsc_TransformationStep_Corrected,
  slsc_TransformationStep_Rtc
}
