/// <summary>
/// The enum value is not the order number itself: Order2 is 0 and Order3 is 1.
/// </summary>
public enum slsc_TrajectoryOrder {
  slsc_Order2,
  slsc_Order3
}
