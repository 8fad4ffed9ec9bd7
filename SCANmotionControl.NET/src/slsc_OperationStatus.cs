/// <summary>
/// Traffic-light status levels: Green 0, Yellow 1 and Red 2.
/// </summary>
public enum slsc_OperationStatus {
  slsc_OperationStatus_Green,
  slsc_OperationStatus_Yellow,
  slsc_OperationStatus_Red
}
