/// <summary>
/// Nothing is zero and the default, and Left, Right, Up and Down follow as one to four.
/// </summary>
public enum SwipeDirection {
	Nothing, 
	Left, 
	Right, 
	Up,
	Down
}
