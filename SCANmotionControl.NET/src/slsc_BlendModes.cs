/// <summary>
/// Blending choices: deactivated (0), swift blending (1) or maximum accuracy (2).
/// </summary>
public enum slsc_BlendModes {
  slsc_BlendModes_Deactivated,
  slsc_BlendModes_SwiftBlending,
  slsc_BlendModes_MaxAccuracy
}
