/// <summary>
/// Wobble figures; Ellipse is the only member, with value 0, and is therefore the default.
/// </summary>
public enum slsc_WobbelFigure {
  slsc_WobbelFigure_Ellipse
}
