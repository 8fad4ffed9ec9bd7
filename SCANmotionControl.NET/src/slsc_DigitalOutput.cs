/// <summary>
/// Digital outputs Ext1, Ext2 and the laser pin, valued 0 to 2.
/// </summary>
public enum slsc_DigitalOutput {
  slsc_DigitalOutput_Ext1,
  slsc_DigitalOutput_Ext2,
  slsc_DigitalOutput_LaserPin
}
