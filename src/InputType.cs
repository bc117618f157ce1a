/// <summary>
/// Defines four input kinds; Nothing is zero and so is the default value.
/// </summary>
public enum InputType {
	Nothing, 
	Touch, 
	Hold,
	Swipe
}
