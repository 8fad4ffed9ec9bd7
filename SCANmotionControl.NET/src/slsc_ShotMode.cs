/// <summary>
/// Shot modes DirectJumpSpline (0) and DirectJumpLinear (1), read and written by
/// slsc_ShotOptions.Mode.
/// </summary>
public enum slsc_ShotMode {
  slsc_DirectJumpSpline,
  slsc_DirectJumpLinear
}
