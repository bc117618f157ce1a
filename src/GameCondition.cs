/// <summary>
/// Defines four states with implicit values from zero: Intro, Running, Win and Lose.
/// </summary>
public enum GameCondition {
	Intro,
	Running,
	Win,
	Lose
}
