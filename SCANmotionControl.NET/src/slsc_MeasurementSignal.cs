/// <summary>
/// Signal codes start at 2 and run to 9, so the default value 0 matches no named member.
/// </summary>
public enum slsc_MeasurementSignal {
  slsc_MeasurementSignal_AnalogOutput_1 = 2,
  slsc_MeasurementSignal_AnalogOutput_2 = 3,
  slsc_MeasurementSignal_DigitalOutput_Ext1 = 4,
  slsc_MeasurementSignal_DigitalOutput_Ext2 = 5,
  slsc_MeasurementSignal_DigitalInput_Ext1 = 6,
  slsc_MeasurementSignal_DigitalInput_Laser = 7,
  slsc_MeasurementSignal_AnalogInput_0 = 8,
  slsc_MeasurementSignal_AnalogInput_1 = 9
}
