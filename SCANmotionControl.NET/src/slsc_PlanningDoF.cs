/// <summary>
/// X, Y and Z are 0, 1 and 2, while AllCartesian is 0x80000000 read as an int, which is
/// -2147483648.
/// </summary>
public enum slsc_PlanningDoF {
  slsc_CartesianX = 0,
  slsc_CartesianY = slsc_CartesianX + 1,
  slsc_CartesianZ = slsc_CartesianX + 2,
  slsc_AllCartesian = unchecked((int)0x80000000)
}
