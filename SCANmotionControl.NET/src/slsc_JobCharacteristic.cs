/// <summary>
/// Codes for job statistics, grouped in blocks of ten whose last digit gives the axis: 0 for X, 1
/// for Y, 2 for Z. The tens select the quantity and axis type, such as 20 for galvo velocity or 30
/// for stage velocity, so CartY_Vel_Stage is 30 + 1 = 31. Jerk has a block only for the stage, at
/// 70. Blocks 80 and 90 hold laser-on positions, and 100 to 170 hold maximum and minimum positions
/// with and without laser on. Codes 180 to 183 are single values for inserted skywritings, motion
/// micro steps and minimal and maximal mark speed.
/// </summary>
public enum slsc_JobCharacteristic {
  slsc_JobCharacteristic_CartX_Pos_Galvo = 0,
  slsc_JobCharacteristic_CartY_Pos_Galvo = 1,
  slsc_JobCharacteristic_CartZ_Pos_Galvo = 2,
  slsc_JobCharacteristic_CartX_Pos_Stage = 10,
  slsc_JobCharacteristic_CartY_Pos_Stage = 11,
  slsc_JobCharacteristic_CartZ_Pos_Stage = 12,
  slsc_JobCharacteristic_CartX_Vel_Galvo = 20,
  slsc_JobCharacteristic_CartY_Vel_Galvo = 21,
  slsc_JobCharacteristic_CartZ_Vel_Galvo = 22,
  slsc_JobCharacteristic_CartX_Vel_Stage = 30,
  slsc_JobCharacteristic_CartY_Vel_Stage = 31,
  slsc_JobCharacteristic_CartZ_Vel_Stage = 32,
  slsc_JobCharacteristic_CartX_Acc_Galvo = 40,
  slsc_JobCharacteristic_CartY_Acc_Galvo = 41,
  slsc_JobCharacteristic_CartZ_Acc_Galvo = 42,
  slsc_JobCharacteristic_CartX_Acc_Stage = 50,
  slsc_JobCharacteristic_CartY_Acc_Stage = 51,
  slsc_JobCharacteristic_CartZ_Acc_Stage = 52,
  slsc_JobCharacteristic_CartX_Jerk_Stage = 70,
  slsc_JobCharacteristic_CartY_Jerk_Stage = 71,
  slsc_JobCharacteristic_CartZ_Jerk_Stage = 72,
  slsc_JobCharacteristic_CartX_Pos_Galvo_LaserOn = 80,
  slsc_JobCharacteristic_CartY_Pos_Galvo_LaserOn = 81,
  slsc_JobCharacteristic_CartZ_Pos_Galvo_LaserOn = 82,
  slsc_JobCharacteristic_CartX_Pos_Stage_LaserOn = 90,
  slsc_JobCharacteristic_CartY_Pos_Stage_LaserOn = 91,
  slsc_JobCharacteristic_CartZ_Pos_Stage_LaserOn = 92,
  slsc_JobCharacteristic_CartX_Pos_Galvo_Max = 100,
  slsc_JobCharacteristic_CartY_Pos_Galvo_Max = 101,
  slsc_JobCharacteristic_CartZ_Pos_Galvo_Max = 102,
  slsc_JobCharacteristic_CartX_Pos_Galvo_Min = 110,
  slsc_JobCharacteristic_CartY_Pos_Galvo_Min = 111,
  slsc_JobCharacteristic_CartZ_Pos_Galvo_Min = 112,
  slsc_JobCharacteristic_CartX_Pos_Galvo_LaserOn_Max = 120,
  slsc_JobCharacteristic_CartY_Pos_Galvo_LaserOn_Max = 121,
  slsc_JobCharacteristic_CartZ_Pos_Galvo_LaserOn_Max = 122,
  slsc_JobCharacteristic_CartX_Pos_Galvo_LaserOn_Min = 130,
  slsc_JobCharacteristic_CartY_Pos_Galvo_LaserOn_Min = 131,
  slsc_JobCharacteristic_CartZ_Pos_Galvo_LaserOn_Min = 132,
  slsc_JobCharacteristic_CartX_Pos_Stage_Max = 140,
  slsc_JobCharacteristic_CartY_Pos_Stage_Max = 141,
  slsc_JobCharacteristic_CartZ_Pos_Stage_Max = 142,
  slsc_JobCharacteristic_CartX_Pos_Stage_Min = 150,
  slsc_JobCharacteristic_CartY_Pos_Stage_Min = 151,
  slsc_JobCharacteristic_CartZ_Pos_Stage_Min = 152,
  slsc_JobCharacteristic_CartX_Pos_Stage_LaserOn_Max = 160,
  slsc_JobCharacteristic_CartY_Pos_Stage_LaserOn_Max = 161,
  slsc_JobCharacteristic_CartZ_Pos_Stage_LaserOn_Max = 162,
  slsc_JobCharacteristic_CartX_Pos_Stage_LaserOn_Min = 170,
  slsc_JobCharacteristic_CartY_Pos_Stage_LaserOn_Min = 171,
  slsc_JobCharacteristic_CartZ_Pos_Stage_LaserOn_Min = 172,
  slsc_JobCharacteristic_InsertedSkywritings = 180,
  slsc_JobCharacteristic_MotionMicroSteps = 181,
  slsc_JobCharacteristic_MinimalMarkSpeed = 182,
  slsc_JobCharacteristic_MaximalMarkSpeed = 183
}
