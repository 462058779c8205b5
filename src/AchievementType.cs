/// <summary>
/// Two named values, ClearScenario1 (0) and PlayTime (1), in declaration order.
/// </summary>
public enum AchievementType {
	ClearScenario1,
	PlayTime
}
