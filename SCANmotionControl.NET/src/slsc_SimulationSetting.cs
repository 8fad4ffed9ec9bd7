/// <summary>
/// Simulation setting: simulation 0, hardware 1, duration estimator 2.
/// </summary>
public enum slsc_SimulationSetting {
  slsc_SimulationSetting_Simulation,
  slsc_SimulationSetting_Hardware,
  slsc_SimulationSetting_DurationEstimator
}
