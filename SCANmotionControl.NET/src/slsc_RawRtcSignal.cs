/// <summary>
/// Raw signal codes with explicit values that are not contiguous. A cast from an int that is not
/// listed, such as 3 or 6, gives an unnamed value rather than an error. LaserOn is 0 and so is the
/// default. The status signals come in plain (1 to 5) and laser-on (16 to 19) forms, and the
/// sampled outputs follow at 20 to 23. The free variables are split into 39 to 42 and 48 to 51.
/// </summary>
public enum slsc_RawRtcSignal {
  slsc_RawRtcSignal_LaserOn = 0,
  slsc_RawRtcSignal_StatusAX = 1,
  slsc_RawRtcSignal_StatusAY = 2,
  slsc_RawRtcSignal_StatusBX = 4,
  slsc_RawRtcSignal_StatusBY = 5,
  slsc_RawRtcSignal_StatusAX_LaserOn = 16,
  slsc_RawRtcSignal_StatusAY_LaserOn = 17,
  slsc_RawRtcSignal_StatusBX_LaserOn = 18,
  slsc_RawRtcSignal_StatusBY_LaserOn = 19,
  slsc_RawRtcSignal_SampleAX_Out = 20,
  slsc_RawRtcSignal_SampleAY_Out = 21,
  slsc_RawRtcSignal_SampleBX_Out = 22,
  slsc_RawRtcSignal_SampleBY_Out = 23,
  slsc_RawRtcSignal_AnalogOut1 = 33,
  slsc_RawRtcSignal_AnalogOut2 = 34,
  slsc_RawRtcSignal_Digital16BitOut = 35,
  slsc_RawRtcSignal_Digital8BitOut = 36,
  slsc_RawRtcSignal_PulseLength = 37,
  slsc_RawRtcSignal_LaserHalfPeriod = 38,
  slsc_RawRtcSignal_FreeVariable0 = 39,
  slsc_RawRtcSignal_FreeVariable1 = 40,
  slsc_RawRtcSignal_FreeVariable2 = 41,
  slsc_RawRtcSignal_FreeVariable3 = 42,
  slsc_RawRtcSignal_Digital16BitInExtension1 = 46,
  slsc_RawRtcSignal_FreeVariable4 = 48,
  slsc_RawRtcSignal_FreeVariable5 = 49,
  slsc_RawRtcSignal_FreeVariable6 = 50,
  slsc_RawRtcSignal_FreeVariable7 = 51,
  slsc_RawRtcSignal_TimeStamp = 52,
  slsc_RawRtcSignal_ReadAnalogIn = 54,
  slsc_RawRtcSignal_StreamParserChannel = 67
}
