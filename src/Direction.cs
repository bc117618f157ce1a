/// <summary>
/// Defines five named integer constants, Forward through Center, with implicit values zero to four.
/// </summary>
public enum Direction {
	Forward,
	Backward,
	Left,
	Right,
	Center
}
