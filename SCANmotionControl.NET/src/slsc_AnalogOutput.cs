/// <summary>
/// Names the two analog output channels, valued 0 and 1 in declaration order.
/// </summary>
public enum slsc_AnalogOutput {
  slsc_AnalogOutput_1,
  slsc_AnalogOutput_2
}
