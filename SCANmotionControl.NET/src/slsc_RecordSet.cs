/// <summary>
/// Record set choices valued 0 to 6, with Empty at 5 and LaserControlOutputs after it at 6.
/// </summary>
public enum slsc_RecordSet {
  slsc_RecordSet_HeadAPosition,
  slsc_RecordSet_HeadBPosition,
  slsc_RecordSet_LaserSwitches,
  slsc_RecordSet_SetPositions,
  slsc_RecordSet_ActPositions,
  slsc_RecordSet_Empty,
  slsc_RecordSet_LaserControlOutputs
}
